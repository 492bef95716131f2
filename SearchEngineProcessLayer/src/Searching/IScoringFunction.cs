using SearchEngineProcessLayer.RawFileAccess;
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Searching {
    /// <summary>
    /// A scoring function assigns a score to the change that a peptide in our search space is the observed peptide in a raw file
    /// </summary>
    public interface IScoringFunction {
        /// <summary>
        /// Scores a processed scan event. This scan event contains information about a specific MS2. A peptide spectrum match is given. 
        /// </summary>
        /// <param name="processedScan">The MS2</param>
        /// <param name="psm">The tentatively observed peptide spectrum match of the processed scan event.</param>
        /// <returns></returns>
        double score(ProcessedScanEvent processedScan, PSMObject psm);
    }
}
