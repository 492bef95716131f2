/*
 * Exposes RadProgressBar under its own name, adding no behaviour.
 */
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
public class ProgressBarTemplate : RadProgressBar
    {
        public ProgressBarTemplate() : base()
        {

        }
    }
}
