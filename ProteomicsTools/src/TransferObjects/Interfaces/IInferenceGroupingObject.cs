namespace ProteomicsTools.TransferObjects.Interfaces
{
    /// <summary>
    /// Something that protein inference groups by its inference id.
    /// </summary>
    public interface IInferenceGroupingObject
    {
        string InferenceId { get; }
    }
}
