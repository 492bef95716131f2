/*
 * Declares an empty class that has only a parameterless constructor.
 */
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Docking;
using System.Windows.Forms;

namespace GuiTemplates {
    public class GuiPlottingDockPanel_MKII {
        public GuiPlottingDockPanel_MKII() {
        }
    }
}
