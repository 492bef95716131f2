/*
 * Hands an about-view icon and text unchanged to the template base class constructor.
 */
#region

using System.Drawing;
using GuiTemplates;

#endregion

namespace SearchEngine_GUI {
    public class AboutPanel : AboutPanelTemplate {
        #region Constructors

        public AboutPanel(Image icon, string text) : base(icon, text) {
        }

        #endregion
    }
}
