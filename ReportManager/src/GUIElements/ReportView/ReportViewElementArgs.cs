using EnvironmentVariables;

namespace ReportManager.GUIElements.ReportView
{
    /// <summary>
    ///     The report display mode specifically for when the context menu for single mode is opened.
    /// </summary>
    public enum ReportDisplayMode
    {
        /// <summary>
        ///     The report is displayed normally.
        /// </summary>
        Normal = 0,

        /// <summary>
        ///     The report is displayed a white space only.
        /// </summary>
        BlankPage = 1,

        /// <summary>
        ///     The report is displayed with no actual data or report elemnts but full format.
        /// </summary>
        FullMockPage = 2,

        /// <summary>
        ///     The report is displayed with the report elements affected by the set report filter regular expression.
        /// </summary>
        FilterMockPage = 3,

        /// <summary>
        ///     The report is displayed with the report elements but not the data columns.
        /// </summary>
        NormalWithoutDataGrid = 4,

        /// <summary>
        ///     The search engine's names: an experiment's report (ReadWrite), that of a locked
        ///     experiment whose analysis still runs, blank until the lock is lifted (ReadOnly), the
        ///     sample report without data (Export) and that of a locked sample (TransferToQC).
        /// </summary>
        ReadWrite = Normal,
        ReadOnly = BlankPage,
        Export = FullMockPage,
        TransferToQC = BlankPage
    }


    /// <summary>
    ///     Request for the report schema format to load reports (SSRL only.)
    /// </summary>
    public enum ReportSchemaType
    {
        /// <summary>
        ///     The default factory report schema.
        /// </summary>
        [EnumPropertyDisplayName(@"BGS Factory Report", "")]
        Default = 0,

        /// <summary>
        ///     The format connected to the requestor database and raw file it is designed for.
        /// </summary>
        DatabaseSchema = 1,

        /// <summary>
        ///     No report is written (the library generation's default pipeline report schema).
        /// </summary>
        [EnumPropertyDisplayName(@"No Report", "")]
        NO_REPORT_SCHEMA = 2
    }
}
