using System.Windows.Forms;
using Telerik.WinControls.UI;
using EnvironmentVariables;
using Telerik.WinControls;
using GuiTemplates;

namespace GuiTemplates.BGSGUIDesign
{
    /// <summary>
    /// Base for pages hosted by TELVOTROMainGuiPanel; the default minimum version means the page is
    /// shown for any version at or above Quantify_Light.
    /// </summary>
    public class TELVOTROMenuPanel : RadPanel, IFocusableGuiElement
    {
        public virtual SoftwareVersionType MinimumVersion => SoftwareVersionType.Quantify_Light;

        /// <summary>
        /// Returning false vetoes leaving this page.
        /// </summary>
        public virtual bool LoosingFocus()
        {
            return true;
        }

        public virtual void SetFocus()
        {

        }
    }
}
