namespace BGSRawAPI
{
    /// <summary>
    /// A scan to write to or read from a .bgms file; its members live in TELVOTRORawAPI.ScanEvent,
    /// the same type under the format's current name.
    /// </summary>
    public class ScanEvent : TELVOTRORawAPI.ScanEvent
    {
        public ScanEvent(double[,] scan, double rt, MSLevel msLevel, bool isCentroid, PrecursorSelection[] precursorSelection)
            : base(scan, rt, msLevel, isCentroid, precursorSelection)
        {
        }
    }
}
