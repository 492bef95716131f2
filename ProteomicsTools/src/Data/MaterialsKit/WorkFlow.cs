namespace ProteomicsTools.Data.MaterialsKit
{
    /// <summary>
    /// The labelling workflow of a precursor's channels.
    /// </summary>
    public enum WorkFlow
    {
        Proto_Generic,
        Proto_iTRAQ
    }
}
