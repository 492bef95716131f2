/*
 * Crash dialog that shows an exception report with Close, Terminate and Send Error Report links.
 * The public constructor first runs the private one, which wires the link and Shown events, and
 * then composes the report text. The text box is filled only when the form is shown. Sending
 * builds a mailto request from the text box contents. Terminate sets DialogResult to Abort before
 * disposing, while Close disposes without setting a result.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace GuiTemplates
{
    public partial class TELVOTROExceptionPopupForm : Form
    {
        private string software = "";
        private string softwareVersion = "";
        private string destEmail = "info@vendor.example";
        private string errorMessage = "";

        /// <summary>
        /// Private, so the form can only be built through the public constructor, which supplies
        /// the report.
        /// </summary>
        private TELVOTROExceptionPopupForm()
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;

            this.sendReportLink.Click += sendReportLink_Click;

            this.Shown += TELVOTROExceptionPopupForm_Shown;

            this.terminateLink.Click += terminateLink_Click;
        }

        private void terminateLink_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            // DialogResult is set before Dispose so a caller of ShowDialog can tell Terminate
            // apart from Close.
            this.Dispose();
        }

        private void TELVOTROExceptionPopupForm_Shown(object sender, EventArgs e)
        {
            this.exceptionTextBox.Text = errorMessage;
            // Putting the caret at the start keeps the view at the top of the report, with nothing
            // highlighted.
            this.exceptionTextBox.Select(0, 0);
            this.exceptionTextBox.ScrollBars = ScrollBars.Both;
        }

        private void sendReportLink_Click(object sender, EventArgs e)
        {
            Process emailProcess = new Process();
            // CRLF becomes its percent-encoded form so line breaks survive in the mailto body; '&'
            // is replaced because it would otherwise start a new mailto parameter and cut the body
            // short.
            string body = this.exceptionTextBox.Text.Replace("\r\n", "%0d%0A");
            body = body.Replace("&", "[ref]");
            emailProcess.StartInfo.FileName = "mailto:" + destEmail + "?subject=[Error Report] " + software + "&body=" + body;
            emailProcess.Start();
        }

        public TELVOTROExceptionPopupForm(System.Exception e, string softwareName, string softwareVersion, string destEmail) : this()
        {
            // Report layout: "name [version] - Error Message:", a blank line, and the exception's
            // ToString. A separator line and the inner exception's ToString follow when there is
            // an inner exception, and two line breaks end the report.
            errorMessage = softwareName + " [" + softwareVersion + "] - Error Message:\r\n\r\n";
            errorMessage += e.ToString();
            if (e.InnerException != null)
            {
                errorMessage += "\r\n####################################################################\r\n";
                errorMessage += e.InnerException.ToString();
            }
            errorMessage += "\r\n\r\n";
            software = softwareName;
            this.softwareVersion = softwareVersion;
            this.destEmail = destEmail;
            terminateLink.Text += " " + softwareName;
        }

        private void closeLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.Dispose();
        }
    }
}
