namespace ReportableInterface
{
    /// <summary>
    /// How a reportable value or filter is represented on export: pivot reports write Metadata
    /// once per row and Concrete values once per pivot item; filters name the kind of row check
    /// they take part in (EXPORT, Metadata, Concrete or All).
    /// </summary>
    public enum ReportValueType
    {
        Data = 0,
        Meta = 1,
        Metadata = 2,
        Concrete = 3,
        Field = 4,
        Category = 5,
        All = 6,
        EXPORT = 7,
        PIVOT_INT = 8,
        STRINGS = 9,
        FLOATS = 10,
        FragmentIonType = 11
    }
}
