/*
 * Writes peptide-to-protein results as a tab-separated table, one row per protein sequence a
 * peptide maps to, and passes every peptide on to a FilterSummaryCheckResult that counts unique
 * values. Calls must come in order: setTypesForHeader fixes the annotation columns and header,
 * Open creates the file and writes that header, AddPeptideInDigest writes rows, and Close or
 * Dispose closes both writers. Peptides not in the digest reach only the summary, never the table.
 * writeSummary writes a separate text report of the filters, columns and unique counts, optionally
 * next to totals.
 */
using FragLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FragLib.Proteotypicity
{
    public class PeptideEdgesFileCheckResult : IPtpCheckResult, IDisposable
    {
        /// <summary>
        /// Separator that writeLine puts between values in both the header and the rows; it starts
        /// as a tab.
        /// </summary>
        private string COL_SEPARATOR = DEFAULT_COL_SEPARATOR;
        private const string DEFAULT_COL_SEPARATOR = "\t";

        private string _fileName;
        private List<string> _header;
        private List<string> _annotationsInOutput;
        private bool _keepProteinSequences;
        private PtpFilterSummary _totalCounts;
        private FilterSummaryCheckResult _filterSummary;
        private StreamWriter _sw;
        private bool _sequencePtpFilter;
        private List<string> _annotationsFilters;


        /// <summary>
        /// Only stores settings, so no file is opened until Open. The summary helper is created
        /// here and receives each later call.
        /// </summary>
        public PeptideEdgesFileCheckResult(string outFilePath, bool keepSequences, List<string> annotationFilters, bool sequencePtpfilter, PtpFilterSummary totalCounts)
        {
            _sequencePtpFilter = sequencePtpfilter;
            _annotationsFilters = annotationFilters;
            _fileName = outFilePath;
            _keepProteinSequences = keepSequences;
            _totalCounts = totalCounts;
            _filterSummary = new FilterSummaryCheckResult(true);
        }

        /// <summary>
        /// The header is the peptide column, then one column per annotation in the given order,
        /// then a protein-sequence column when sequences are kept; each data row follows the same
        /// order. This must run before Open, which writes the header.
        /// </summary>
        public void setTypesForHeader(IEnumerable<string> annotationsToKeep)
        {
            _filterSummary.setTypesForHeader(annotationsToKeep);

            _annotationsInOutput = new List<string>(annotationsToKeep);

            _header = new List<string>();
            _header.Add("PeptideSequence");
            _header.AddRange(annotationsToKeep);
            if (_keepProteinSequences)
            {
                _header.Add("ProteinSequence");
            }
        }

        /// <summary>
        /// Replaces any existing file at the output path; linePrefix goes only to the summary
        /// helper.
        /// </summary>
        public void Open(string linePrefix = "")
        {
            _filterSummary.Open(linePrefix);
            _sw = new StreamWriter(_fileName);
            writeHeader();
        }

        /// <summary>
        /// Counted in the summary only; nothing is written to the table.
        /// </summary>
        public void AddPeptideNotInDigest(string peptide, string linePrefix = "")
        {
            _filterSummary.AddPeptideNotInDigest(peptide, linePrefix);
        }

        /// <summary>
        /// The summary is updated first, then the protein list is copied before rows are written. A
        /// peptide with two protein sequences and one annotation column gives two rows, each
        /// holding the peptide, the annotation value at that protein's index and, if kept, that
        /// protein sequence.
        /// </summary>
        public void AddPeptideInDigest(string qryPepSeq, Dictionary<string, List<string>> annotationSet, List<string> protSequences, string linePrefix = "")
        {
            _filterSummary.AddPeptideInDigest(qryPepSeq, annotationSet, protSequences, linePrefix);//create summary to show number of unique values in the output

            List<string> proteinSequences = new List<string>(protSequences);
            printLines(ref qryPepSeq, ref annotationSet, ref _annotationsInOutput, ref proteinSequences);
        }

        private void printLines(ref string qryPepSeq, ref Dictionary<string, List<string>> annotationSet, ref List<string> annotations, ref List<string> proteinSequences)
        {
            // One row list is reused and cleared for each protein sequence, and an empty protein
            // list writes no rows.
            List<string> row = new List<string>();

            // Annotation lists are read by the same index as protein sequences, so each list must
            // be at least as long as protSequences; a missing annotation key leaves its column
            // empty.
            for (int i = 0; i < proteinSequences.Count; i++)
            {
                row.Clear();
                row.Add(qryPepSeq);

                for (int j = 0; j < annotations.Count; j++)
                {
                    List<string> tmpAnnotations = null;
                    if (annotationSet.TryGetValue(annotations[j], out tmpAnnotations))
                    {
                        row.Add(tmpAnnotations[i]);//with the assumption, that IDs and sequences are lineary dependend
                    }
                    else
                    {
                        row.Add(string.Empty);
                    }
                }
                if (_keepProteinSequences)
                {
                    row.Add(proteinSequences[i]);//with the assumption, that IDs and sequences are lineary dependend
                }
                writeLine(row.ToArray());
            }

        }

        /// <summary>
        /// Writes the header built by setTypesForHeader, so that call must have happened before
        /// Open.
        /// </summary>
        private void writeHeader()
        {
            writeLine(_header.ToArray());
        }

        /// <summary>
        /// Joins the values with COL_SEPARATOR into one line; values are written as given, without
        /// quoting or escaping.
        /// </summary>
        private void writeLine(params string[] values)
        {
            _sw.WriteLine(string.Join(COL_SEPARATOR, values));
        }

        /// <summary>
        /// Writes a report to its own file: the time of writing, the table's file name, and the PTP
        /// filters (the annotation filters, plus Protein Sequence when sequence filtering is on).
        /// It then lists the columns from the header and unique counts for peptides, protein
        /// sequences and each annotation. When totals were given, each count is followed by " of "
        /// and its total, as in "Peptide Sequence: 120 of 500".
        /// </summary>
        public void writeSummary(string summaryFilePath)
        {
            var summaryWriter = new StreamWriter(summaryFilePath);

            // Any exception is thrown on, and the finally block closes the report file either way.
            try
            {
                summaryWriter.Write("Proteotypicity Count Details - ");
                summaryWriter.WriteLine(DateTime.Now);
                summaryWriter.WriteLine("This file accompanies ");
                summaryWriter.Write("\t");
                summaryWriter.WriteLine(_fileName);

                summaryWriter.WriteLine("\nSelected PTP filters (each peptide is unique to these annotations):");
                foreach (string annotation in _annotationsFilters)
                {
                    summaryWriter.Write("\t- ");
                    summaryWriter.WriteLine(annotation);
                }
                if (_sequencePtpFilter)
                {
                    summaryWriter.Write("\t- ");
                    summaryWriter.WriteLine("Protein Sequence");
                }

                summaryWriter.WriteLine("\nSelected Columns:");
                foreach (string annotation in _header)
                {
                    summaryWriter.Write("\t- ");
                    summaryWriter.WriteLine(annotation);
                }

                summaryWriter.WriteLine("\nNumbers of unique values for the shown annotations after the selected PTP filters were applied (only includes information from peptides of proteins that were found in the digest):");
                summaryWriter.Write("\t- Peptide Sequence: ");
                summaryWriter.Write(_filterSummary.FilterSummary.UniquePeptides);
                if (_totalCounts != null)
                {
                    summaryWriter.Write(" of ");
                    summaryWriter.Write(_totalCounts.UniquePeptides);
                }
                summaryWriter.WriteLine();
                summaryWriter.Write("\t- Protein Sequence: ");
                summaryWriter.Write(_filterSummary.FilterSummary.UniqueSequences);
                if (_totalCounts != null)
                {
                    summaryWriter.Write(" of ");
                    summaryWriter.Write(_totalCounts.UniqueSequences);
                }
                summaryWriter.WriteLine();

                foreach (var annoCount in _filterSummary.FilterSummary.UniqueByAnnotation)
                {
                    summaryWriter.Write("\t- ");
                    summaryWriter.Write(annoCount.Key);
                    summaryWriter.Write(": ");
                    summaryWriter.Write(annoCount.Value);
                    if (_totalCounts != null)
                    {
                        summaryWriter.Write(" of ");
                        summaryWriter.Write(_totalCounts.UniqueByAnnotation[annoCount.Key]);
                    }
                    summaryWriter.WriteLine();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (summaryWriter != null)
                    summaryWriter.Close();
            }
        }

        /// <summary>
        /// Closes the summary helper, then the table writer if Open created it, so calling this
        /// without Open closes only the summary.
        /// </summary>
        public void Close()
        {
            _filterSummary.Close();
            if (_sw != null)
            {
                _sw.Close();
            }
        }

        /// <summary>
        /// Lets a using block close both writers through Close.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }
    }
}
