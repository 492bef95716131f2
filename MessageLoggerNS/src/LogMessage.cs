using System;
using ObserverLib;

namespace MessageLoggerNS
{
    /// <summary>
    /// One line logged through the MessageLogger, as its observers receive it. Value is the
    /// exception logged with the line (or null), Sender the MessageLogger.
    /// </summary>
    public class LogMessage : ObserverMessage
    {
        public LogMessage(string text, ErrorLevel level, MessageType type, Exception exception, int channel, object sender)
            : base(exception, text ?? string.Empty, sender)
        {
            Level = level;
            Type = type;
            Exception = exception;
            Channel = channel;
            Time = DateTime.Now;
        }

        public ErrorLevel Level { get; private set; }

        public MessageType Type { get; private set; }

        public Exception Exception { get; private set; }

        /// <summary>
        /// The channel it was logged on; -1 when it belongs to no channel.
        /// </summary>
        public int Channel { get; private set; }

        public DateTime Time { get; private set; }

        /// <summary>
        /// True when the level is as serious as the threshold or more.
        /// </summary>
        public bool isAtLeast(ErrorLevel threshold)
        {
            return (int)Level <= (int)threshold;
        }

        /// <summary>
        /// One line "yyyy-MM-dd HH:mm:ss\tLEVEL\ttext[\tExceptionType: message]" with tabs and line
        /// breaks inside the fields turned into spaces, so the line splits back into its fields.
        /// </summary>
        public string ToParsableString()
        {
            string line = Time.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + getLevelName(Level) + "\t" + flatten(Text);
            if (Exception != null)
            {
                line += "\t" + Exception.GetType().Name + ": " + flatten(Exception.Message);
            }
            return line;
        }

        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss [LEVEL] text", the text as logged.
        /// </summary>
        public override string ToString()
        {
            return Time.ToString("yyyy-MM-dd HH:mm:ss") + " [" + getLevelName(Level) + "] " + Text;
        }

        /// <summary>
        /// The main spelling of the level (FATAL, ERROR, WARNING, IMPORTANT, INFO, DEBUG); the
        /// enum's own ToString may give any alias.
        /// </summary>
        public static string getLevelName(ErrorLevel level)
        {
            switch (level)
            {
                case ErrorLevel.FATAL:
                    return "FATAL";
                case ErrorLevel.ERROR:
                    return "ERROR";
                case ErrorLevel.WARNING:
                    return "WARNING";
                case ErrorLevel.IMPORTANT:
                    return "IMPORTANT";
                case ErrorLevel.INFO:
                    return "INFO";
                case ErrorLevel.DEBUG:
                    return "DEBUG";
                default:
                    return ((int)level).ToString();
            }
        }

        private static string flatten(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            return text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ');
        }
    }
}
