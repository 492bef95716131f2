/*
 * Tests the update check and the package download end to end against a local HTTP server. The
 * constructor makes a temporary package folder, finds a free loopback port, starts the server over
 * that folder and points the program's saved server setting at it. Dispose undoes those changes.
 * Each test writes package files into the folder and then calls ping, which blocks until the
 * checker's callback delivers its result. xUnit builds a new instance for each test, so each test
 * gets its own folder and server.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using AutoUpdater;
using MessageLoggerNS;
using Tests.Gui;
using Xunit;
using Util = SearchEngineEnvironmentUtil.Util;

namespace Tests.Update
{
    /// <summary>
    /// The update check of the main window against the stand-in update server, started on a free
    /// local port over a folder of packages; the program's setting points at it.
    /// </summary>
    [Collection("WinForms")]
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// Computed once from the software version and passed to every checker the tests create.
        /// </summary>
        private static readonly string ID = Util.getSoftwareID(Util.SOFTWAREVERSION);

        /// <summary>
        /// The packages are named as the README names them.
        /// </summary>
        private const string PACKAGE = "SearchEngine_COMET";

        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no hyphens, so each instance gets a folder
        /// name that no other instance uses.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "UpdateTests_" + Guid.NewGuid().ToString("N"));
        private readonly HttpListener server;
        /// <summary>
        /// The setting is written to the config file of the assembly that holds UpdateChecker.
        /// </summary>
        private readonly Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(UpdateChecker).Assembly.Location);
        private readonly string oldSetting;

        public UpdateTests()
        {
            Directory.CreateDirectory(folder);
            // Binding to port 0 lets the system choose a free port; stopping the listener releases
            // it so the server can take it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = UpdateServer.Program.start(port, folder);

            // The setting must already exist in the file, because the indexer returns null for a
            // missing key.
            KeyValueConfigurationElement setting = config.AppSettings.Settings[UpdateChecker.SERVER_SETTING];
            // Kept so that Dispose can write back the value that was there before.
            oldSetting = setting.Value;
            setting.Value = "http://localhost:" + port + "/";
            config.Save();
        }

        public void Dispose()
        {
            server.Close();
            config.AppSettings.Settings[UpdateChecker.SERVER_SETTING].Value = oldSetting;
            config.Save();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Pings as the main window does, from 2.0, and waits for the handler.
        /// </summary>
        private static UpdateEventArgs ping()
        {
            // The handler sets answer before it signals the event, so answer is filled by the time
            // WaitOne returns true.
            UpdateEventArgs answer = null;
            ManualResetEvent answered = new ManualResetEvent(false);
            new UpdateChecker(null, ID, "2.0", Util.SOFTWAREVERSION, false).ping((sender, args) =>
            {
                answer = args;
                answered.Set();
            });
            // Fails the test if no callback arrives within 30 seconds.
            Assert.True(answered.WaitOne(30000));
            return answer;
        }

        [Fact]
        public void PingReportsTheNewestPackageOfTheSoftwareWithItsURLAndNotes()
        {
            File.WriteAllText(Path.Combine(folder, PACKAGE + "_1.9.zip"), "old");
            // Versions are compared as numbers, so 2.10 beats 2.9 even though "2.10" sorts before
            // "2.9" as text. The notes come from the .txt file with the same name, and the other
            // program's package is ignored.
            File.WriteAllText(Path.Combine(folder, PACKAGE + "_2.10.zip"), "new");
            File.WriteAllText(Path.Combine(folder, PACKAGE + "_2.10.txt"), "Faster search\nFixed the report");
            File.WriteAllText(Path.Combine(folder, PACKAGE + "_2.9.zip"), "between");
            File.WriteAllText(Path.Combine(folder, "OtherProgram_9.0.zip"), "other");

            UpdateEventArgs answer = ping();

            Assert.True(answer.UpdateAvailable);
            Assert.EndsWith("/download/" + PACKAGE + "_2.10.zip", answer.UpdateURL);
            Assert.Equal("Faster search\nFixed the report", answer.UpdateMessage);
        }

        [Fact]
        public void PingReportsNoUpdateWhenNothingNewerOrNoServerAnswers()
        {
            File.WriteAllText(Path.Combine(folder, PACKAGE + "_1.9.zip"), "old");
            // The same version as the running one, written out in four parts.
            File.WriteAllText(Path.Combine(folder, PACKAGE + "_2.0.0.0.zip"), "same");
            Assert.False(ping().UpdateAvailable);

            // With the listener stopped, the next ping gets no answer.
            server.Stop();
            // Taking the count first lets Skip look only at messages logged by this ping.
            int logged = MessageLogger.getInstance().getLogHistory(-1).Count;
            UpdateEventArgs answer = ping();
            Assert.False(answer.UpdateAvailable);
            Assert.Null(answer.UpdateURL);
            Assert.Contains(MessageLogger.getInstance().getLogHistory(-1).Skip(logged),
                m => m.Level == ErrorLevel.WARNING && m.Text.StartsWith("No answer from the update server"));
        }

        [Fact]
        public void DownloadWritesThePackageIntoTheUpdatesFolder()
        {
            byte[] package = new byte[300000];
            // The fixed seed makes the bytes the same on every run.
            new Random(18).NextBytes(package);
            File.WriteAllBytes(Path.Combine(folder, PACKAGE + "_3.0.zip"), package);
            string url = ping().UpdateURL;
            // The target path is the updates folder plus the file name taken from the last segment
            // of the URL.
            string path = Util.getSoftwareUpdatesPath() + url.Substring(url.LastIndexOf('/') + 1);

            // This thread dispatches the download's events through its message loop, as the main
            // window's thread does.
            ControlContext context = ControlContext.install();
            try
            {
                UpdateDownloaderForm form = new UpdateDownloaderForm(url, path, null);
                form.StartDownload();
                DateTime end = DateTime.Now.AddSeconds(30);
                // Pumps messages for up to 30 seconds; the test takes the form's disposal as the
                // end of the download.
                while (!form.IsDisposed && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Assert.True(form.IsDisposed);
                Assert.Equal(package, File.ReadAllBytes(path));
            }
            finally
            {
                // Runs even when an assertion fails, so the context is removed and the downloaded
                // file is deleted.
                context.Dispose();
                File.Delete(path);
            }
        }
    }
}
