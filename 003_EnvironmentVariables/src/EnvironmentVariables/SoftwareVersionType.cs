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
        /// The editions and feature tiers of the programs built from these parts, above the ladder.
        /// Every program meets the page, plot and histogram minimums; the search engine is COMET
        /// and the library generation AGENT_V9; the tiers after them stay above both.
        /// INVALID_VERSION is never met.
        /// </summary>
        Basic = 7, Quantify_Light = 8, RSBC = 9, INTEGRATION = 10,
        COMET = 11,
        AGENT_V8 = 12, AGENT_V9 = 13,
        ZEN = 14, v1_3 = 15, v5 = 16, Inception = 17, MULTI_GROUP = 18, ESKD = 19, ESKD_7 = 20,
        Accelerated = 21, SSRCalc = 22, EncyclopiaPublish = 23, SED = 24,
        Investor = 25, QC = 26, SharePeptide = 27, Proto = 28,
        DEVELOPER = 29,
        INVALID_VERSION = int.MaxValue
    }
}
