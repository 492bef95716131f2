namespace ProteomicsTools.Data
{
    /// <summary>
    /// Proteome Discoverer's confidence levels of a peptide match; a lower value is a better
    /// match, so a threshold keeps the levels at or below it.
    /// </summary>
    public enum ProteomeDiscovererConfidenceLevels
    {
        HIGH = 1,
        MEDIUM = 2,
        LOW = 3
    }
}
