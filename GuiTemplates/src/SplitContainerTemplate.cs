using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// Split container whose splitters show the program's background colour between the panels.
    /// Orientation.Vertical places the panels side by side.
    /// </summary>
    public class SplitContainerTemplate : RadSplitContainer
    {
        public SplitContainerTemplate() : this(Orientation.Vertical)
        {
        }

        public SplitContainerTemplate(Orientation orientation) : this(orientation, 4, TemplateColors.BACKCOLOR)
        {
        }

        public SplitContainerTemplate(Orientation orientation, int splitterWidth, Color backColor)
        {
            this.Orientation = orientation;
            this.SplitterWidth = splitterWidth;
            this.BackColor = backColor;
        }
    }
}
