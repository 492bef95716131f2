/*
 * Turns finished result objects into flat lists of display rows, where each row holds a name, a
 * value rendered as text and an explanatory tooltip. Four static builders cover a whole
 * experiment, a single run, a run's search space and one fragment group. Each builder reads only
 * properties of its argument and returns a new list in a fixed order, so the row order is the
 * display order. MetaParameter is the row type they all share. Counts that exist both with and
 * without protein FDR are packed into one row value rather than split into two rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.RawFileAccess {
    /// <summary>
    /// Holds no state. Every member is static and builds its list from its argument alone.
    /// </summary>
    public class MetaData {

        /// <summary>
        /// Rows come out in this order: the run count, six identification counts, then six timing
        /// rows. The run count is exp.runs.Count, so an experiment with no runs shows "0".
        /// </summary>
        public static List<MetaParameter> getExperimentMetaData(Experiment exp) {
            var metaData = new List<MetaParameter>();
            metaData.Add(new MetaParameter("Number of raw files", exp.runs.Count.ToString(), "Number of raw files in this experiment"));
            // Each identification row joins both counts into one string. For example, 1200 within
            // and 1350 without protein FDR give "1200 (1350 without protein FDR)".
            metaData.Add(new MetaParameter("PSMs", exp.PSMSWithinProteinFDR + " (" + exp.PSMSWithoutProteinFDR + " without protein FDR)", "PSMs identified in the whole experiment, with and without protein FDR"));
            metaData.Add(new MetaParameter("Stripped sequences", exp.StrippedSequencesWithinProteinFDR + " (" + exp.StrippedSequencesWithoutProteinFDR + " without protein FDR)", "Stripped sequences identified in the whole experiment, with and without protein FDR"));
            metaData.Add(new MetaParameter("Modified peptides", exp.PICMIDWithinProteinFDR + " (" + exp.PICMIDWithoutProteinFDR + " without protein FDR)", "Modified sequences identified in the whole experiment, with and without protein FDR"));
            metaData.Add(new MetaParameter("Precursors", exp.PrecursorsWithinProteinFDR + " (" + exp.PrecursorsWithoutProteinFDR + " without protein FDR)", "Precursors identified in the whole experiment, with and without protein FDR"));
            metaData.Add(new MetaParameter("Proteins", exp.NrOfProteinsWithinProteinFDR + " (" + exp.NrOfProteinsWithoutProteinFDR + " without protein FDR)", "Proteins identified in the whole experiment, with and without protein FDR"));
            metaData.Add(new MetaParameter("Protein groups", exp.NrOfProteinGroupsWithinProteinFDR + " (" + exp.NrOfProteinGroupsWithoutProteinFDR + " without protein FDR)", "Protein groups identified in the whole experiment, with and without protein FDR"));
            // Only this row's label says minutes, while the other timing labels say seconds. Every
            // value is written with ToString as it is, with no unit conversion here.
            metaData.Add(new MetaParameter("Execution time [min]", exp.TotalExecutionTime.ToString(), "Total execution time of the whole experiment"));
            metaData.Add(new MetaParameter("Execution time PSM FDR [sec]", exp.ExecutionTimePSMFDR.ToString(), "Execution time of PSM FDR"));
            metaData.Add(new MetaParameter("Execution time protein inference [sec]", exp.ExecutionTimeProteinInference.ToString(), "Execution time of protein inference"));
            metaData.Add(new MetaParameter("Execution time protein FDR [sec]", exp.ExecutionTimeProteinFDR.ToString(), "Execution time of protein FDR"));
            metaData.Add(new MetaParameter("Execution time speclib generation [sec]", exp.ExecutionTimeLibraryGeneration.ToString(), "Execution time of speclib generation"));
            metaData.Add(new MetaParameter("Execution time QC data processing [sec]", exp.ExecutionTimeQcDataGeneration.ToString(), "Execution time of QC data processing"));
            return metaData;
        }


        /// <summary>
        /// Combines counts kept on the run itself with vendor details and MS2 tallies taken from
        /// rawFileResults, then appends three search timings.
        /// </summary>
        public static List<MetaParameter> getSuperRunMetaData(SuperRun superrun) {
            var metaData = new List<MetaParameter>();
            metaData.Add(new MetaParameter("PSMs", superrun.nrOfPSMs(true).ToString(), "Number of PSMs identified in this run"));
            metaData.Add(new MetaParameter("Stripped sequences", superrun.NrOfStrippedSequenes.ToString(), "Number of stripped sequences in this run"));
            metaData.Add(new MetaParameter("Modified peptides", superrun.NrOfModifiedSequences.ToString(), "Number of modified peptides in this run"));
            metaData.Add(new MetaParameter("Precursors", superrun.NrOfPrecursors.ToString(), "Number of precursors in this run"));
            metaData.Add(new MetaParameter("Raw file name", superrun.rawFilePath, "Raw file path and name"));
            // The date, instrument name and serial number are passed through as the strings
            // rawFileResults returns.
            metaData.Add(new MetaParameter("Run date", superrun.rawFileResults.acquisitionDate(), "As reported by the MS vendor"));
            metaData.Add(new MetaParameter("Instrument name", superrun.rawFileResults.instrument(), "As reported by the MS vendor"));
            metaData.Add(new MetaParameter("Instrument SN", superrun.rawFileResults.instrumentSN(), "As reported by the MS vendor"));
            metaData.Add(new MetaParameter("Gradient length", superrun.GradientLength.ToString(), "As determined by the first and last scan"));
            metaData.Add(new MetaParameter("Number of MS1 spectra", superrun.MSCount.ToString(), "Number of MS1 spectra"));
            metaData.Add(new MetaParameter("Number of MS2 spectra", superrun.MSMSCount.ToString(), "Number of MS2 spectra"));
            // These three rows split the MS2 scans by what they link to in the corresponding MS1
            // scan: a feature, only a peak, or neither.
            metaData.Add(new MetaParameter("MS2 spectra with features", superrun.rawFileResults.ms2FeatureScans.ToString(), "Number of MS2 scans that can be connected to a feature in the corresponding MS1 scan"));
            metaData.Add(new MetaParameter("MS2 spectra with peaks (no features)", superrun.rawFileResults.ms2PeakScans.ToString(), "Number of MS2 scans that cannot be connected to a feature in the corresponding MS1 scan, but can be connected to a peak"));
            metaData.Add(new MetaParameter("MS2 spectra without peaks and features", superrun.rawFileResults.ms2NoFeatureNoPeakScans.ToString(), "Number of MS2 scans that cannot be connected to a feature or a peak in the corresponding MS1 scan"));
            // This tooltip carries \n line breaks inside its text, so any place that shows it must
            // allow several lines.
            metaData.Add(new MetaParameter("Number of processed MS2 spectra", superrun.rawFileResults.processedMS2Scans.ToString(), "Number of MS2 scans after processing:\n" +
                "- As long as there are features in the MS1 window, there is 1 processed scan per search.\n" +
                "- For MS2 scans only with peaks in the MS1 window, there are 3 or 6 processed scans (the 2 highest peaks -if available- with charges +1, +2, +3).\n" +
                "- The other MS2 scans are not processed"));
            metaData.Add(new MetaParameter("Execution time to process raw data [sec]", superrun.rawFileResults.executionTime.ToString(), "Execution time of processing the RAW file"));
            metaData.Add(new MetaParameter("Execution time for the calibration search [sec]", superrun.ExecutionTimeCalibrationSearch.ToString(), "Execution time for doing the calibration search"));
            // Any exception thrown while reading ExecutionTimeFirstSearch is caught and discarded,
            // and the row then shows 0.0 as text, so a failing read does not stop the rest of the
            // list from being built.
            var x = 0.0;
            try {
                x = superrun.ExecutionTimeFirstSearch;
            } catch (Exception) { }
            metaData.Add(new MetaParameter("Execution time for the first search [sec]", x.ToString(), "Execution time for doing the first search"));
            // Follows the same pattern for the other searches: on any exception, y stays 0.0.
            var y = 0.0;
            try {
                y = superrun.ExecutionTimeOtherSearches;
            } catch (Exception) { }
            metaData.Add(new MetaParameter("Execution time for the other searches [sec]", y.ToString(), "Execution time for doing the extra searches"));
            return metaData;
        }

        /// <summary>
        /// Reads every row except the fasta names from superrun.searchSpaceResults, which is
        /// fetched once into ss.
        /// </summary>
        public static List<MetaParameter> getSearchSpaceMetaData(SuperRun superrun) {
            SearchSpaceResults ss = superrun.searchSpaceResults;
            // Fasta names are joined with ";", so two files give "a.fasta;b.fasta". The size
            // tooltips describe formulas, but the numbers come ready-made from ss; nothing here
            // recomputes them.
            return new List<MetaParameter> {
                new MetaParameter ("Fasta file(s)", String.Join(";", superrun.getFastaNames ()), "Names of fasta files used for search space generation"),
                new MetaParameter("Target proteins", ss.numberOfTargetProteins.ToString(), "Number of target proteins in the fasta file(s)"),
                new MetaParameter("Decoy proteins", ss.numberOfDecoyProteins.ToString(), "Number of decoy proteins generated from the fasta file(s)"),
                new MetaParameter("Target peptides", ss.numberOfDigestPeptides.ToString(), "Number of target peptides resulting from digestion. \r\nA digest peptide is uniquely defined by its protein index in the fasta file,\r\nits starting position, length and its sequence hash.") ,
                new MetaParameter("Decoy peptides", ss.numberOfDecoyPeptides.ToString(), "Number of decoy peptides resulting from digestion. \r\nA digest peptide is uniquely defined by its protein index in the fasta file,\r\nits starting position, length and its sequence hash."),
                new MetaParameter("Digestion execution time [sec]", ss.digestionTimeInSeconds.ToString(), "Execution time to perform the digestion of all the proteins"),
                new MetaParameter("Estimate of search space size [MB]", ss.estimatedSize.ToString(),  "An estimation in MB on how big the search space will be. \r\nSize is calculated as:\r\n" +
                    "1.2 * size of 1 modified peptide * number of modified peptides for N proteins / N * total number of proteins"),
                new MetaParameter("Total size of search space [MB]", ss.trueSizeInMB.ToString(), "Actual size in MB of the search space.\r\nSize is calculated as:\r\nmodified peptides * size of 1 modified peptide."),
                new MetaParameter("Number of buckets", ss.numberOfBuckets.ToString(), "When the search space is too big, the modified peptides are written to files.\nOne bucket can have at most the size of the given memory restriction / 2.\nThe number of buckets is the number of files needed."),
                new MetaParameter("Average bucket size [MB]", ss.averageBucketSize.ToString(),"Average size of 1 bucket in MB.\r\nCalculated as the total search space size / number of buckets."),
                new MetaParameter("Total IMPG for target peptides", ss.totalIMPG.ToString(), "The total number of isobaric modified peptide groups created by spanning the search space for the targets."),
                new MetaParameter("Total IMPG for decoy peptides", ss.totalDecoyIMPG.ToString(), "The total number of isobaric modified peptide groups created by spanning the search space for the decoys."),
                new MetaParameter("Max IMPG for target peptides", ss.maxIMPG.ToString(), "The maximum number of isobaric modified peptide groups among all target peptides."),
                new MetaParameter("Max IMPG for decoy peptides", ss.maxDecoyIMPG.ToString(), "The maximum number of isobaric modified peptide groups among all decoy peptides."),
                new MetaParameter("Avg IMPG for target peptides", ss.avgIMPG.ToString(), "This is the average number of isobaric modified peptide groups for 1 digested peptide"),
                new MetaParameter("Avg IMPG for decoy peptides", ss.avgDecoyIMPG.ToString(), "This is the average number of isobaric modified peptide groups for 1 digested decoy peptide"),
                new MetaParameter("Number of proteins processed at once", ss.N.ToString(), "Number of proteins that can be digested and modified at once given the memory restriction."),
                new MetaParameter("Execution time of modifying the search space [sec]", ss.modifyTimeInSeconds.ToString(), "Execution time of modifying the peptides given a list of digested peptides.")
            };
        }

        /// <summary>
        /// Fetches the group's PSMs once and derives three rows from that list: its count, and the
        /// mean and the maximum of the Score values.
        /// </summary>
        public static List<MetaParameter> getFragmentGroupMetaData(FragmentGroup fg) {
            var PSMs = fg.getPSMs();
            var nrOfPSMs = PSMs.Count;
            // The list is scanned twice, once for Average and once more for Max.
            var averageScore = PSMs.Select(x => x.Score).Average();
            var maxScore = PSMs.Select(x => x.Score).Max();
            return new List<MetaParameter> {
                new MetaParameter("Number of PSMs", nrOfPSMs.ToString(), "Number of PSMs for this fragment group"),
                new MetaParameter("Average score", averageScore.ToString(), "Average score of PSMs for this fragment group"),
                new MetaParameter("Maximum score", maxScore.ToString(), "Maximum score of PSMs for this fragment group"),
            };
        }
    }

    /// <summary>
    /// A single display row. Parameter and Value are settable properties, while the tooltip is
    /// fixed at construction and exposed only through getToolTip.
    /// </summary>
    public class MetaParameter {
        private string ToolTip;

        /// <summary>
        /// toolTip is optional; when it is omitted, getToolTip returns null.
        /// </summary>
        public MetaParameter(string p, string v, string toolTip = null) {
            Parameter = p;
            Value = v;
            ToolTip = toolTip;
        }

        public string Parameter { get; set; }
        public string Value { get; set; }

        public string getToolTip() {
            return ToolTip;
        }
    }
}
