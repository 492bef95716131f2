/*
 * Telerik panel and split panel variants that set the border width to zero and the background to
 * white on construction.
 */
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    public class BorderlessPanel : RadPanel
    {
        public BorderlessPanel()
        {
            base.PanelElement.PanelBorder.Width = 0;
            this.BackColor = Color.White;
        }

        

        public BorderlessPanel(DockStyle dock) : this()
        {
            this.Dock = dock;
        }

        /// <summary>
        /// Returning RadPanel's theme class name makes this subclass pick up the styling themes
        /// define for RadPanel.
        /// </summary>
        public override string ThemeClassName
        {
            get => "Telerik.WinControls.UI.RadPanel";
            set => base.ThemeClassName = value;
        }
    }

    public class BorderlessSplitPanel : Telerik.WinControls.UI.SplitPanel
    {
        public BorderlessSplitPanel()
        {
            base.SplitPanelElement.Border.Width = 0;
            this.BackColor = Color.White;
        }
    }
}
