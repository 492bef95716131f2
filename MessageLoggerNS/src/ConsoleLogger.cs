using System;
using System.IO;
using ObserverLib;

namespace MessageLoggerNS
{
    /// <summary>
    /// Writes the logged lines of every channel that are at or above its level to the console,
    /// each with the exception logged along with it.
    /// </summary>
    public class ConsoleLogger : IObserver
    {
        private readonly ErrorLevel level;
        private readonly int outputStream;

        /// <param name="level">The least serious level written.</param>
        /// <param name="outputStream">1 writes to standard output, 2 to standard error.</param>
        public ConsoleLogger(ErrorLevel level = ErrorLevel.DEBUG, int outputStream = 1)
        {
            if (outputStream != 1 && outputStream != 2)
            {
                throw new ArgumentOutOfRangeException("outputStream", outputStream, "1 (standard output) or 2 (standard error)");
            }
            this.level = level;
            this.outputStream = outputStream;
        }

        public void notify(ObserverMessage message)
        {
            LogMessage logMessage = message as LogMessage;
            if (logMessage == null || !logMessage.isAtLeast(level))
            {
                return;
            }
            // Looked up on each line, so a console allocated or redirected later is used.
            TextWriter writer = outputStream == 2 ? Console.Error : Console.Out;
            writer.WriteLine(logMessage.ToString());
            if (logMessage.Exception != null)
            {
                writer.WriteLine(logMessage.Exception.ToString());
            }
        }
    }
}
