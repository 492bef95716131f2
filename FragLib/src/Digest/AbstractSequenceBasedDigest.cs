/*
 * Reads protein sequences from one or more FASTA files, gives each distinct sequence a numeric id,
 * and records which files and annotations it came from. It then digests every sequence with each
 * enzyme in the options. Digest parses and indexes first. doDigest then passes each enzyme's
 * peptide set for each sequence to doAddResult, which subclasses implement to build whatever
 * GetPeptides returns. Observers receive progress strings, per-sequence errors and a completion
 * signal. The file, description and annotation lookups read maps that Digest fills, so they only
 * return data after a Digest call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EnvironmentVariables;
using FragLib.Digest;
using FragLib.TransferObjects;
using ProteomicsTools.Parser.Fasta;

namespace FragLib.Digest
{
    public abstract class AbstractSequenceBasedDigest<T> : AbstractObservable<string>
    {
        /// <summary>
        /// doDigest sends one progress message per 121 enzyme-and-sequence pairs processed.
        /// </summary>
        private const Int32 UPDATE_INTERVAL = 121;

        public abstract T GetPeptides();
        /// <summary>
        /// Called once per enzyme and sequence. Both arguments are passed by ref, but the callers
        /// pass local copies, so changes an implementation makes do not reach _sequences or
        /// _protSeqIds.
        /// </summary>
        protected abstract void doAddResult(HashSet<Peptide> peptides, ref uint proteinSequenceId, ref string proteinSequence);

        private PeptideMasses _pMasses = new PeptideMasses(null);
        private bool _isDigestComplete = false;
        /// <summary>
        /// Null leaves filtering off. When set, each enzyme returns an empty set for any protein
        /// that yields none of these peptide sequences.
        /// </summary>
        private HashSet<string> _referencePeptideSeqs = null;
        private List<string> _fastaFilesDigested = new List<string>();
        private DigestOptions _digestOptions;
        /// <summary>
        /// Maps each protein sequence to its identifiers, and each identifier to the annotation
        /// tags the parser attached, such as PROTEIN_ID or FASTA_HEADER; getSeqAnnotation sorts
        /// identifiers by these tags.
        /// </summary>
        private Dictionary<string, Dictionary<string, HashSet<string>>> _sequences;
        /// <summary>
        /// Sequence to id. Ids start at 1, and a sequence found in several files keeps the id it
        /// was given first.
        /// </summary>
        protected Dictionary<string, uint> _protSeqIds = new Dictionary<string, uint>();

        /// <summary>
        /// Keyed by bare file name (no directory); each value is the parser's
        /// FASTA-id-to-description map for that file.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _fastaFileTofastaIdToProtDescriptions =
            new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Id to the bare names of the files in which the sequence appeared.
        /// </summary>
        private Dictionary<uint, List<string>> _protSeqIdsToFastaFile = new Dictionary<uint, List<string>>();

        /// <summary>
        /// gets a list of the fasta-file paths in which the peptides from the given protein was originated.
        /// </summary>
        /// <param name="proteinSequence"></param>
        /// <returns></returns>
        public List<string> getFastaFileForProteinSequence(string proteinSequence)
        {
            // With a single file every sequence must come from it, so the stored list is returned
            // itself. That list holds the path as passed to Digest, whereas the per-id lists hold
            // bare file names.
            if (_fastaFilesDigested.Count == 1)
            {
                return _fastaFilesDigested;
            }
            else if (_protSeqIds.ContainsKey(proteinSequence))
            {
                // Resolves the sequence to its id and defers to the id overload.
                return getFastaFileForProteinSequence(_protSeqIds[proteinSequence]);
            }
            else
            {
                return new List<string>();
            }
        }

        public List<string> getFastaFileForProteinSequence(uint proteinSequenceId)
        {
            if (_fastaFilesDigested.Count == 1)
            {
                return _fastaFilesDigested;
            }
            else
            {
                List<string> res = null;
                if (_protSeqIdsToFastaFile.TryGetValue(proteinSequenceId, out res))
                {
                    return res;
                }
                else
                {
                    // Unknown ids yield a new empty list rather than null.
                    return new List<string>();
                }
            }
        }

        /// <summary>
        /// File names are interned so that the many per-id lists naming the same file share one
        /// string instance.
        /// </summary>
        private void addFastaFileLink(uint currProtSeqId, string fileName)
        {
            List<string> res = null;
            if (_protSeqIdsToFastaFile.TryGetValue(currProtSeqId, out res))
            {
                _protSeqIdsToFastaFile[currProtSeqId].Add(String.Intern(fileName));
            }
            else
            {
                res = new List<String>();
                res.Add(String.Intern(fileName));
                _protSeqIdsToFastaFile.Add(currProtSeqId, res);
            }
        }

        /// <summary>
        /// fastaFiles may hold full paths, because only the file name is used as key, matching how
        /// Digest stored the maps. Returns null before any file has been parsed, and an empty list
        /// when no listed file has a description for fastaId.
        /// </summary>
        public List<string> getProteinDescription(string fastaId, ICollection<string> fastaFiles)
        {
            if (_fastaFileTofastaIdToProtDescriptions != null && _fastaFileTofastaIdToProtDescriptions.Count > 0)
            {
                List<string> fastaDescriptions = new List<string>();

                string currDesc = null;
                foreach (string currfastaFilePath in fastaFiles)
                {
                    Dictionary<string, string> currFastaId2ProtDescs = null;
                    string currFastaFile = Path.GetFileName(currfastaFilePath);
                    if (_fastaFileTofastaIdToProtDescriptions.TryGetValue(currFastaFile, out currFastaId2ProtDescs))
                    {
                        if (currFastaId2ProtDescs.TryGetValue(fastaId, out currDesc))
                        {
                            fastaDescriptions.Add(currDesc);
                        }
                    }
                }

                return fastaDescriptions;
            }
            return null;
        }

        /// <summary>
        /// Creates the digest-class for Peptides by digesting the protein sequence with given enzyme, missCleavages, and mass and m/z window filtering
        /// </summary>
        /// <exception cref="ArgumentNullException">if options are null</exception>
        /// <param name="options">digest parameters</param>
        public AbstractSequenceBasedDigest(DigestOptions options, List<string> referencePeptides = null)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "Argument can not be null.");
            }

            // An empty list is treated like null and leaves reference filtering off.
            if (referencePeptides != null && referencePeptides.Count > 0)
            {
                _referencePeptideSeqs = new HashSet<string>();
                foreach (string currRefPep in referencePeptides)
                {
                    _referencePeptideSeqs.Add(currRefPep);
                }
            }

            _digestOptions = options;
        }

        /// <summary>
        /// Starts the protein digest with the sequences from the given fasta file. Makes use of the <b>options</b> that the user has defined.
        /// </summary>
        /// <param name="fastaFilePath">the file to digest</param>
        public void Digest(String fastaFilePath, bool isKeyValuePairAnnotatedFastaFiles = false)
        {
            NotifyObservers("Parsing FASTA-file.");
            AdvancedSwissprotFastaParser parser = null;
            if (isKeyValuePairAnnotatedFastaFiles)
            {
                parser = new KvpAnnotatedFastaParser();
            }
            else
            {
                parser = new AdvancedSwissprotFastaParser();
            }
            String currFastaFile = Path.GetFileName(fastaFilePath);
            // Replaces any sequences from an earlier call; the id and file maps keep their old
            // entries.
            _sequences = parser.getAnnotatedSequences(fastaFilePath);
            // Dictionary.Add throws if a file with the same name was already digested by this
            // instance.
            _fastaFileTofastaIdToProtDescriptions.Add(currFastaFile, parser.FastaId2Desc);
            _fastaFilesDigested.Add(fastaFilePath);

            uint currSeqId = 0;
            foreach (var item in _sequences.Keys)
            {
                // Ids are numbered 1, 2, 3 and so on in the dictionary's key order. Add throws if
                // a sequence already has an id from an earlier Digest call.
                _protSeqIds.Add(String.Intern(item), ++currSeqId);
                addFastaFileLink(currSeqId, currFastaFile);
            }

            NotifyObservers("Starting Digest.");
            doDigest();
            _isDigestComplete = true;
            NotifyObserversComplete();
        }

        /// <summary>
        /// Starts the protein digest with the sequences from the given fasta files. Makes use of the <b>options</b> that the user has defined.
        /// </summary>
        /// <param name="fastaFilePaths"></param>
        public void Digest(List<String> fastaFilePaths, bool isKeyValuePairAnnotatedFastaFiles = false)
        {
            AdvancedSwissprotFastaParser parser = null;
            if (isKeyValuePairAnnotatedFastaFiles)
            {
                parser = new KvpAnnotatedFastaParser();
            }
            else
            {
                parser = new AdvancedSwissprotFastaParser();
            }
            // The caller's list object itself is kept, so later changes to it change what
            // getFastaFileForProteinSequence reports.
            _fastaFilesDigested = fastaFilePaths;
            _sequences = new Dictionary<string, Dictionary<string, HashSet<string>>>();

            uint currSeqId = 0;
            for (int fileNum = 0; fileNum < fastaFilePaths.Count; fileNum++)
            {
                string currFastaFilePaths = fastaFilePaths[fileNum];
                String currFastaFile = Path.GetFileName(currFastaFilePaths);
                NotifyObservers(String.Format("Parsing FASTA-file {0} of {1}", fileNum + 1,
                    fastaFilePaths.Count));
                Dictionary<string, Dictionary<string, HashSet<string>>> currSequences =
                    parser.getAnnotatedSequences(currFastaFilePaths);

                _fastaFileTofastaIdToProtDescriptions.Add(currFastaFile, parser.FastaId2Desc);
                NotifyObservers(String.Format("Organising Data from FASTA-file {0} of {1}", fileNum + 1,
                    fastaFilePaths.Count));
                foreach (KeyValuePair<String, Dictionary<String, HashSet<string>>> currSeqParse in currSequences)
                {
                    // A sequence seen in an earlier file keeps its id and only gains another file
                    // link.
                    if (!_protSeqIds.ContainsKey(currSeqParse.Key))
                    {
                        _protSeqIds.Add(String.Intern(currSeqParse.Key), ++currSeqId);
                    }

                    addFastaFileLink(_protSeqIds[currSeqParse.Key], currFastaFile);

                    // Identifiers from several files for the same sequence are merged, and the tag
                    // sets of a shared identifier are unioned.
                    if (_sequences.ContainsKey(currSeqParse.Key))
                    {
                        Dictionary<String, HashSet<string>> seqLinks = _sequences[currSeqParse.Key];
                        foreach (KeyValuePair<String, HashSet<string>> pair in currSeqParse.Value)
                        {
                            if (seqLinks.ContainsKey(pair.Key))
                            {
                                foreach (var nextVal in pair.Value)
                                {
                                    seqLinks[pair.Key].Add(nextVal);
                                }
                            }
                            else
                            {
                                // The parser's own set is stored, not a copy, so later unions for
                                // this identifier add to that set.
                                seqLinks.Add(pair.Key, pair.Value);
                            }
                        }
                    }
                    else
                    {
                        _sequences.Add(currSeqParse.Key, currSeqParse.Value);
                    }
                }
            }

            NotifyObservers("Starting Digest.");
            doDigest();
            _isDigestComplete = true;
            NotifyObserversComplete();
        }

        public Dictionary<string, Dictionary<string, HashSet<string>>> Sequences
        {
            get { return _sequences; }
        }

        public  void getSeqAnnotation(String proteinSeq, List<String> ff,
            ref List<string> proteinID,
            ref List<string> fastaID,
            ref List<string> geneID,
            ref List<string> swissProtID,
            ref List<string> description,
            ref List<string> headerList)
        {
            Dictionary<String, HashSet<string>> seqLinks;
            // A sequence that is not known leaves all the lists untouched.
            if (Sequences.TryGetValue(proteinSeq, out seqLinks))
            {
                // Each identifier goes into at most one list, chosen by the first tag it carries
                // in the order PROTEIN_ID, FASTA_ID, GENENAME, ENTRY_NAME_SPROT, FASTA_HEADER.
                // Descriptions are looked up only for protein and FASTA ids.
                foreach (KeyValuePair<String, HashSet<string>> pair in seqLinks)
                {
                    if (pair.Value.Contains("PROTEIN_ID"))
                    {
                        proteinID.Add(pair.Key);
                        description.AddRange(getProteinDescription(pair.Key, ff));
                    }
                    else if (pair.Value.Contains("FASTA_ID"))
                    {
                        fastaID.Add(pair.Key);
                        description.AddRange(getProteinDescription(pair.Key, ff));
                    }
                    else if (pair.Value.Contains("GENENAME"))
                    {
                        geneID.Add(pair.Key);
                    }
                    else if (pair.Value.Contains("ENTRY_NAME_SPROT"))
                    {
                        swissProtID.Add(pair.Key);
                    }
                    else if (pair.Value.Contains("FASTA_HEADER"))
                    {
                        headerList.Add(pair.Key);
                    }
                }
            }
        }

        public Dictionary<string, uint> ProteinSequenceIDs
        {
            get { return _protSeqIds; }
        }

        public Dictionary<uint, string> ProteinSequenceIDsToSeq
        {
            get
            {
                // The reverse map is built from _protSeqIds on first access and then cached, so
                // ids added by a later Digest call do not appear in it.
                if (_protSeqIdsToSeq == null)
                {
                    _protSeqIdsToSeq = new Dictionary<uint, string>();
                    foreach (KeyValuePair<string, uint> pair in _protSeqIds)
                    {
                        _protSeqIdsToSeq.Add(pair.Value, pair.Key);
                    }
                }

                return (_protSeqIdsToSeq);
            }
        }

        protected virtual void doDigest()
        {
            Int32 i = 0;
            Int32 _numProtSeq = _sequences.Keys.Count;

            // Every sequence is digested once per enzyme, and each enzyme's result goes to
            // doAddResult separately. A sequence can therefore be reported several times, once per
            // enzyme.
            foreach (AbstractEnzyme currEnzyme in Options.Enzymes)
            {
                // The same reference set is assigned to every enzyme before it runs.
                currEnzyme.ReferencePeptides = _referencePeptideSeqs;

                foreach (string currSeqKey in _sequences.Keys)
                {
                    string currSeq = currSeqKey;
                    try
                    {
                        // i is not reset between enzymes. With 300 sequences and two enzymes,
                        // messages come at pairs 121, 242, 363 and 484, while the total shown
                        // stays 300.
                        if (++i % UPDATE_INTERVAL == 0)
                        {
                            NotifyObservers(String.Format("Digesting and Filtering @ Sequence {0:N0} of {1:N0}", i,
                                _numProtSeq));
                        }

                        addResult(currEnzyme.digest(currSeq, Options), _protSeqIds[currSeq], ref currSeq);
                    }
                    catch (Exception ex)
                    {
                        // A sequence whose digest or result handling throws is reported to
                        // observers and skipped, and the loop goes on with the next sequence.
                        NotifyObserversError(ex);
                    }
                }
            }
        }

        private void doParallelDigest()
        {
            DateTime start = DateTime.Now;


            List<DigestTask> seqTasks = new List<DigestTask>();
            foreach (string currSeqKey in _sequences.Keys)
            {
                seqTasks.Add(new DigestTask(currSeqKey, this.Options));
            }

            // Each task writes only to its own results set, so the tasks share no mutable state
            // during the parallel loop.
            System.Threading.Tasks.Parallel.ForEach(seqTasks, DigestTask.digest);

            // Results reach doAddResult one at a time on the calling thread. Unlike doDigest, all
            // enzymes' peptides for a sequence arrive as one merged set, and no reference peptides
            // are assigned here.
            foreach (DigestTask currDigestTask in seqTasks)
            {
                string currSeq = currDigestTask.seq;
                addResult(currDigestTask.results, _protSeqIds[currDigestTask.seq], ref currSeq);
            }
            Console.WriteLine("Time spent on parallel digest: " + DateTime.Now.Subtract(start).TotalSeconds + " (s)");
        }


        private void addResult(HashSet<Peptide> peptides, uint proteinSequenceId, ref String proteinSequence)
        {
            doAddResult(peptides, ref proteinSequenceId, ref proteinSequence);
        }

        public DigestOptions Options
        {
            get { return _digestOptions; }
        }

        public bool IsDigestComplete
        {
            get { return (this._isDigestComplete); }
        }


        protected override void onSubscribe()
        {
            // NOTHING HERE!
        }

        public override void Dispose()
        {
            //  NOTHING HERE!
        }

        private Dictionary<uint, String> _protSeqIdsToSeq;

        private object LOCK_RESULTS = new object();

        /// <summary>
        /// Holds one sequence and the peptides from all enzymes for it. HashSet.Add drops a peptide
        /// equal to one already present instead of counting it again.
        /// </summary>
        private class DigestTask
        {
            public readonly String seq;
            public readonly DigestOptions option;
            public readonly HashSet<Peptide> results = new HashSet<Peptide>();

            public DigestTask(String seq, DigestOptions option)
            {
                this.seq = seq;
                this.option = option;
            }

            internal static void digest(DigestTask task)
            {
                foreach (AbstractEnzyme currEnzyme in task.option.Enzymes)
                {
                    HashSet<Peptide> currResults = currEnzyme.digest(task.seq, task.option);
                    foreach (Peptide curr in currResults)
                    {
                        task.results.Add(curr);
                    }
                }
            }
        }
    }
}
