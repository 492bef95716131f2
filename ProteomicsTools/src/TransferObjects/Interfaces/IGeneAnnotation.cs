namespace ProteomicsTools.TransferObjects.Interfaces
{
    /// <summary>
    /// One annotation term of a protein, with its ontology id if it has one.
    /// </summary>
    public interface IGeneAnnotation
    {
        string Annotation { get; }

        string OntologyID { get; }
    }
}
