using System.Collections.Generic;
using SearchEngine_TransferObjects;
using ProteomicsTools.TransferObjects;

using SearchEngineProcessLayer;


namespace SearchEngineProcessLayer.SearchSpaceSpanning {
    /// <summary>
    /// A searchspace manager manages a modifying search space
    /// </summary>
    public interface ISearchSpaceManager {
        /// <summary>
        /// The number of buckets managed by the search space manager
        /// </summary>
        int numberOfBuckets { get; set; }
        /// <summary>
        /// The buckets and their time boundaries.
        /// </summary>
        List<IIMPG>[] buckets { get; set; }
        /// <summary>
        /// The interval boundaries for the buckets.
        /// </summary>
        float[] bucketBoundaries { get; set; }
        /// <summary>
        /// Reads the modified peptide file located at the specified bucket number. Returns a list of modfied peptides.
        /// </summary>
        /// <param name="bucket">The bucket to fetch</param>
        /// <returns>List of modified peptides</returns>
        List<IIMPG> ReadModifiedPeptideFile(int bucket);
        /// <summary>
        /// Determines whether the specified modified peptide is considered a decoy
        /// </summary>
        /// <param name="smp">The modified peptide to test</param>
        /// <returns>true if it is a decoy, false if it is a target</returns>
        bool IsDecoy(IPeptide smp);
        /// <summary>
        /// Removes the modified peptides file located at the specified bucket number
        /// </summary>
        /// <param name="bucket"></param>
        void RemovePeptideFile(int bucket);
    }
}
