namespace BGSRawAPI
{
    /// <summary>
    /// How the scans of a .bgms file were made: copied from a data-dependent run, or built by the
    /// program's own processing.
    /// </summary>
    public enum BGMSMethodType
    {
        FILE_DDA,
        BGMS
    }
}
