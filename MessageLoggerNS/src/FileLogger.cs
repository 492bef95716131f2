using System;
using System.IO;
using System.Text;
using ObserverLib;

namespace MessageLoggerNS
{
    /// <summary>
    /// Writes the logged lines of one channel that are at or above its level to a text file,
    /// until it is closed. Added to the MessageLogger it first receives the lines kept so far,
    /// so adding it and closing it saves a channel's log.
    /// </summary>
    public class FileLogger : IObserver
    {
        private readonly ErrorLevel level;
        private readonly int channel;
        private readonly object writerLock = new object();
        private StreamWriter writer;

        /// <param name="path">The file; its folder is created when missing.</param>
        /// <param name="level">The least serious level written.</param>
        /// <param name="channel">The channel written; -1 writes every channel.</param>
        /// <param name="append">True appends to an existing file, false replaces it.</param>
        public FileLogger(string path, ErrorLevel level, int channel, bool append)
        {
            this.level = level;
            this.channel = channel;
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            writer = new StreamWriter(path, append, new UTF8Encoding(false));
        }

        public void notify(ObserverMessage message)
        {
            LogMessage logMessage = message as LogMessage;
            if (logMessage == null || !logMessage.isAtLeast(level) || (channel >= 0 && logMessage.Channel != channel))
            {
                return;
            }
            lock (writerLock)
            {
                // Lines arriving after close are dropped.
                if (writer == null)
                {
                    return;
                }
                writer.WriteLine(logMessage.ToString());
                if (logMessage.Exception != null)
                {
                    writer.WriteLine(logMessage.Exception.ToString());
                }
            }
        }

        /// <summary>
        /// Flushes and closes the file; later calls do nothing.
        /// </summary>
        public void close()
        {
            lock (writerLock)
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer = null;
                }
            }
        }
    }
}
