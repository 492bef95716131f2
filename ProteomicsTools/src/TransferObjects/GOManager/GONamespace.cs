namespace ProteomicsTools.TransferObjects.GOManager
{
    /// <summary>
    /// The three Gene Ontology namespaces. Stored as a byte in annotation files.
    /// </summary>
    public enum GONamespace : byte
    {
        Unknown = 0,
        Process = 1,
        Function = 2,
        Component = 3
    }
}
