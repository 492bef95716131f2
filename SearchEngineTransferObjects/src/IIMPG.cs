using System.Collections.Generic;

namespace SearchEngine_TransferObjects
{
    /// <summary>
    /// Represents an IndexedMemoryPeptideGroup-object 
    /// </summary>
    public interface IIMPG : IBasePeptide
    {
        /// <summary>
        /// A list of all possible peptide modifications for a given unmodified peptide.
        /// </summary>
        List<IPeptide> SingleModifiedPeptidesList { get; set; }

        /// <summary>
        /// Serializes the group to bytes; implementations decide the layout, so readers must use
        /// the matching format.
        /// </summary>
        byte[] ToByte();
    }
}
