using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using EnvironmentVariables;
using MessageLoggerNS;

namespace AutoUpdater
{
    /// <summary>
    /// Asks the update server whether a version newer than the running one exists for a software
    /// id. The server's address is the setting UpdateServerURL in the appSettings of the
    /// program's .config file. The server answers "GET latest?id=software id" with the newest
    /// version on the first line, the URL of its package on the second and the release notes
    /// after that, or with 404 when it holds no package for the id.
    /// </summary>
    public class UpdateChecker
    {
        public const string SERVER_SETTING = "UpdateServerURL";

        private const int TIMEOUT_MS = 10000;

        private readonly string serverURL;
        private readonly string softwareID;
        private readonly string version;
        private readonly SoftwareVersionType edition;
        private readonly bool waitForAnswer;

        /// <param name="serverURL">the update server; null takes the program's setting</param>
        /// <param name="softwareID">the program asked about</param>
        /// <param name="version">the running version, e.g. "1.2"</param>
        /// <param name="edition">the program's edition, sent along as its user agent</param>
        /// <param name="waitForAnswer">false returns from ping at once, the answer comes later</param>
        public UpdateChecker(string serverURL, string softwareID, string version, SoftwareVersionType edition, bool waitForAnswer)
        {
            this.serverURL = serverURL;
            this.softwareID = softwareID;
            this.version = version;
            this.edition = edition;
            this.waitForAnswer = waitForAnswer;
        }

        /// <summary>
        /// Asks the server on a worker thread and calls the handler there with the answer. No
        /// answer, no server or a version that is not newer gives an answer without update; the
        /// reason is logged.
        /// </summary>
        public void ping(UpdateEventHandler handler)
        {
            Thread thread = new Thread(() => handler(this, check()));
            thread.IsBackground = true;
            thread.Name = "Update check";
            thread.Start();
            if (waitForAnswer)
            {
                thread.Join();
            }
        }

        private UpdateEventArgs check()
        {
            MessageLogger logger = MessageLogger.getInstance();
            try
            {
                Uri server = new Uri(serverURL ?? getServerSetting());
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(server, "latest?id=" + Uri.EscapeDataString(softwareID)));
                request.Timeout = TIMEOUT_MS;
                request.ReadWriteTimeout = TIMEOUT_MS;
                request.UserAgent = softwareID + "/" + version + " (" + edition + ")";
                string latest, url, notes;
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    latest = reader.ReadLine();
                    url = reader.ReadLine();
                    notes = reader.ReadToEnd();
                }
                if (url != null && toFourParts(Version.Parse(latest)) > toFourParts(Version.Parse(version)))
                {
                    logger.logLine("Update " + latest + " of " + softwareID + " available at " + url, ErrorLevel.INFO);
                    return new UpdateEventArgs(true, url, notes);
                }
                logger.logLine(softwareID + " " + version + " is up to date (newest " + latest + ")", ErrorLevel.DEBUG);
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                logger.logLine("The update server holds no update for " + softwareID, ErrorLevel.DEBUG);
            }
            catch (Exception e)
            {
                logger.logLine("No answer from the update server: " + e.Message, ErrorLevel.WARNING, MessageType.GENERAL, e);
            }
            return new UpdateEventArgs(false, null, null);
        }

        /// <summary>
        /// Read from the .config file beside the program's assembly (SearchEngine.exe.config), so
        /// that it is found whichever program has loaded the assembly.
        /// </summary>
        private static string getServerSetting()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(UpdateChecker).Assembly.Location);
            KeyValueConfigurationElement setting = config.AppSettings.Settings[SERVER_SETTING];
            if (setting == null)
            {
                throw new ConfigurationErrorsException("The setting " + SERVER_SETTING + " is missing in " + config.FilePath);
            }
            return setting.Value;
        }

        /// <summary>
        /// "1.2" and "1.2.0.0" are the same version.
        /// </summary>
        private static Version toFourParts(Version v)
        {
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }
    }
}
