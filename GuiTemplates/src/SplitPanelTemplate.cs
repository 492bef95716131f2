using System.Drawing;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// White split panel framed in the light border colour.
    /// </summary>
    public class SplitPanelTemplate : SplitPanel
    {
        public SplitPanelTemplate()
        {
            this.BackColor = Color.White;
            this.SplitPanelElement.Border.ForeColor = TemplateColors.BORDER_LIGHT;
        }
    }
}
