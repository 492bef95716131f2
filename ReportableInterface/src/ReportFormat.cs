namespace ReportableInterface
{
    /// <summary>
    /// The kind of report a schema, value or filter belongs to. The flat column report (Normal) is
    /// exported as tab- or comma-separated text and the pivot report (PivotReport) spreads values
    /// over one column per pivot item; each other spelling the callers use for these two is an
    /// alias. The remaining members say which formats a value, filter or process applies to.
    /// The order of the aliases makes the names of the two values "Normal" and "Pivot" under
    /// Mono, as schema display names ("Peptides (Pivot)") expect.
    /// </summary>
    public enum ReportFormat
    {
        NORMAL = 0,
        Columns = 0,
        Columnized = 0,
        Normal = 0,
        CSV = 0,
        Excel = 0,

        PivotReport = 1,
        PIVOT = 1,
        Pivot = 1,

        Kit = 2,

        None = 3,
        UNKNOWN = None,

        All = 4,
        Both = 5,
        AdvancedOnly = 6,
        GeneratedReport = 7,
        DONT_CARE = 8,
        OBJECTS = 9
    }
}
