using ProteomicsTools.TransferObjects.Digest;

namespace ProteomicsTools.TransferObjects.Interfaces
{
    /// <summary>
    /// A protein list that digest peptides point into by protein index.
    /// </summary>
    public interface IFasta
    {
        IProtein[] Proteins { get; }

        PeptideStringSequence getPeptideSequence(DigestPeptide peptide);

        bool isDecoy(DigestPeptide peptide);

        void ShuffleProteins();
    }
}
