namespace MessageLoggerNS
{
    /// <summary>
    /// How serious a logged line is. A lower number is more serious: FATAL 2, ERROR 3, WARNING 4,
    /// IMPORTANT 5, INFO 6, DEBUG 7, so TWO and FIVE are the values 2 and 5. Each other spelling
    /// the callers use is an alias of one of these values.
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>
        /// The work cannot go on.
        /// </summary>
        FATAL = 2,
        FATAL_ERROR = FATAL,
        TWO = FATAL,

        /// <summary>
        /// Something failed; the work goes on without it.
        /// </summary>
        ERROR = 3,
        Error = ERROR,
        ERROR1 = ERROR,
        EXCEPTION = ERROR,
        EXCEPT = ERROR,
        INTERNALERROR = ERROR,
        SEVERE = ERROR,

        /// <summary>
        /// The user should know; the result may be incomplete (skipped data, aborted runs).
        /// </summary>
        WARNING = 4,
        WARN = WARNING,
        Warning = WARNING,
        WARNING2 = WARNING,
        IRRECOVERABLE = WARNING,

        /// <summary>
        /// A step of the work the user sees even in a short log.
        /// </summary>
        IMPORTANT = 5,
        FIVE = IMPORTANT,
        ALERT = IMPORTANT,
        CRITICAL = IMPORTANT,

        /// <summary>
        /// Progress and status lines.
        /// </summary>
        INFO = 6,
        Normal = INFO,
        STATUS = INFO,
        MESSAGE = INFO,
        MSG = INFO,
        NOTIFY = INFO,
        PROGRESS = INFO,
        POLITE = INFO,

        /// <summary>
        /// Details for developers.
        /// </summary>
        DEBUG = 7,
        Debug = DEBUG,
        VERBOSE = DEBUG
    }
}
