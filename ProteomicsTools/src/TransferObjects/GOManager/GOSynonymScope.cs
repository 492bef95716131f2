namespace ProteomicsTools.TransferObjects.GOManager
{
    /// <summary>
    /// The scope of a term synonym as the OBO format writes it.
    /// </summary>
    public enum GOSynonymScope
    {
        EXACT,
        BROAD,
        NARROW,
        RELATED
    }
}
