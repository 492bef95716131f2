using System;
using System.IO;
using ObserverLib;

namespace MessageLoggerNS
{
    /// <summary>
    /// Appends the logged lines of level ERROR or more serious, with their exceptions, to one
    /// file per day ("ErrorLog_yyyy-MM-dd.txt") in its folder. Folder and file are created on the
    /// first such line.
    /// </summary>
    public class ErrorLogger : IObserver
    {
        private readonly string directory;
        private readonly object fileLock = new object();

        public ErrorLogger(string directory)
        {
            this.directory = directory;
        }

        public void notify(ObserverMessage message)
        {
            LogMessage logMessage = message as LogMessage;
            if (logMessage == null || !logMessage.isAtLeast(ErrorLevel.ERROR))
            {
                return;
            }
            string entry = logMessage.ToString() + Environment.NewLine;
            if (logMessage.Channel >= 0)
            {
                entry += "Channel: " + logMessage.Channel + Environment.NewLine;
            }
            if (logMessage.Exception != null)
            {
                entry += logMessage.Exception.ToString() + Environment.NewLine;
            }
            string path = Path.Combine(directory, "ErrorLog_" + logMessage.Time.ToString("yyyy-MM-dd") + ".txt");
            lock (fileLock)
            {
                try
                {
                    Directory.CreateDirectory(directory);
                    File.AppendAllText(path, entry + Environment.NewLine);
                }
                catch (IOException)
                {
                    // Logging must not break the work that logs; a line that cannot be written
                    // is lost.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
