namespace ReportableInterface
{
    /// <summary>
    /// How a filter takes its parameters: WHERE_IN filters take a set of chosen strings,
    /// WHERE_MISC filters one typed value per parameter; NONE (also spelled NO_FILTER) marks
    /// parameters that filter nothing.
    /// </summary>
    public enum FilterType
    {
        NONE = 0,
        NO_FILTER = NONE,
        WHERE_IN = 1,
        WHERE_MISC = 2,
        INTERNAL = 3,
        propagate = 4,
        SelectionBasedFilter = 5
    }
}
