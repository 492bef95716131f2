namespace ReportableInterface
{
    /// <summary>
    /// Who walks the data tree; a reportable object may show other children or ids to each.
    /// Reportable, the default, is the report exporters' walk.
    /// </summary>
    public enum ReportableConsumer
    {
        Reportable = 0,
        REPORT_MANAGER,
        Application,
        FILE_QC,
        TOSTRINGCONSUMER,
        TabularReport,
        QSPeptideCutsom,
        GenesisQuantitativeAnalysis,
        GENESIS,
        Hibernate,
        R_Consumer,
        Console,
        FG_Report,
        GUI,
        Gui_Consumer,
        USER_INTERFACE,
        VIEW
    }
}
