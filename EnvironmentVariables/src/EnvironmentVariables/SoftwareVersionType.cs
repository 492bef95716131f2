namespace EnvironmentVariables
{
    public enum SoftwareVersionType
    {
        /// <summary>
        /// After HOME the values count up, from ENTERPRISE_VIEWER at 1 to ADMIN at 5.
        /// </summary>
        DEMO = -1, 
        HOME = 0,
        ENTERPRISE_VIEWER,
        ENTERPRISE_TEST,
        ENTERPRISE,
        PROFESSIONAL,
        ULTIMATE,
        ADMIN,

        /// <summary>
        /// No edition: below every requirement, so nothing gated is shown for it.
        /// </summary>
        None = -3, NONE = None, Unknown = None, UNKNOWN = None, UNKOWN = None, NOT_MENTIONED = None,

        /// <summary>
        /// The lowest requirement, met by every edition.
        /// </summary>
        All = -2, ALL = All, Any = All,

        Admin = ADMIN,

        /// <summary>
        /// The editions and feature tiers of the programs built from these parts, placed on the
        /// ladder as the callers' comparisons imply: every program meets the page, plot and
        /// histogram minimums; the search engine (COMET) and the library generation (AGENT_V8,
        /// AGENT_V9) stand below ULTIMATE, so the features gated above them, the debug log and
        /// the administrator's settings stay closed to them. Single editions that the code only
        /// compares by equality stand above the ladder. INVALID_VERSION is never met.
        /// </summary>
        Basic = HOME, Quantify_Light = HOME, RSBC = HOME, INTEGRATION = HOME,
        COMET = PROFESSIONAL, AGENT_V8 = PROFESSIONAL, AGENT_V9 = PROFESSIONAL,
        ZEN = ULTIMATE, v1_3 = ULTIMATE, v5 = ULTIMATE, Inception = ULTIMATE, MULTI_GROUP = ULTIMATE,
        ESKD = ULTIMATE, ESKD_7 = ULTIMATE, Accelerated = ULTIMATE, EncyclopiaPublish = ULTIMATE,
        SED = ULTIMATE,
        Investor = 7, QC = 8, SharePeptide = 9, Proto = 10, SSRCalc = 11,
        DEVELOPER = 12,
        INVALID_VERSION = int.MaxValue
    }
}
