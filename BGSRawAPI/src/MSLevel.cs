namespace BGSRawAPI
{
    /// <summary>
    /// The MS order of a scan less one.
    /// </summary>
    public enum MSLevel
    {
        MS1 = 0,
        MS2 = 1
    }
}
