using System;

namespace AutoUpdater
{
    /// <summary>
    /// The update server's answer: whether a newer version exists, where its package is and its
    /// release notes.
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        public UpdateEventArgs(bool updateAvailable, string updateURL, string updateMessage)
        {
            UpdateAvailable = updateAvailable;
            UpdateURL = updateURL;
            UpdateMessage = updateMessage;
        }

        public bool UpdateAvailable { get; private set; }

        /// <summary>
        /// The download URL of the newer version's package; null when there is no update.
        /// </summary>
        public string UpdateURL { get; private set; }

        /// <summary>
        /// The newer version's release notes; null when there is no update.
        /// </summary>
        public string UpdateMessage { get; private set; }
    }
}
