using System.Linq;
using ProteomicsTools.TransferObjects.Digest;

namespace SearchEngine_TransferObjects
{
    /// <summary>
    /// Members shared by single peptides and modified-variant groups, so both can be handled by
    /// unmodified origin and mass.
    /// </summary>
    public interface IBasePeptide
    {
        /// <summary>
        /// Holds an instance of the unmodified peptide the src peptide originates from.
        /// </summary>
        DigestPeptide unmodifiedPeptide { get; set; }

        /// <summary>
        /// Holds the calculated mass of the peptide.
        /// </summary>
        float mass { get; set; }
    }
}
