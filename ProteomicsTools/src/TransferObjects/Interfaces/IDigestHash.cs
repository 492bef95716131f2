namespace ProteomicsTools.TransferObjects.Interfaces
{
    /// <summary>
    /// A hash of a peptide sequence, or of a stretch of a protein sequence without cutting it out.
    /// </summary>
    public interface IDigestHash
    {
        long computeHash(string peptideSequence);

        long computeHash(string proteinSequence, int offset, int length);
    }
}
