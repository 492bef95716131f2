using System.Collections.Generic;
using Digestion;
using SearchEngine_TransferObjects;
using ProteomicsTools.TransferObjects.Interfaces;
using ProteomicsTools.TransferObjects.Digest;

namespace SearchEngineProcessLayer {
    /// <summary>
    /// A class that can organise and manage how modifications should be evenly applied on massive data sets.
    /// </summary>
    public interface IModificationStrategy {
        /// <summary>
        /// Applies modifications to one digest peptide, using its string sequence, and returns the
        /// modified variants.
        /// </summary>
        List<ModifiedPeptide> Modify(DigestPeptide digestPeptide, PeptideStringSequence peptSeq);

        /// <summary>
        /// Returns the maximum variable modification count of the modification strategy
        /// </summary>
        int maxModCount { get; set; }
    }
}
