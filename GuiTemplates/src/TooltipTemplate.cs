using System.ComponentModel;
using System.Windows.Forms;

namespace GuiTemplates
{
    /// <summary>
    /// Tool tip with the program's timing: it appears after half a second and stays for 30
    /// seconds, long enough to read the longer explanations.
    /// </summary>
    public class TooltipTemplate : ToolTip
    {
        public TooltipTemplate()
        {
            ToTemplateSettings(this);
        }

        /// <summary>
        /// A given container disposes the tool tip with itself; null leaves that to the caller.
        /// </summary>
        public TooltipTemplate(IContainer container) : this()
        {
            if (container != null)
            {
                container.Add(this);
            }
        }

        /// <summary>
        /// Shows text while the pointer is over the control.
        /// </summary>
        public void attachTo(Control control, string text)
        {
            SetToolTip(control, text);
        }

        /// <summary>
        /// Gives any tool tip, for example one a tree or grid hands out, the template's timing.
        /// </summary>
        public static void ToTemplateSettings(ToolTip toolTip)
        {
            if (toolTip == null)
            {
                return;
            }
            toolTip.InitialDelay = 500;
            toolTip.ReshowDelay = 100;
            toolTip.AutoPopDelay = 30000;
            toolTip.ShowAlways = true;
        }
    }
}
