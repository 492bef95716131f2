/*
 * Collects the results of a proteotypicity check through IPtpCheckResult, where a caller sets the
 * annotation types, calls Open, reports each query peptide as found or not found in the digest,
 * then calls Close and may write a summary. FilterSummaryCheckResult counts distinct values in
 * memory and publishes them as a PtpFilterSummary only on Close. CountTablePtpCheckResult fills an
 * in-memory PtpTable with per-annotation value counts, but only for peptides that pass its
 * filters. FilePtpCheckResult writes one tab-separated line per peptide to a file under a lock,
 * and can write a separate text summary of inputs, digest settings and counts. For
 * FilePtpCheckResult, setTypesForHeader must run before Open, because Open writes the header from
 * the types set at that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FragLib;
using System.IO;
using FragLib.Digest;

namespace FragLib.Proteotypicity
{
    /// <summary>
    /// Gathers distinct values per annotation, peptide and protein sequence; the counts are fixed
    /// into FilterSummary only when Close runs.
    /// </summary>
    public class FilterSummaryCheckResult : IPtpCheckResult
    {
        /// <summary>
        /// Null until Close runs, so reading FilterSummary before Close yields null.
        /// </summary>
        private PtpFilterSummary _summary;
        public PtpFilterSummary FilterSummary
        {
            get { return _summary; }
        }

        /// <summary>
        /// Keys are the annotations to count, and each set holds the distinct non-empty values seen
        /// for that annotation.
        /// </summary>
        private Dictionary<string, HashSet<string>> counts = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Holds distinct query peptides reported as found, while peptides not in the digest are
        /// never added.
        /// </summary>
        private HashSet<string> uqPeps = new HashSet<string>();
        /// <summary>
        /// Filled only when keepProteinSequences is true, so otherwise UniqueSequences stays 0.
        /// </summary>
        private HashSet<string> uqSeqs = new HashSet<string>();

        bool keepProteinSequences;

        public FilterSummaryCheckResult(bool keepSequences)
        {
            keepProteinSequences = keepSequences;
        }

        /// <summary>
        /// Resets the counters; annotations not named here are never counted.
        /// </summary>
        public void setTypesForHeader(IEnumerable<string> annotationsToKeep)
        {
            // A type named twice in annotationsToKeep makes Dictionary.Add throw
            // ArgumentException.
            counts.Clear();
            foreach (string type in annotationsToKeep)
            {
                counts.Add(type, new HashSet<string>());
            }
        }

        /// <summary>
        /// All state is held in memory, so there is nothing to open.
        /// </summary>
        public void Open(string linePrefix = "")
        {
        }

        public void AddPeptideNotInDigest(string peptide, string linePrefix = "")
        {
            //nothingToDo, just undurstanding results for found peptides
        }

        public void AddPeptideInDigest(string qryPepSeq, Dictionary<string, List<string>> annotationSet, List<string> protSequences, string linePrefix = "")
        {
            List<string> tmpAnnotationItems;
            // Loops over the configured annotations rather than over annotationSet, so extra
            // annotations in the set are ignored and missing ones add nothing.
            foreach (string annotation in counts.Keys)
            {
                tmpAnnotationItems = null;
                if (annotationSet.TryGetValue(annotation, out tmpAnnotationItems))
                {
                    foreach (string item in tmpAnnotationItems)
                    {
                        // Empty annotation values are not counted as distinct values.
                        if (item.Length > 0)
                        {
                            // Interning shares equal strings across sets, which cuts memory when
                            // the same values appear for many peptides.
                            counts[annotation].Add(string.Intern(item));
                        }
                    }
                }
            }

            // The peptide is counted even when none of its annotations are present.
            uqPeps.Add(string.Intern(qryPepSeq));
            if (keepProteinSequences)
            {
                foreach (string curProt in protSequences)
                {
                    uqSeqs.Add(string.Intern(curProt));
                }
            }
        }

        public void writeSummary(string summaryFilePath)
        {
            //nothing to do here
        }

        /// <summary>
        /// Each call builds a new snapshot from the current sets, so a later call reflects any rows
        /// added in between.
        /// </summary>
        public void Close()
        {
            // Replaces any earlier snapshot object, so references taken from a previous Close keep
            // the old counts.
            _summary = new PtpFilterSummary();
            _summary.UniquePeptides = uqPeps.Count;
            _summary.UniqueSequences = uqSeqs.Count;
            foreach (var keyValueSet in counts)
            {
                // Every configured annotation gets an entry, including those with no values; for
                // example, counts {"Gene": {"G1","G2"}, "Taxon": {}} gives Gene 2 and Taxon 0.
                _summary.AddAnnotationValue(keyValueSet.Key, keyValueSet.Value.Count);
            }
        }

    }

    /// <summary>
    /// Plain holder for the distinct counts that FilterSummaryCheckResult produces.
    /// </summary>
    public class PtpFilterSummary
    {
        public PtpFilterSummary()
        {
        }

        /// <summary>
        /// Overwrites the count if the annotation is already present, so the last count wins.
        /// </summary>
        public void AddAnnotationValue(string annotation, int count)
        {
            if (_uniqueByAnnotation.ContainsKey(annotation))
            {
                _uniqueByAnnotation[annotation] = count;
            }
            else
            {
                _uniqueByAnnotation.Add(annotation, count);
            }
        }

        private int _uniquePeptides;
        public int UniquePeptides
        {
            get { return _uniquePeptides; }
            set { _uniquePeptides = value; }
        }

        private int _uniqueSequences;
        public int UniqueSequences
        {
            get { return _uniqueSequences; }
            set { _uniqueSequences = value; }
        }

        private Dictionary<string, int> _uniqueByAnnotation = new Dictionary<string, int>();
        /// <summary>
        /// The getter returns the live dictionary, so callers can change the stored counts.
        /// </summary>
        public Dictionary<string, int> UniqueByAnnotation
        {
            get { return _uniqueByAnnotation; }
            private set { _uniqueByAnnotation = value; }
        }
    }

    /// <summary>
    /// Open, Close and writeSummary have empty bodies, so this class only fills its table in memory
    /// and writes no file.
    /// </summary>
    [Obsolete("Class never used - test before using!")]
    public class CountTablePtpCheckResult : IPtpCheckResult, IDisposable
    {

        public const string COLUMN_PEP_SEQUENCE = "PeptideSequence";
        public const string COLUMN_PROTEIN_SEQUENCE = "ProteinSequence";

        /// <summary>
        /// Created in writeHeader, which the constructor calls.
        /// </summary>
        private PtpTable<int> _ptpTable;
        private List<string> _ptpFilterAnnotations;
        private List<string> _annotationsToKeep;
        private bool _ptpFilterProteinSequence;
        private bool _keepProteinSequences;

        public CountTablePtpCheckResult(List<string> ptpFilterAnnotations, bool ptpFilterProteinSequence, List<string> annotationsToKeep, bool keepProteinSequences = false)
        {
            // Copies the caller's lists, so later changes to them leave the filters unchanged; a
            // null list makes AddRange throw ArgumentNullException.
            _ptpFilterAnnotations = new List<string>();
            _ptpFilterAnnotations.AddRange(ptpFilterAnnotations);
            _annotationsToKeep = new List<string>();
            _annotationsToKeep.AddRange(annotationsToKeep);
            _ptpFilterProteinSequence = ptpFilterProteinSequence;
            _keepProteinSequences = keepProteinSequences;
            // The columns are fixed here from the constructor arguments; setTypesForHeader has an
            // empty body and does not change them.
            writeHeader();
        }

        public void AddPeptideInDigest(string qryPepSeq, Dictionary<string, List<string>> annotationSet, List<string> protSequences, string linePrefix)
        {
            // One count per kept annotation, in _annotationsToKeep order, then the protein
            // sequence count if kept; this is the same order as the header built in writeHeader.
            List<int> singleValues = new List<int>();
            // A row counts only if, with the protein-sequence filter on, it matches a single protein,
            // and each filter annotation has exactly one value.
            bool countRow = _ptpFilterProteinSequence ? protSequences.Count == 1 : true;

            // When the protein-sequence filter is on and the peptide maps to more than one
            // protein, countRow is already false and the annotation checks are skipped.
            if (!_ptpFilterProteinSequence || countRow)//only check further conditions, if previous conditions are met
            {
                foreach (string ptpFilter in _ptpFilterAnnotations)
                {
                    // With filters ["Gene"], an annotation set with Gene → ["G1"] keeps countRow
                    // true, while ["G1","G2"], a null list or a missing key makes it false for
                    // good.
                    countRow = countRow && (annotationSet.ContainsKey(ptpFilter) && annotationSet[ptpFilter] != null && annotationSet[ptpFilter].Count == 1);
                }
            }
            if (countRow)
            {
                foreach (string annoKey in _annotationsToKeep)
                {
                    List<string> value = null;

                    if (annotationSet.TryGetValue(annoKey, out value))
                    {
                        // The cell holds the number of values, e.g. 3 for three IDs, and a missing
                        // annotation gives 0.
                        singleValues.Add(value.Count);
                    }
                    else
                    {
                        singleValues.Add(0);
                    }
                }
                if (_keepProteinSequences)
                {
                    singleValues.Add(protSequences.Count);
                }
                _ptpTable.AddRow(qryPepSeq, singleValues);
            }
        }



        private void writeHeader(string linePrefix = "")
        {
            // The header has no peptide column, because the peptide is passed to AddRow as a
            // separate first argument.
            List<string> header = new List<string>();
            header.AddRange(_annotationsToKeep);
            if (_keepProteinSequences)
            {
                header.Add(COLUMN_PROTEIN_SEQUENCE);
            }
            _ptpTable = new PtpTable<int>(header);
        }

        public void Open(string path)
        {
        }

        public void Close()
        {
        }

        public void Dispose()
        {
            // Close has an empty body, so disposing releases nothing.
            this.Close();
        }

        public void setDigestOptions(DigestOptions options)
        {
        }

        public void AddPeptideNotInDigest(string peptide, string linePrefix)
        {
        }

        public void writeSummary(string summaryFilePath)
        {
            //nothing to do here
        }

        public void setTypesForHeader(IEnumerable<string> types)
        {
        }
    }

    /// <summary>
    /// Writes one row per query peptide with a found flag, per-annotation counts and ';'-joined
    /// values, descriptions and FASTA files; writes are serialized by FILE_WRITE_LOCK.
    /// </summary>
    public class FilePtpCheckResult : IPtpCheckResult, IDisposable
    {
        /// <summary>
        /// Joins several values inside one cell, while COL_SEPARATOR separates cells.
        /// </summary>
        private const string IN_FIELD_SEPARATOR = ";";
        public const string DEFAULT_COLUMN_SEPARATOR = "\t";


        /// <summary>
        /// Label used in the header for the protein sequence count column and the sequences column.
        /// </summary>
        private const string ANNOTATION_SEQ = "PROTEIN_SEQUENCEs";
        private string COL_SEPARATOR = DEFAULT_COLUMN_SEPARATOR;
        /// <summary>
        /// Guards creating, writing to and closing _writer, so lines from concurrent Add calls do
        /// not interleave.
        /// </summary>
        private object FILE_WRITE_LOCK = new object();

        /// <summary>
        /// Null until setTypesForHeader runs, and null selects the short layout that has only a
        /// sequence count column and a sequences column.
        /// </summary>
        private List<string> _headerTypes;
        private StreamWriter _writer;

        private DigestOptions _digestOptions;
        /// <summary>
        /// Changes the layout only when header types are set; without them the sequences column is
        /// always written.
        /// </summary>
        public bool includeProteinSequencesInOutput { get; set; }

        private string _filePath;
        private List<string> _fastaFilePaths;
        private string _inputPeptideListFilePath;
        private bool _isRestrictedToInputPeptides;
        private SequenceDigest _digest;
        private TimeSpan _duration;
        private string _peptideColumn;

        /// <summary>
        /// The constructor stores the path but does not open the file; Open must run before any Add
        /// call, because writeLine uses _writer.
        /// </summary>
        public FilePtpCheckResult(string outfilePath, bool includeProteinSequencesInOutput,List<string> fastaFilePaths, string inputPeptideListFilePath,
            bool isRestrictedToInputPeptides, SequenceDigest digest, TimeSpan duration,string peptideColumnName)
        {
            _fastaFilePaths = fastaFilePaths;
            _inputPeptideListFilePath = inputPeptideListFilePath;
            _peptideColumn = peptideColumnName;
            _isRestrictedToInputPeptides = isRestrictedToInputPeptides;
            _digest = digest;
            _duration = duration;

            setFile(outfilePath, includeProteinSequencesInOutput);
        }

        /// <summary>
        /// Lets the run time be set after processing, before writeSummary reports it.
        /// </summary>
        public void setDuration(TimeSpan duration)
        {
            _duration = duration;
        }

        public void setFile(string outfilePath, bool includeProteinSequencesInOutput)
        {
            // Closes any open writer first; the new path is used only on the next Open.
            Close();
            if (outfilePath == null)
            {
                throw new ArgumentNullException("outfilePath");
            }
            // The new path is only stored here and takes effect on the next Open.
            _filePath = outfilePath;
            this.includeProteinSequencesInOutput = includeProteinSequencesInOutput;
        }

        public void setDigestOptions(DigestOptions options)
        {
            _digestOptions = options;
        }

        public void AddPeptideNotInDigest(string peptide, string linePrefix)
        {
            List<string> tmpLine = new List<string>();
            // A non-blank linePrefix replaces the peptide in the first column, matching the header
            // that writeHeader builds from it.
            tmpLine.Add(string.IsNullOrWhiteSpace(linePrefix) ? peptide : linePrefix);
            // The FoundInDigest cell becomes "False" here and "True" for found peptides.
            tmpLine.Add(false.ToString());
            // Cell layout must stay in step with writeHeader: without header types there is a
            // count column and a sequences column; otherwise counts, sequence count, values and
            // optional sequences.
            if (_headerTypes == null)
            {
                tmpLine.Add((0.ToString()));//Count(PROTEIN_SEQUENCEs)
                tmpLine.Add("");//PROTEIN_SEQUENCEs
            }
            else
            {
                // With types ["Gene","FASTA_ID"] and sequences included, this writes peptide,
                // False, 0, 0, 0, then five empty cells, ten in total, matching the ten header
                // columns.
                foreach (string headerIdentifier in _headerTypes)
                {
                    tmpLine.Add((0.ToString()));
                }
                tmpLine.Add(0.ToString()); // Count(PROTEIN_SEQUENCEs);
                foreach (string headerIdentifier in _headerTypes)
                {
                    tmpLine.Add("");
                }
                if (includeProteinSequencesInOutput)
                {
                    tmpLine.Add("");
                }
            }
            tmpLine.Add("");//ProteinDescription
            tmpLine.Add("");//FASTAs
            writeLine(tmpLine.ToArray());
        }

        public void AddPeptideInDigest(string qryPepSeq, Dictionary<string, List<string>> annotationSet, List<string> protSequences, string linePrefix)
        {
            bool useLinePrefix = !string.IsNullOrWhiteSpace(linePrefix);

            // Gathers the FASTA files of all proteins the peptide maps to, and the HashSet keeps
            // each file once.
            HashSet<string> fastaFilesForCurrentProtein = new HashSet<string>();
            List<string> fastaFilesForProtein;
            foreach (string protSequence in protSequences)
            {
                // Asks the digest which files contain this protein sequence.
                fastaFilesForProtein = _digest.getFastaFileForProteinSequence(protSequence);
                foreach (string fastaFileEntry in fastaFilesForProtein)
                {
                    // Checks membership against the protein sequence instead of the file entry;
                    // the HashSet still removes duplicate files.
                    if (!fastaFilesForCurrentProtein.Contains(protSequence))
                    {
                        fastaFilesForCurrentProtein.Add(fastaFileEntry);
                    }
                }
            }

            List<string> tmpLine = new List<string>();
            List<string> desc = new List<string>();

            if (useLinePrefix)
            {
                tmpLine.Add(linePrefix);
            }
            else
            {
                tmpLine.Add(qryPepSeq);
            }
            tmpLine.Add(true.ToString());

            if (_headerTypes == null)
            {
                // For two proteins this gives the cells "2" and "SEQ1;SEQ2".
                tmpLine.Add((protSequences.Count.ToString()));//Count(PROTEIN_SEQUENCEs)
                tmpLine.Add((string.Join(IN_FIELD_SEPARATOR, protSequences.ToArray())));//PROTEIN_SEQUENCEs
            }
            else
            {
                foreach (string headerIdentifier in _headerTypes)
                {
                    if (annotationSet.ContainsKey(headerIdentifier))
                    {
                        // Counts raw list entries, including duplicates and empty strings, unlike
                        // FilterSummaryCheckResult, which counts only distinct non-empty values.
                        tmpLine.Add((annotationSet[headerIdentifier].Count.ToString()));
                    }
                    else
                    {
                        tmpLine.Add(0.ToString());
                    }
                }

                tmpLine.Add((protSequences.Count.ToString()));//Count(PROTEIN_SEQUENCEs)
                foreach (string headerIdentifier in _headerTypes)
                {
                    if (annotationSet.ContainsKey(headerIdentifier))
                    {
                        tmpLine.Add((string.Join(IN_FIELD_SEPARATOR, annotationSet[headerIdentifier].ToArray())));

                        // Descriptions are collected only from the "FASTA_ID" annotation, limited
                        // to this peptide's files and deduplicated in order of first appearance.
                        if (headerIdentifier.Equals("FASTA_ID"))
                        {
                            foreach (string FASTA_ID in annotationSet[headerIdentifier])
                            {
                                // Restricts description lookup to the files found above for this
                                // peptide's proteins.
                                var descriptions = _digest.getProteinDescription(FASTA_ID, fastaFilesForCurrentProtein);
                                if (descriptions != null && descriptions.Count > 0) {
                                    foreach(var curDesc in descriptions) {
                                        if (!desc.Contains(curDesc))
                                        {
                                            desc.Add(curDesc);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        tmpLine.Add("");
                    }

                }
                if (includeProteinSequencesInOutput)
                {
                    tmpLine.Add((string.Join(IN_FIELD_SEPARATOR, protSequences.ToArray())));//PROTEIN_SEQUENCEs
                }
            }
            // Stays empty when header types are null or do not include "FASTA_ID", because desc is
            // only filled in that case.
            tmpLine.Add(string.Join(IN_FIELD_SEPARATOR, desc));//ProteinDescription
            tmpLine.Add(string.Join(IN_FIELD_SEPARATOR, fastaFilesForCurrentProtein));//FASTAs

            writeLine(tmpLine.ToArray());
        }

        private void writeLine(params string[] cols)
        {
            lock (FILE_WRITE_LOCK)
            {
                // Open must have run first; otherwise _writer is null and this call throws.
                _writer.WriteLine(string.Join(COL_SEPARATOR, cols));
            }
        }

        private void writeHeader(string linePrefix)
        {
            List<string> header = new List<string>();
            // A non-blank prefix becomes the label of the first column, and rows given a prefix
            // put that same string in the first cell.
            if (!string.IsNullOrWhiteSpace(linePrefix))
            {
                header.Add(linePrefix);
            }
            else
            {
                header.Add("PeptideSequence");
            }
            header.Add("FoundInDigest");
            if (_headerTypes != null)
            {
                foreach (string headerIdentifier in _headerTypes)
                {
                    header.Add("Count(" + headerIdentifier + ")");
                }
                // The order is per-type counts, the sequence count, the value columns and then the
                // optional sequences; both Add methods must add cells in this same order.
                header.Add("Count(" + ANNOTATION_SEQ + ")");//Count(PROTEIN_SEQUENCEs)
                header.AddRange(_headerTypes);
                if (includeProteinSequencesInOutput)
                {
                    header.Add(ANNOTATION_SEQ);//PROTEIN_SEQUENCEs
                }
            }
            else
            {
                header.Add("Count(" + ANNOTATION_SEQ + ")");//Count(PROTEIN_SEQUENCEs)
                header.Add(ANNOTATION_SEQ);//PROTEIN_SEQUENCEs
            }
            header.Add("ProteinDescription(s)");
            header.Add("FASTA(s)");//FASTAs

            writeLine(header.ToArray());
        }

        public void setTypesForHeader(IEnumerable<string> types)
        {
            // ToList takes a copy, so later changes to the source do not shift the columns; the
            // header only uses these types if this runs before Open.
            _headerTypes = types.ToList();
        }

        /// <summary>
        /// Creates the parent directory if needed; a bare file name has an empty directory name,
        /// for which no directory is created.
        /// </summary>
        public void Open(string linePrefix = "")
        {
            if (!string.IsNullOrEmpty(Path.GetDirectoryName(_filePath)) && !Directory.Exists(Path.GetDirectoryName(_filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            }
            lock (FILE_WRITE_LOCK)
            {
                // This StreamWriter constructor overwrites an existing file at the path rather
                // than appending.
                _writer = new StreamWriter(_filePath);
            }
            // The header is written straight after opening, so it is the file's first line.
            writeHeader(linePrefix);
        }

        public void Close()
        {
            lock (FILE_WRITE_LOCK)
            {
                if (_writer != null)
                {
                    _writer.Close();
                }
            }
        }

        public void Dispose()
        {
            Close();
        }

        public void writeSummary(string summaryFilePath)
        {
            // Writes to its own file and stream, independent of _writer and its lock.
            StreamWriter summaryWriter = null;

            try
            {
                summaryWriter = new StreamWriter(summaryFilePath);

                summaryWriter.Write("Proteotypicity Check - ");
                // Uses local time in the default DateTime format.
                summaryWriter.WriteLine(DateTime.Now);
                summaryWriter.WriteLine("\nInput:");
                summaryWriter.WriteLine(" FastaFile(s):");
                foreach (string fastaFilePath in _fastaFilePaths)
                {
                    summaryWriter.Write("  - ");
                    summaryWriter.WriteLine(fastaFilePath);
                }
                summaryWriter.WriteLine(" Peptide list file:");
                if (_inputPeptideListFilePath != null)
                {
                    summaryWriter.Write("  - ");
                    summaryWriter.WriteLine(_inputPeptideListFilePath);
                    summaryWriter.Write("  - ");
                    // The {0} placeholder is filled with _peptideColumn.
                    summaryWriter.WriteLine("Peptides extracted from column `{0}`",_peptideColumn);
                }
                else
                {
                    summaryWriter.WriteLine("  - No file given.");
                }
                summaryWriter.WriteLine(" Digest:");
                // Settings are read from _digest.Options, so a value given only to
                // setDigestOptions does not show up here.
                if (_digest != null && _digest.Options != null)
                {
                    summaryWriter.Write("  - Protease: ");
                    // First() throws if no enzyme is configured.
                    summaryWriter.WriteLine(_digest.Options.Enzymes.First());
                    summaryWriter.Write("  - Digest type: ");
                    // "Semi" when semi-cleaved peptides are included, otherwise "Full".
                    summaryWriter.WriteLine(_digest.Options.IncludeSemiCleavedPeptides ? "Semi" : "Full");
                    summaryWriter.Write("  - Min peptide length: ");
                    summaryWriter.WriteLine(_digest.Options.MinPeptideLength.ToString());
                    summaryWriter.Write("  - Max peptide length: ");
                    summaryWriter.WriteLine(_digest.Options.MaxPeptideLength.ToString());
                    summaryWriter.Write("  - Max number of missed cleavage sites: ");
                    summaryWriter.WriteLine(_digest.Options.MaxMissedCleavageSites.ToString());
                    summaryWriter.Write("  - Keep only peptides from input-relevant proteins: ");
                    summaryWriter.WriteLine(_isRestrictedToInputPeptides.ToString());
                }
                else
                {
                    summaryWriter.WriteLine("  - No information about digest options found!");
                }

                // The hh specifier shows only the hours part of the TimeSpan, so a run of 1 day 2
                // hours prints as 02:00:00.
                summaryWriter.WriteLine("\nDuration: {0:hh\\:mm\\:ss}", _duration);
                summaryWriter.WriteLine("\nResults:");

                if (_digest != null)
                {
                    summaryWriter.Write(" Number of protein sequences digested: ");
                    summaryWriter.WriteLine(_digest.Sequences.Count);
                    summaryWriter.Write(" Number of distinct peptides after digest: ");
                    // Reports the number of entries in _digest.PepSeqToProtSeqIds.
                    summaryWriter.WriteLine(_digest.PepSeqToProtSeqIds.Count);
                }
                else
                {
                    summaryWriter.WriteLine("  - No successful digest found!");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs even when a write throws, so the summary file is closed in every case.
                if (summaryWriter != null)
                {
                    summaryWriter.Close();
                }
            }
        }
    }
}
