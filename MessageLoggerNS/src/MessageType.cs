namespace MessageLoggerNS
{
    /// <summary>
    /// What a logged line is about or for. Each other spelling the callers use is an alias of one
    /// value.
    /// </summary>
    public enum MessageType
    {
        GENERAL = 0,
        GENERIC = GENERAL,
        Standard = GENERAL,
        PLAIN = GENERAL,

        INFO = 1,
        INFORMATION = INFO,
        FYI = INFO,

        /// <summary>
        /// Meant for the user in the GUI.
        /// </summary>
        GUI = 2,
        User = GUI,
        USER_MESSAGE = GUI,
        POPUP = GUI,

        CONSOLE = 3,

        /// <summary>
        /// Belongs in the kept log of an experiment.
        /// </summary>
        LOG = 4,
        PERMANENT = LOG,

        /// <summary>
        /// About an input or output file.
        /// </summary>
        FILE = 5,
        _FILE = FILE,
        FILE_ERROR = FILE,
        CSV = FILE,

        ALERT = 6,
        HIGH_PRIORITY = ALERT,

        WARNING = 7,
        HardDriveLow = WARNING,

        ERROR = 8,
        FAIL = ERROR,

        EXCEPTION = 9,
        Exception = EXCEPTION,
        Exceptions = EXCEPTION,

        /// <summary>
        /// Meant for developers.
        /// </summary>
        DEBUG = 10,
        DEVELOPER = DEBUG,
        INTERNAL = DEBUG,
        BUG = DEBUG,
        FLOW = DEBUG,
        SYSTEM = DEBUG,
        PEP_STAT = DEBUG
    }
}
