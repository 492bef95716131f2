/*
 * Runs proteotypicity checks of query peptides against a complete sequence digest, streaming
 * per-peptide results to an IPtpCheckResult writer and reporting progress to observers. Each run
 * that processes peptides calls setTypesForHeader, then Open, then one Add call per peptide, then
 * Close on the writer. For a peptide found in the digest, its protein sequence ids become a list
 * of protein sequences plus a map from annotation name to the annotation keys of those proteins.
 * These come from the per-peptide cache of a PtpCheckDigest or are rebuilt from the digest's
 * protein annotation maps. A cancellation flag set through cancelAsap is checked between peptides
 * in the filtered and file-driven runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using FragLib.Digest;

namespace FragLib.Proteotypicity
{
    /// <summary>
    /// This class is meant for backing services that perform whole digest proteotypic analysis on given peptides as of 2018.
    /// It also can perform this analysis on a subset of proteotypic peptides which pass the supplied criteria.
    /// It has a dependency on a non-collapsed PtpCheckDigest(derived from SequenceDigest).
    /// It supplies facilities for reporting peptide, or subset, proteotypic analysis status.
    /// It should not be assumed that this class accomodates arbitrary cleavage sites.
    /// </summary>
    public class PtpChecker : EnvironmentVariables.AbstractObservable<string>
    {
        /// <summary>
        /// Progress is reported only on peptides whose running count is a multiple of this value;
        /// see notifyOfStatus.
        /// </summary>
        private const int UPDATE_INTERVAL = 6431;

        /// <summary>
        /// Both constructors require IsDigestComplete, and the digest is held by reference, so it
        /// is shared with the caller.
        /// </summary>
        private SequenceDigest _digest = null; // instance of thenon-collapsed digest to use for Proteotypic analysis.

        private IPtpCheckResult _resultWriter = null; // assumed never to be null
        /// <summary>
        /// Cache of all annotation names in the digest, filled lazily by getAnnotationTypes and
        /// reused as the header by later runs.
        /// </summary>
        private HashSet<string> _annotations = null;
        /// <summary>
        /// Nothing resets this flag once it is set, so later filtered or file-driven runs on this
        /// instance stop before their first peptide.
        /// </summary>
        bool _cancellationPending = false;
       /// <summary>
       /// Requests that the running check stop at its next peptide; the run that notices the flag
       /// still closes the writer.
       /// </summary>
       public void cancelAsap()
        {
            lock (cancellationLock)
            {
                _cancellationPending = true;
            }
        }
        private object cancellationLock = new object();
        /// <summary>
        /// The digest must already be complete, and it is kept by reference so the large digest is
        /// shared rather than copied.
        /// </summary>
        public PtpChecker(SequenceDigest digest, IPtpCheckResult resultWriter)
        {
            if(digest == null)
            {
                throw new ArgumentNullException("digest", "Argument can not be null.");
            }
            if(resultWriter == null)
            {
                throw new ArgumentNullException("resultWriter", "Argument can not be null.");
            }
            if (!digest.IsDigestComplete)
            {
                throw new ArgumentException("Digest must be complete!", "digest");
            }
            _digest = digest; // do NOT clone the digest! Memory used could be too large?
            _resultWriter = resultWriter;
        }
        /// <summary>
        /// Leaves the result writer null, so only members that avoid the writer, such as
        /// getAnnotationTypes, can run until ResultWriter is assigned.
        /// </summary>
        public PtpChecker(SequenceDigest digest) // for testing
        {
            if (digest == null)
            {
                throw new ArgumentNullException("digest", "Argument can not be null.");
            }
            if (!digest.IsDigestComplete)
            {
                throw new ArgumentException("Digest must be complete!", "digest");
            }
            _digest = digest; 
        }
        /// <summary>
        /// Writes the query peptides of the digest whose annotations pass the given filters.
        /// </summary>
        public void GetFilteredPtpSummary(
            List<string> queryPeptides, 
            List<string> ptpFilterAnnotations, 
            bool ptpFilterProteinSequence, 
            List<string> annotationsToKeep, 
            bool keepOrderOfAnnotations)
        {
            // The header types are the caller's annotationsToKeep, not the digest-wide annotation
            // names used by CheckProteotypicity.
            _resultWriter.setTypesForHeader(annotationsToKeep);
            _resultWriter.Open("");
            int currI = 0;
            // A null query list produces an output that is opened and closed with no rows.
            int totalI = queryPeptides == null ? 0 : queryPeptides.Count; 
            if (queryPeptides != null)
            {
                foreach (string qryPep in queryPeptides)
                {
                    // Breaking here still reaches the Close call after the loop.
                    if (_cancellationPending)
                    {
                        break;
                    }
                    string qryPepSeq = qryPep;
                    ICollection<uint> protSeqIds = null; // protein sequence ids
                    currI++;
                    notifyOfStatus(ref totalI, ref currI);
                    // Peptides missing from the digest are skipped silently here, whereas
                    // doPtpCheck reports them through AddPeptideNotInDigest.
                    if (_digest.GetPeptides().TryGetValue(qryPep, out protSeqIds))
                    {
                        // With ptpFilterProteinSequence set, only peptides mapped to exactly one
                        // protein sequence id pass; this counts ids, not distinct sequences.
                        if (!ptpFilterProteinSequence || protSeqIds.Count == 1)
                        {
                            List<string> protSequences = null;
                            Dictionary<string, List<string>> annotationSet = null;
                            // Ordered mode yields lists aligned by protein position, with
                            // empty-string placeholders; unordered mode yields the distinct keys
                            // of each annotation in first-seen order.
                            if (keepOrderOfAnnotations)
                            {
                                calculateAnnotationsInOrder(ref protSeqIds, ref qryPepSeq, out annotationSet, out protSequences, annotationsToKeep);
                            }
                            else
                            {
                                calculateAnnotations(ref protSeqIds, ref qryPepSeq, out annotationSet, out protSequences);
                            }
                            bool passesFilter = true;
                            // Every filter annotation must be present and carry exactly one
                            // distinct non-empty value. Gene values [A, empty, A] reduce to {A}
                            // and pass, while [A, B] fail. Empty strings are ignored so
                            // ordered-mode placeholders do not count, and an empty filter list
                            // passes every peptide.
                            foreach (string ptpFilterAnno in ptpFilterAnnotations)
                            {
                                List<string> currAnnotations = null;
                                bool hasAnnotation = annotationSet.TryGetValue(ptpFilterAnno, out currAnnotations);
                                HashSet<string> annotationHash = new HashSet<string>();
                                if (hasAnnotation)
                                {
                                    foreach (string anno in currAnnotations)
                                    {
                                        if (anno.Length > 0)
                                        {
                                            annotationHash.Add(anno);
                                        }
                                    }
                                }
                                passesFilter = passesFilter && hasAnnotation && annotationHash.Count == 1;
                            }
                            if (passesFilter)
                            {
                                // No prefix is passed, so filtered rows get the default line
                                // prefix.
                                _resultWriter.AddPeptideInDigest(qryPep, annotationSet, protSequences);
                            }
                        }
                    }
                }
            }
            // Reached after a cancellation break as well as after the full list.
            _resultWriter.Close();
        }
        /// <summary>
        /// Runs the filtered summary on a copy of the query list with no annotation filters, no
        /// single-protein requirement and unordered annotations. Every query peptide found in the
        /// digest is therefore written.
        /// </summary>
        public void GetTotalUniqueCounts(
            List<string> queryPeptides,
            List<string> annotationsToKeep)
        {
            GetFilteredPtpSummary(
                new List<string>(queryPeptides),
                new List<string>(),
                false,
                annotationsToKeep,
                false);            
        }
        /// <summary>
        /// Takes a sequence of peptide sequences as the query; if null or empty, the whole digest will be checked!
        /// </summary>
        /// <param name="queryPeptideSequences"></param>
        public void CheckProteotypicity(ICollection<String> queryPeptideSequences)
        {
            // A null or empty query falls back to checking every key of PepSeqToProtSeqIds by
            // recursion; if the digest has no peptides either, nothing is opened, written or
            // announced.
            if (queryPeptideSequences == null || !queryPeptideSequences.Any())
            {
                if (_digest.GetPeptides()!=null && _digest.GetPeptides().Count > 0)
                {
                    CheckProteotypicity(_digest.PepSeqToProtSeqIds.Keys);
                    return;
                }
            }
            else
            {
                base.NotifyObservers("Starting PTP Check.");

                // The cached digest-wide annotation names become the writer's header, computed on
                // the first run only.
                _annotations = getAnnotationTypes();
                _resultWriter.setTypesForHeader(_annotations);
                _resultWriter.Open();

                // The prefix stays empty for collection queries, while the file-driven overload
                // passes each input line instead.
                string linePrefix = "";
                int currI = 0;
                int totalI = queryPeptideSequences.Count;
                Dictionary<string, ICollection<uint>> digestPeps = _digest.GetPeptides();
                // This loop does not consult the cancellation flag, so a collection run, including
                // the whole-digest fallback, processes every peptide.
                foreach (string qryPepSeq in queryPeptideSequences)
                {
                    currI++;
                    notifyOfStatus(ref totalI, ref currI);
                    doPtpCheck(ref linePrefix, ref digestPeps, qryPepSeq);
                }
                _resultWriter.Close();
                base.NotifyObserversComplete();
            }
        }
        /// <summary>
        /// Reads query peptides from a delimited text file, taking column peptideColumnIndex of
        /// each row; totalNPeptides is used only in progress messages. A null path or a negative
        /// column falls back to the whole-digest check.
        /// </summary>
        public void CheckProteotypicity(string queryPeptideFilePath, int peptideColumnIndex, bool hasHeader, char SPLIT_SEPARATOR, int totalNPeptides)
        {
            if (queryPeptideFilePath == null || peptideColumnIndex < 0)
            {
                if (_digest.GetPeptides() != null && _digest.GetPeptides().Count > 0)
                {
                    CheckProteotypicity(_digest.PepSeqToProtSeqIds.Keys); // Checks the whole digest
                    return;                    
                }
            }
            else
            {
                base.NotifyObservers("Starting PTP Check.");

                _annotations = getAnnotationTypes();
                _resultWriter.setTypesForHeader(_annotations);

                StreamReader reader = null;
                try
                {
                    Dictionary<string, ICollection<uint>> digestPeps = _digest.GetPeptides();
                    reader = new StreamReader(queryPeptideFilePath);
                    string line = reader.ReadLine();
                    string header = "";
                    // The raw header row becomes the prefix given to Open; without a header, Open
                    // receives an empty prefix.
                    if (hasHeader)
                    {
                        header = line;
                        line = reader.ReadLine();
                    }

                    _resultWriter.Open(header);

                    int currI = 0;
                    while (line != null)
                    {
                        if (_cancellationPending)
                        {
                            break;
                        }
                        currI++;
                        notifyOfStatus(ref totalNPeptides, ref currI);
                        // Rows with fewer tokens than peptideColumnIndex + 1 give no output: index
                        // 2 on the row a,b split by a comma gives 2 tokens and is skipped.
                        string[] tokens = line.Split(SPLIT_SEPARATOR);
                        if (tokens.Length >= 0)
                        {
                            if (peptideColumnIndex < tokens.Length)
                            {
                                string currPep = tokens[peptideColumnIndex];
                                // The whole raw input row is passed as the line prefix, so each
                                // result row carries its source row.
                                doPtpCheck(ref line, ref digestPeps, currPep);
                            }
                        }
                        line = reader.ReadLine();
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // The writer is closed before the reader, and both are closed even when
                    // reading or checking throws; completion is announced only after the loop ends
                    // without an exception.
                    _resultWriter.Close();

                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
                base.NotifyObserversComplete();
            }
        }

        /// <summary>
        /// With the interval 6431, messages go out at counts 6431 and 12862, so a run of fewer
        /// peptides than that sends no progress message.
        /// </summary>
        private void notifyOfStatus(ref int totalNPeptides, ref int curri)
        {
            if (curri % UPDATE_INTERVAL == 0)
            {
                base.NotifyObservers(String.Format("Checking Proteotypicity of Peptide {0:N0} of {1:N0}.", curri, totalNPeptides));
            }
        }
        /// <summary>
        /// Collects the union of annotation names from every protein's annotation map in the
        /// digest. The first result is cached in _annotations and returned by all later calls. A
        /// pending cancellation ends the scan early, and whatever was gathered is cached.
        /// </summary>
        public HashSet<String> getAnnotationTypes()
        {
            if (_annotations == null)
            {
                HashSet<String> annoTypes = new HashSet<String>();
                foreach (Dictionary<String, HashSet<String>> protMap1 in _digest.Sequences.Values)
                {
                    if (_cancellationPending)
                    {
                        break;
                    }
                    foreach (HashSet<String> protMap2 in protMap1.Values)
                    {
                        foreach (string anno in protMap2)
                        {
                            annoTypes.Add(anno);
                        }
                    }
                }
                _annotations = annoTypes;
            }
            return _annotations;
        }
        /// <summary>
        /// Helper method contains default logic for performing a proteotypic check on a single peptide.
        /// </summary>
        /// <param name="linePrefix">The prefix string from the given line from the peptide query file.</param>
        /// <param name="digestPeps">The digest peptides.</param>
        /// <param name="qryPepSeq">The query peptide sequence, itself.</param>
        private void doPtpCheck(ref string linePrefix, ref Dictionary<string, ICollection<uint>> digestPeps, string qryPepSeq)
        {
            // Membership is tested in digestPeps, but the ids come from PepSeqToProtSeqIds, so
            // every key of the first must be a key of the second or the indexer throws
            // KeyNotFoundException.
            bool inDigest = digestPeps.ContainsKey(qryPepSeq);
            if (inDigest)
            {
                ICollection<uint> protSeqIds = _digest.PepSeqToProtSeqIds[qryPepSeq];
                List<string> protSequences = null;
                Dictionary<string, List<string>> annotationSet = null;
                getAnnotations(ref protSeqIds, ref qryPepSeq, out annotationSet, out protSequences);
                _resultWriter.AddPeptideInDigest(qryPepSeq, annotationSet, protSequences, linePrefix);
            }
            else
            {
                _resultWriter.AddPeptideNotInDigest(qryPepSeq, linePrefix);
            }
        }
        /// <summary>
        /// Helper method that allows for selection of plain or optimized version.
        /// </summary>
        /// <param name="protSequenceIds">The protein sequence ids (collected to be non-duplicative).</param>
        /// <param name="qryPepSeq">The query peptide sequence.</param>
        /// <param name="annotationSet">The annotation set (output parameter) containing names of annotations as keys and list of annotation keys as values with last of each list indicating the protein associated with the list.</param>
        /// <param name="proteinSequences">The protein sequences (output parameter) containing the actual names of the proteins.</param>
        private void getAnnotations(
            ref ICollection<uint> protSequenceIds, 
            ref string qryPepSeq, 
            out Dictionary<string, List<string>> annotationSet, 
            out List<string> proteinSequences)
        {
            // A PtpCheckDigest supplies precomputed per-peptide annotations; any other
            // SequenceDigest has them rebuilt from its protein maps on every call.
            PtpCheckDigest ptpCheckDigest = _digest as PtpCheckDigest;
            if (ptpCheckDigest == null)
            {
                calculateAnnotations(ref protSequenceIds, ref qryPepSeq, out annotationSet, out proteinSequences);
            }
            else
            {
                gatherAnnotations(ref ptpCheckDigest, ref protSequenceIds, ref qryPepSeq, out annotationSet, out proteinSequences);
            }
        }
        /// <summary>
        /// An "optimized" method meant for use when the PtpCheckDigest is used. The PtpCheckDigest caches calculated results, which 
        /// require far more storage space. So, this method simply retrieves the results without having to do any additional
        /// synchronization logic, which is helpful for multithreaded applications using a shared digest!
        /// </summary>
        /// <param name="ptpCheckDigest">The PtpCheckDigest, an instance of SequenceDigest, which is required for this method.</param>
        /// <param name="protSequenceIds">The protein sequence ids (collected to be non-duplicative).</param>
        /// <param name="qryPepSeq">The query peptide sequence.</param>
        /// <param name="annotationSet">The annotation set containing the names of the annotations as keys and a list of distinct
        /// annotations as values.</param>
        /// <param name="protSequences">The protein sequences (collected to be non-duplicative).</param>
        private void gatherAnnotations(
            ref PtpCheckDigest ptpCheckDigest,
            ref ICollection<uint> protSequenceIds, 
            ref string qryPepSeq, 
            out Dictionary<string, List<string>> annotationSet, 
            out List<string> protSequences)
        {           
            annotationSet = new Dictionary<string, List<string>>();
            // Protein sequences are deduplicated by id here, whereas calculateAnnotations
            // deduplicates by sequence text.
            protSequences = getProteinSequences(ref protSequenceIds);

            // The cache must hold an entry for every peptide checked, since the indexer throws
            // KeyNotFoundException for a missing one.
            Dictionary<string, HashSet<string>> pepAnnoTypeMap = ptpCheckDigest.PepSeqAnnotation[qryPepSeq];
            foreach (KeyValuePair<string, HashSet<string>> kvp in pepAnnoTypeMap)
            {
                // Each cached set is copied into a new list, so the writer cannot alter the
                // digest's cache through the returned lists.
                annotationSet.Add(kvp.Key, new List<string>(kvp.Value));
            }

        }
        /// <summary>
        /// The legacy method -- calculates the relevant annotations again each time, which is expensive.
        /// </summary>
        private void calculateAnnotations(
            ref ICollection<uint> protSequenceIds,
            ref string qryPepSeq,
            out Dictionary<string, List<string>> annotationSet,
            out List<string> proteinSequences)
        {          
            // Maps each annotation name to the distinct annotation keys of all distinct proteins,
            // in first-seen order.
            annotationSet = new Dictionary<string, List<string>>();
            // Mirrors annotationSet as hash sets for constant-time duplicate checks; both maps
            // always receive the same annotation names.
            Dictionary<string, HashSet<string>> pepAnnoTypeMap = new Dictionary<string, HashSet<string>>();
            HashSet<String> proteinSeqHash = new HashSet<String>();
            proteinSequences = new List<string>();
            foreach (uint allProtId in protSequenceIds)
            {
                // ProteinSequenceIDsToSeq turns an id into its sequence, and Sequences maps that
                // sequence to its annotation keys, each with the names it is filed under. Proteins
                // with identical sequences are processed once.
                String seq = _digest.ProteinSequenceIDsToSeq[allProtId];
                if (!proteinSeqHash.Contains(seq))
                {
                    // Interning shares one string instance across the many peptides that hit the
                    // same protein.
                    proteinSeqHash.Add(string.Intern(seq));
                    proteinSequences.Add(string.Intern(seq));
                    Dictionary<String, HashSet<String>> annoMap = _digest.Sequences[seq];
                    // If protein S1 files X under gene and protein S2 files X and Y under gene,
                    // annotationSet[gene] becomes [X, Y].
                    foreach (KeyValuePair<String, HashSet<String>> kvp in annoMap)
                    {
                        foreach (String anno in kvp.Value)
                        {
                            HashSet<String> currSet = null;
                            List<String> currList = null;
                            if (pepAnnoTypeMap.TryGetValue(anno, out currSet))
                            {
                                if (currSet.Contains(kvp.Key)) { }
                                else
                                {
                                    currSet.Add(string.Intern(kvp.Key));
                                    annotationSet[anno].Add(string.Intern(kvp.Key));
                                }
                            }
                            else
                            {
                                currSet = new HashSet<String>();
                                currList = new List<String>();
                                currSet.Add(kvp.Key);
                                currList.Add(kvp.Key);                                
                                pepAnnoTypeMap.Add(string.Intern(anno), currSet);
                                annotationSet.Add(string.Intern(anno), currList);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Calculates annotations according to the given annotations order.
        /// </summary>
        private void calculateAnnotationsInOrder(
            ref ICollection<uint> protSequenceIds,
            ref string qryPepSeq,
            out Dictionary<string, List<string>> annotationSet,
            out List<string> proteinSequences, 
            ICollection<string> annotations)
        {
            // Builds lists aligned by protein, where position i of an annotation's list belongs to
            // proteinSequences[i]; an empty string marks a requested annotation that protein
            // lacks.
            annotationSet = new Dictionary<string, List<string>>();            
            HashSet<String> proteinSeqHash = new HashSet<String>();
            proteinSequences = new List<string>();
            // Counts the distinct proteins handled so far, which sets how many placeholders a
            // newly seen annotation needs.
            int currProtI = 0;
            foreach (uint allProtId in protSequenceIds)
            {
                String seq = _digest.ProteinSequenceIDsToSeq[allProtId];
                // HashSet.Add returns false for a repeated sequence, so each distinct sequence
                // gets one slot.
                if (proteinSeqHash.Add(string.Intern(seq)))
                {
                    // Requested annotations still left in this set after the scan are missing for
                    // this protein and get a placeholder below.
                    HashSet<string> currAnnotations = new HashSet<string>(annotations);
                    Dictionary<String, HashSet<String>> annoMap = _digest.Sequences[seq];
                    foreach (KeyValuePair<String, HashSet<String>> kvp in annoMap)
                    {
                        foreach (String anno in kvp.Value)
                        {
                            currAnnotations.Remove(anno);
                            List<String> currList = null;
                            if (annotationSet.ContainsKey(anno))
                            {
                                annotationSet[anno].Add(string.Intern(kvp.Key));                                
                            }
                            else
                            {
                                currList = new List<String>();
                                // An annotation first met on the third protein gets two empty
                                // entries, so its key lands at position 2.
                                for (int i = 0; i < currProtI; i++)
                                {
                                    currList.Add(string.Intern(""));
                                }
                                currList.Add(kvp.Key);                                
                                annotationSet.Add(string.Intern(anno), currList);
                            }
                        }
                    }
                    // With gene requested, where S1 has A, S2 has none and S3 has B, the gene list
                    // becomes [A, empty, B].
                    foreach (string anno in currAnnotations)
                    {
                        if (annotationSet.ContainsKey(anno))
                        {
                            annotationSet[anno].Add(string.Intern(""));
                        }
                        else
                        {
                            List<string> currList = new List<string>();
                            currList.Add(string.Intern(""));                         
                            annotationSet.Add(string.Intern(anno), currList);
                        }
                    }
                    currProtI++;
                    // The sequence is appended after its annotations, so its index equals the
                    // currProtI of this pass.
                    proteinSequences.Add(string.Intern(seq));
                }
            }
        }
        /// <summary>
        /// Returns the sequence of each distinct id in input order; different ids with the same
        /// sequence each contribute an entry.
        /// </summary>
        private List<String> getProteinSequences(ref ICollection<uint> protSequenceIds)
        {
            List<String> protSequences = null;
            protSequences = new List<string>();
            HashSet<uint> protSequenceIdsConfirmed = new HashSet<uint>();
            foreach (uint allProtId in protSequenceIds)
            {
                if (protSequenceIdsConfirmed.Add(allProtId))
                {
                    protSequences.Add(_digest.ProteinSequenceIDsToSeq[allProtId]);
                }                
            }
            return protSequences;
        }
        /// <summary>
        /// The sequence digest.
        /// </summary>
        public SequenceDigest Digest
        {
            get
            {
                return _digest;
            }
        }
        /// <summary>
        /// Nothing happens on subscription or disposal; the result writer is closed only by the
        /// check runs.
        /// </summary>
        protected override void onSubscribe()
        {
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Lets a writer be supplied after the test constructor or swapped between runs; the setter
        /// accepts any value, including null.
        /// </summary>
        public IPtpCheckResult ResultWriter { get { return _resultWriter; } set { _resultWriter = value; } }
    }
}
