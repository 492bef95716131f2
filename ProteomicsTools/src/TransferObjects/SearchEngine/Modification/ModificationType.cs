namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    /// <summary>
    /// The kind of a modification: a common one, one brought in by enrichment, or an adduct.
    /// </summary>
    public enum ModificationType
    {
        Normal,
        Enrichment,
        Adduct
    }
}
