using System;
using System.Windows.Forms;

namespace ChartLib.Elements
{
    /// <summary>
    /// A checkable chart menu item whose state is stored with the chart settings under its key,
    /// the text it was created with.
    /// </summary>
    public class MonitoredCheckBoxMenuItem : ToolStripMenuItem
    {
        private readonly string key;

        /// <summary>
        /// Raised when a stored state is applied through loadStatus.
        /// </summary>
        public event EventHandler<bool> StatusLoaded;

        public MonitoredCheckBoxMenuItem(string text, bool isChecked) : base(text)
        {
            key = text;
            Checked = isChecked;
        }

        public string getKey()
        {
            return key;
        }

        /// <summary>
        /// Applies a stored state and tells the StatusLoaded listeners.
        /// </summary>
        public void loadStatus(bool status)
        {
            Checked = status;
            if (StatusLoaded != null)
            {
                StatusLoaded(this, status);
            }
        }
    }
}
