using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using GuiTemplates;
using MessageLoggerNS;

namespace AutoUpdater
{
    /// <summary>
    /// Downloads an update package to a file while showing the progress. It closes when the
    /// package is saved; a failed download says so first. Closing it stops the download.
    /// </summary>
    public class UpdateDownloaderForm : Form
    {
        private readonly string url;
        private readonly string path;
        private readonly IWin32Window owner;
        private readonly WebClient client = new WebClient();
        private ProgressBarTemplate progressBar = new ProgressBarTemplate();

        /// <param name="url">the package's download URL</param>
        /// <param name="path">the file the package is saved to</param>
        /// <param name="owner">the window it is shown over; may be null</param>
        public UpdateDownloaderForm(string url, string path, IWin32Window owner)
        {
            this.url = url;
            this.path = path;
            this.owner = owner;

            this.SuspendLayout();
            this.Text = "Downloading update";
            this.Size = new Size(420, 110);
            this.BackColor = Color.White;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Padding = new Padding(10);

            progressBar.Dock = DockStyle.Fill;
            progressBar.Text = Path.GetFileName(path);
            this.Controls.Add(progressBar);
            this.ResumeLayout();

            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadFileCompleted += client_DownloadFileCompleted;
            this.FormClosed += (sender, e) => client.CancelAsync();
        }

        /// <summary>
        /// Shows the form and starts the download; returns at once.
        /// </summary>
        public void StartDownload()
        {
            this.Show(owner);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            client.DownloadFileAsync(new Uri(url), path);
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            progressBar.Value1 = e.ProgressPercentage;
        }

        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                return;
            }
            if (e.Error != null)
            {
                MessageLogger.getInstance().logLine("The update download from " + url + " failed", ErrorLevel.WARNING, MessageType.GUI, e.Error);
                MessageBox.Show(this, "The update could not be downloaded:\n" + e.Error.Message, "Download failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageLogger.getInstance().logLine("The update was saved to " + path, ErrorLevel.INFO);
            }
            this.Close();
        }
    }
}
