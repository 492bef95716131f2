using System;
using System.Collections.Generic;

namespace FragLib.Proteotypicity
{
    /// <summary>
    /// General interface for methods that handle the results of the logic of PtpChecker.
    /// </summary>
    public interface IPtpCheckResult
    {
        /// <summary>
        /// Sets which annotation keys/values are handled by the the reporting method.
        /// </summary>
        /// <param name="types"></param>
        void setTypesForHeader(IEnumerable<string> types);
        /// <summary>
        /// Makes preparations that come before writing the first result to the file, if necessary.
        /// Allows a prefix to be added to all rows of the file, if present.
        /// </summary>
        /// <param name="linePrefix"></param>
        void Open(string linePrefix="");
        /// <summary>
        /// Writes the results for peptides that cannot be found in the digest.
        /// </summary>
        /// <param name="peptide"></param>
        /// <param name="linePrefix"></param>
        void AddPeptideNotInDigest(string peptide, string linePrefix="");
        /// <summary>
        /// Writes the results for peptides that can be found in the digest
        /// </summary>
        /// <param name="qryPepSeq"></param>
        /// <param name="annotationSet"></param>
        /// <param name="protSequences"></param>
        /// <param name="linePrefix"></param>
        void AddPeptideInDigest(string qryPepSeq, Dictionary<string, List<string>> annotationSet, List<String> protSequences, string linePrefix="");

        /// <summary>Writes a summary of the results to the given file.</summary>
        void writeSummary(string summaryFilePath);

        /// <summary>
        /// Makes concluding changes, performs any storing of cache, etc., prior to closing the writing stream.
        /// </summary>
        void Close();
    }
}
