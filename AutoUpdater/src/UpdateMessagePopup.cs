using System;
using System.Drawing;
using System.Windows.Forms;
using GuiTemplates;

namespace AutoUpdater
{
    /// <summary>
    /// Tells that an update is available and shows its release notes. "Yes" closes it with
    /// DialogResult.Yes (download now), "No" with DialogResult.No; the tick box below sets
    /// DoNotShowThisMessageAgain.
    /// </summary>
    public class UpdateMessagePopup : Form
    {
        private CheckBox doNotShowBox = new CheckBox();

        /// <param name="message">the question to the user</param>
        /// <param name="releaseNotes">the release notes of the update</param>
        /// <param name="version">the running version</param>
        public UpdateMessagePopup(string message, string releaseNotes, string version)
        {
            this.SuspendLayout();
            this.Text = "Update available";
            this.Size = new Size(480, 360);
            this.BackColor = Color.White;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;

            Label messageLabel = new Label();
            messageLabel.Text = message + "\n\nInstalled version: " + version;
            messageLabel.Dock = DockStyle.Top;
            messageLabel.Height = 70;

            TextBox notesBox = new TextBox();
            notesBox.Text = (releaseNotes ?? "").Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            notesBox.Multiline = true;
            notesBox.ReadOnly = true;
            notesBox.ScrollBars = ScrollBars.Vertical;
            notesBox.Dock = DockStyle.Fill;

            doNotShowBox.Text = "Do not show this message again";
            doNotShowBox.AutoSize = true;

            LinkLabelTemplate yesLink = new LinkLabelTemplate("Yes");
            LinkLabelTemplate noLink = new LinkLabelTemplate("No");
            yesLink.Click += (sender, e) => close(DialogResult.Yes);
            noLink.Click += (sender, e) => close(DialogResult.No);

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 30;
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonPanel.Controls.Add(noLink);
            buttonPanel.Controls.Add(yesLink);
            buttonPanel.Controls.Add(doNotShowBox);

            Panel content = new Panel();
            content.Dock = DockStyle.Fill;
            content.Padding = new Padding(5);
            // Docked controls are laid out from the last added, so the fill comes first.
            content.Controls.Add(notesBox);
            content.Controls.Add(messageLabel);

            this.Controls.Add(content);
            this.Controls.Add(buttonPanel);
            this.ResumeLayout();
        }

        public bool DoNotShowThisMessageAgain
        {
            get { return doNotShowBox.Checked; }
        }

        private void close(DialogResult result)
        {
            this.DialogResult = result;
            this.Close();
        }
    }
}
