/*
 * Scans the temporary kit file row by row to gather distinct precursors, peptides, stripped
 * sequences, proteins and protein groups, along with several histograms. It then writes these,
 * together with run regressions, the log history and FASTA data, into the kit's metadata. The
 * header row fixes the column indexes that every later row is read with. Consecutive rows that
 * share PRE_STR and PRC_ID are treated as one precursor group. Counts are paired with
 * experiment-wide reference values and passed to getGenesisExperimentOverviewString and to the
 * log. The kit is always saved first; unless abort was called, it is then moved to its permanent
 * .kit location, otherwise the temporary file is deleted.
 */
using Digestion;
using Digestion.Enzyme;
using EnvironmentVariables;
using Genesis.TransferObjects;
using PelbeRex.Stats;
using GenesisEnvironmentUtil;
using MessageLoggerNS;
using ProcessLayer.AnalysisProperties;
using ProteomicsTools.Data.TransitionMeasurement;
using ProteomicsTools.Parser;
using ProteomicsTransferObjects;
using KitFilePackageManagement;
using ReaderInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using static KitFilePackageManagement.KitFileManager;
using static KitFilePackageManagement.SpectralLibraryExtension;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
	/// <summary>
	/// Pipeline step whose only mutable state is the abort flag; the other fields are fixed by the
	/// constructor.
	/// </summary>
	public class FinalizeKitFile : AbstractExperimentProcess
	{
        /// <summary>
        /// Set by abort and read only once, after the kit is saved; it is never reset, so an
        /// aborted instance deletes the temporary kit on every later execute.
        /// </summary>
        private bool isAborted = false;
        /// <summary>
        /// Passed unchanged into the experiment overview string.
        /// </summary>
        private string fullExecutableVersion;
        /// <summary>
        /// A Transition library reports NaN in place of the experiment-wide reference counts of
        /// stripped sequences, peptides and precursors.
        /// </summary>
        private LibraryGenerationType libraryType;

        /// <summary>
        /// Each override replaces the environment default when it is non-null: the temporary kit
        /// path, the final folder, and the final file name, which gets ".kit" appended on move.
        /// </summary>
        private string overrideTempKitLocation;
        private string overrideFinalKitLocation;
        private string overrideFinalKitName;

        public FinalizeKitFile(string fullExecutableVersion, LibraryGenerationType libraryType = LibraryGenerationType.Peptide, string overrideTempKitLocation = null, string overrideFinalKitLocation = null, string overrideFinalKitName = null)
        {
            this.fullExecutableVersion = fullExecutableVersion;
            this.libraryType = libraryType;
            this.overrideTempKitLocation = overrideTempKitLocation;
            this.overrideFinalKitLocation = overrideFinalKitLocation;
            this.overrideFinalKitName = overrideFinalKitName;
        }

        /// <summary>
        /// Public entry that forwards to execute; e is passed by ref from this method's own
        /// parameter, so a reassignment inside execute would not reach the caller's variable.
        /// </summary>
        public void run(Experiment e)
        {
            execute(ref e);
        }

        internal override void execute(ref Experiment e)
        {
            // Null overrides fall back to the environment's temporary and permanent spectral
            // library paths.
            String workingTemporarySpectralLibraryPath = overrideTempKitLocation != null ? overrideTempKitLocation : GenesisEnvironmentUtil.Util.getTempSpectralLibraryPath();
            String workingSpectralLibraryPath = overrideFinalKitLocation != null ? overrideFinalKitLocation : GenesisEnvironmentUtil.Util.getSpectralLibraryPath();
            

            KitFileManager kit = new KitFileManager(workingTemporarySpectralLibraryPath);
            kit.setGeneAnnotationData(e.GeneAnnotations);
            IReader reader = kit.getKitReader(false);
            String line = null;
            // Column indexes stay -1 until they are found in the header row. FRG_STR, ANNO and
            // ACTIVE are checked before use and may be absent. The other columns are indexed
            // directly, so a header lacking any of them makes the first data row throw
            // IndexOutOfRangeException.
            Int32 ind_prot = -1;
            Int32 ind_stk = -1;
            Int32 ind_gen = -1;
            Int32 ind_z = -1;
            Int32 ind_pre_str = -1;
            Int32 ind_frg_str = -1;
            Int32 ind_prc_id = -1;
            Int32 ind_anno = -1;
            Int32 ind_active = -1;
            // heavyFragmentCount counts rows whose ACTIVE value parses to true; fragmentCount
            // counts all other rows, including those with a missing, unparsable or false ACTIVE
            // value.
            Int32 fragmentCount = 0;
            Int32 heavyFragmentCount = 0;
            HashSet<String> uniquePrecursors = new HashSet<String>();
            HashSet<String> uniquePeptides = new HashSet<String>();
            HashSet<String> uniqueStrippedSequences = new HashSet<String>();
            HashSet<String> uniqueProteins = new HashSet<String>();
            HashSet<String> uniqueProteinSingular = new HashSet<String>();
            HashSet<String> uniqueProteinGroups = new HashSet<String>();
            HashSet<String> uniqueProteinSingularGroups = new HashSet<String>();
            HashSet<String> proteotypicSequences = new HashSet<String>();
            // Map each protein group (FRG_STR token) or protein (PROT token) to the set of
            // precursor keys seen with it; the set sizes feed the single-hit counts and the
            // precursors-per-group histogram.
            Dictionary<String, HashSet<String>> proteinGroupToMIDs = new Dictionary<String, HashSet<String>>();
            Dictionary<String, HashSet<String>> proteinToMIDs = new Dictionary<String, HashSet<String>>();
            // Each histogram maps a bucket value to how often it occurs. fragmentsPerPrecursor is
            // keyed by parsed charge and stored as the charge histogram;
            // precursorsPerGroupHistogram is keyed by the number of non-heavy rows in a precursor
            // group and stored as the fragments-per-precursor histogram.
            Dictionary<int, int> fragmentsPerPrecursor = new Dictionary<int, int>();
            Dictionary<int, int> precursorLengthHistogram = new Dictionary<int, int>();
            Dictionary<int, int> precursorsPerGroupHistogram = new Dictionary<int, int>();
            Dictionary<int, int> precursorsPerProteinHistogram = new Dictionary<int, int>();
            
            // Track the precursor group being counted, where a group is a run of consecutive rows
            // with the same PRE_STR and PRC_ID; non-adjacent rows of the same precursor are
            // counted as separate groups.
            String current_pre_str = null;
            String current_prc_id = null;
            Int32 current_fragments_per_transition = 0;

            bool isFirstLine = true;
            while ((line = reader.ReadLine()) != null)
            {
				// Every row, header included, is split on KITSEPARATOR, and the first line read is
				// taken as the header.
				String[] tokens = line.Split(KitFileManager.KITSEPARATOR);
                if (isFirstLine)
                {
                    isFirstLine = false;
                    // Header names must match EnumMTFKeys names exactly; if a name appears twice,
                    // the later column wins.
                    for (int i = 0; i < tokens.Length; i++)
                    {
                        if (tokens[i].Equals(EnumMTFKeys.PROT.ToString()))
                        {
                            ind_prot = i;
                        }
                        else if (tokens[i].Equals(EnumMTFKeys.STK.ToString()))
                        {
                            ind_stk = i;
                        }
                        else if (tokens[i].Equals(EnumMTFKeys.GEN.ToString()))
                        {
                            ind_gen = i;
                        }
                        else if (tokens[i].Equals(EnumMTFKeys.Z.ToString()))
                        {
                            ind_z = i;
                        }
                        else if (tokens[i].Equals(EnumMTFKeys.PRE_STR.ToString()))
                        {
                            ind_pre_str = i;
                        }
                        else if (tokens[i].Equals(EnumMTFKeys.FRG_STR.ToString()))
                        {
                            ind_frg_str = i;
                        }
                        else if (tokens[i].Equals(EnumMTFKeys.PRC_ID.ToString()))
                        {
                            ind_prc_id = i;
                        }
                        else if (tokens[i].Equals(EnumMTFKeys.ANNO.ToString()))
                        {
                            ind_anno = i;
                        }
                        else if (tokens[i].Equals(EnumMTFKeys.ACTIVE.ToString()))
                        {
                            ind_active = i;
                        }
                    }
                }
                else
                {
                    String.Intern(tokens[ind_z]);
                    String stkey = String.Intern(tokens[ind_stk]);
                    String pre_str = String.Intern(tokens[ind_pre_str]);
                    String prc_id = tokens[ind_prc_id];
                    // The precursor key joins STK and PRC_ID, so STK "PEPTIDEK" with PRC_ID "2"
                    // gives "PEPTIDEK_2"; the number of distinct keys is the precursor count.
                    String peptide_protein_key = String.Intern(tokens[ind_stk] + "_" + prc_id);
                    String prot = String.Intern(tokens[ind_prot]);
                    String genkey = String.Intern(tokens[ind_gen]);
                    String frg_str = null;
                    if (ind_frg_str >= 0)
                    {
                        frg_str = tokens[ind_frg_str];
                    }
                    bool isHeavy = false;
                    // A row counts as heavy only if ACTIVE parses to true. TryParse leaves isHeavy
                    // false on failure, so an unparsable value falls to fragmentCount and also
                    // counts toward the group size below.
                    if (ind_active >= 0 && Boolean.TryParse(tokens[ind_active], out isHeavy) && isHeavy != false)
                    {
                        heavyFragmentCount++;
                    }
                    else
                    {
                        fragmentCount++;
                    }
                    
                    // The first data row seeds the current group so that it does not immediately
                    // trigger a tally.
                    if (current_pre_str == null)
                    {
                        current_pre_str = pre_str;
                        current_prc_id = prc_id;
                    }
                    // When a row starts a new group, the finished group's non-heavy row count is
                    // tallied; a group of 6 light rows adds 1 under key 6. The charge tally is
                    // then incremented under the integer parsed from the new row's PRC_ID, or
                    // under 0 if it doesn't parse, and the counter restarts.
                    if (current_pre_str != pre_str || current_prc_id != prc_id)
                    {
                        if (!precursorsPerGroupHistogram.ContainsKey(current_fragments_per_transition))
                        {
                            precursorsPerGroupHistogram.Add(current_fragments_per_transition, 0);
                        }
                        precursorsPerGroupHistogram[current_fragments_per_transition]++;

                        int charge = 0;
                        Int32.TryParse(prc_id, out charge);

                        if (!fragmentsPerPrecursor.ContainsKey(charge))
                        {
                            fragmentsPerPrecursor.Add(charge, 0);
                        }
                        fragmentsPerPrecursor[charge]++;
                        
                        current_pre_str = pre_str;
                        current_prc_id = prc_id;
                        current_fragments_per_transition = 0;
                    }
                    // This runs after a possible group change, so the current row is counted in
                    // the new group.
                    if (!isHeavy)
                    {
                        ++current_fragments_per_transition;
                    }

                    bool isProteo = false;
                    // ANNO parsing to true marks the GEN value as proteotypic; missing or
                    // unparsable values add nothing.
                    if (ind_anno >= 0 && bool.TryParse(tokens[ind_anno], out isProteo))
                    {
                        if (isProteo)
                        {
                            proteotypicSequences.Add(genkey);
                        }
                    }
                    // Distinct GEN values give the peptide count and distinct STK values give the
                    // modified-peptide count.
                    uniqueStrippedSequences.Add(genkey);
                    uniquePrecursors.Add(peptide_protein_key);
                    uniquePeptides.Add(stkey);
                    if (!String.IsNullOrEmpty(frg_str))
                    {
                        // FRG_STR holds protein groups split by PROTEIN_GROUP_SEPARATOR, each made
                        // of proteins split by PROTEIN_SEPARATOR. An empty group token is still
                        // recorded as a group and as a map key; only the per-protein split skips
                        // it.
                        String[] proteinGroupTokens = frg_str.Split(ParserUtil.PROTEIN_GROUP_SEPARATOR);
                        for (int i = 0; i < proteinGroupTokens.Length; ++i)
                        {
                            uniqueProteinGroups.Add(proteinGroupTokens[i]);
                            // Keys are interned only on first insert, and later lookups by equal
                            // strings reach the same entry.
                            if (!proteinGroupToMIDs.TryGetValue(proteinGroupTokens[i], out HashSet<string> dummy))
                            {
                                proteinGroupToMIDs[String.Intern(proteinGroupTokens[i])] = new HashSet<string>();
                            }
                            proteinGroupToMIDs[proteinGroupTokens[i]].Add(peptide_protein_key);

                            if (!String.IsNullOrEmpty(proteinGroupTokens[i]))
                            {
                                String[] proteinTokens = proteinGroupTokens[i].Split(ParserUtil.PROTEIN_SEPARATOR);
                                for (int j = 0; j < proteinTokens.Length; ++j)
                                {
                                    uniqueProteinSingularGroups.Add(String.Intern(proteinTokens[j]));
                                }
                            }
                        }
                    }

                    if (!String.IsNullOrEmpty(prot))
                    {
                        // Same split as for FRG_STR, but it fills the PROT-based sets that serve
                        // as reference values beside the inferred counts.
                        String[] proteinGroupTokens = prot.Split(ParserUtil.PROTEIN_GROUP_SEPARATOR);
                        for (int i = 0; i < proteinGroupTokens.Length; ++i)
                        {
                            uniqueProteins.Add(proteinGroupTokens[i]);

                            if (!proteinToMIDs.TryGetValue(proteinGroupTokens[i], out HashSet<string> dummy))
                            {
                                proteinToMIDs[String.Intern(proteinGroupTokens[i])] = new HashSet<string>();
                            }
                            proteinToMIDs[proteinGroupTokens[i]].Add(peptide_protein_key);

                            if (!String.IsNullOrEmpty(proteinGroupTokens[i]))
                            {
                                String[] proteinTokens = proteinGroupTokens[i].Split(ParserUtil.PROTEIN_SEPARATOR);
                                for (int j = 0; j < proteinTokens.Length; ++j)
                                {
                                    uniqueProteinSingular.Add(String.Intern(proteinTokens[j]));
                                }
                            }
                        }
                    }
                }
            }

            // Counts protein groups backed by exactly one precursor key, and tallies every group's
            // set size; groups with 1, 1 and 3 precursors give {1:2, 3:1}.
            int singleHitsProteinsMapped = 0;
            foreach (HashSet<string> hs in proteinGroupToMIDs.Values)
            {
                if (hs.Count == 1)
                {
                    ++singleHitsProteinsMapped;
                }
                int count = hs.Count;
                if (!precursorsPerProteinHistogram.ContainsKey(count))
                {
                    precursorsPerProteinHistogram.Add(count, 0);
                }
                precursorsPerProteinHistogram[count]++;
            }

            int singleHitsSpectraMapped = 0;
            // PROT entries supply the single-hit reference count, and they fill the histogram only
            // when no FRG_STR groups were found. The group map does not change here, so that
            // condition holds for all entries or for none.
            foreach (HashSet<string> hs in proteinToMIDs.Values)
            {
                if (hs.Count == 1)
                {
                    ++singleHitsSpectraMapped;
                }
                if (proteinGroupToMIDs.Count == 0)
                {
                    int count = hs.Count;
                    if (!precursorsPerProteinHistogram.ContainsKey(count))
                    {
                        precursorsPerProteinHistogram.Add(count, 0);
                    }
                    precursorsPerProteinHistogram[count]++;
                }
            }

            // If protein inference was not done, the inferred group and protein counts, single
            // hits and proteotypic count are reported as NaN strings.
            String proteinGroupInformation = !e.TELVOTROProteinInferenceDone ? double.NaN.ToString() : uniqueProteinGroups.Count.ToString();
            String proteinInformation = !e.TELVOTROProteinInferenceDone ? double.NaN.ToString() : uniqueProteinSingularGroups.Count.ToString();
            // Each tuple pairs a value from this library with a reference value: a PROT-based
            // count, an experiment count, or NaN for Transition libraries.
            Tuple<string, string> proteinGroups = new Tuple<string, string>(proteinGroupInformation, uniqueProteins.Count.ToString());
            Tuple<string, string> proteins = new Tuple<string, string>(proteinInformation, uniqueProteinSingular.Count.ToString());
            Tuple<string, string> mappedToGenomes = new Tuple<string, string>(uniqueStrippedSequences.Count.ToString(), libraryType != LibraryGenerationType.Transition ? e.StrippedSequenceCount.ToString() : double.NaN.ToString());
            Tuple<string, string> mapped = new Tuple<string, string>(uniquePeptides.Count.ToString(), libraryType != LibraryGenerationType.Transition ? e.UniquePICMIDCount.ToString() : double.NaN.ToString());
            Tuple<string, string> mappedMIDs = new Tuple<string, string>(uniquePrecursors.Count.ToString(), libraryType != LibraryGenerationType.Transition ? e.UniquePICMIDWithChargeCount.ToString() : double.NaN.ToString());
            Tuple<string, string> mapSingularity = new Tuple<string, string>(!e.TELVOTROProteinInferenceDone ? double.NaN.ToString() : singleHitsProteinsMapped.ToString(), singleHitsSpectraMapped.ToString());
            Tuple<string, string> mapPeptideDegeneracy = new Tuple<string, string>(!e.TELVOTROProteinInferenceDone ? double.NaN.ToString() : proteotypicSequences.Count.ToString(), e.ProteotypicStrippedSequenceCount.ToString());
            // Pairs the non-heavy row count with the total row count.
            Tuple<string, string> heavyActive = new Tuple<string, string>(fragmentCount.ToString(), (heavyFragmentCount + fragmentCount).ToString());

            string expOverviewString = getGenesisExperimentOverviewString(proteinGroups, proteins, mapSingularity, mappedToGenomes, mapped, mappedMIDs, mapPeptideDegeneracy, heavyActive, fullExecutableVersion, libraryType, e.MergedExperiment);

            // Summary line logged below, in which the parenthesised numbers are the PROT-based
            // counts.
            String statLine = KIT_META_PROTEINGROUPCOUNT_KEY + ": " + proteinGroupInformation + " (" + uniqueProteins.Count +")"
                + ", " + KIT_META_PROTEINCOUNT_KEY + ": " + proteinInformation + " (" + uniqueProteinSingular.Count + ")"
                + ", " + KIT_META_MODIFIEDPEPTIDECOUNT_KEY + ": " + uniquePeptides.Count
                + ", " + KIT_META_PRECURSORCOUNT_KEY + ": " + uniquePrecursors.Count
                + ", " + KIT_META_PEPTIDECOUNT_KEY + ": " + uniqueStrippedSequences.Count
                + ", " + KIT_META_FRAGMENTCOUNT_KEY + ": " + fragmentCount;

            Dictionary<String, String> metaInfo = new Dictionary<String, String>();
            // Existing metadata is copied first, so entries not rewritten below are kept.
            Dictionary<String, String> oldMetaInfo = kit.getMetaData();

            foreach (KeyValuePair<String, String> kvp in oldMetaInfo)
            {
                metaInfo[kvp.Key] = kvp.Value;
            }

            // A run's regression is appended to its existing options entry using the major and
            // minor separators. A run that has a regression but no entry under its Key gets
            // nothing written.
            foreach (LcRun ri in e)
            {
                ARegression reg = ri.Regression;
                if (reg != null)
                {
                    String runOptions;
                    if (oldMetaInfo.TryGetValue(ri.Key, out runOptions))
                    {
                        runOptions += GENESISOPTIONSMAJORSEPARATOR + KIT_META_REGRESSION_KEY + GENESISOPTIONSMINORSEPARATOR + reg.Serialize(true, 2);
                        metaInfo[ri.Key] = runOptions;
                    }
                }
            }

            metaInfo[KIT_EXPERIMENT_SUMMARY_INFO_KEY] = expOverviewString;

            if (e.MergedExperiment)
            {
                MessageLogger.getInstance().logLine(GenesisEnvironmentUtil.Util.MERGED_PROTEINGROUPCOUNT_MESSAGE, ErrorLevel.MSG, MessageType.LOG, null, e.getMessageChannel());
            }
            
            // Logged before the history is read, so this stat line ends up in the stored log
            // history.
            MessageLogger.getInstance().logLine(statLine, ErrorLevel.INFO, MessageType.LOG, null, e.getMessageChannel());

            List<LogMessage> logHistory = MessageLogger.getInstance().getLogHistory(e.getMessageChannel());
            // Messages are joined with LOG_LINE_SEPARATOR and no leading separator; an empty
            // history stores an empty string.
            String logHistoryString = String.Empty;
            foreach (LogMessage logMessage in logHistory)
            {
                if (logHistoryString.Equals(String.Empty))
                {
                    logHistoryString = logMessage.ToParsableString();
                }
                else
                {
                    logHistoryString += GenesisEnvironmentUtil.Util.LOG_LINE_SEPARATOR + logMessage.ToParsableString();
                }
            }

            // Length histogram over distinct GEN strings, keyed by character count; two
            // 9-character sequences and one 12-character sequence give {9:2, 12:1}.
            foreach(String sequence in uniqueStrippedSequences)
            {
                int length = sequence.Length;
                if (!precursorLengthHistogram.ContainsKey(length))
                {
                    precursorLengthHistogram.Add(length, 0);
                }
                precursorLengthHistogram[length]++;
            }

            // Written only when digest options exist; otherwise any entry under this key keeps its
            // value from the copied metadata.
            if (e.DigestOptions != null && e.DigestOptions.Length > 0)
            {
                var mcs = determineMissedCleavages(e.DigestOptions, uniqueStrippedSequences.ToList());
                metaInfo[getHistogramDictionaryKey(KIT_META_MISSEDCLEAVAGE_HISTOGRAM_KEY)] = fromHistogramDictionary(mcs);
            }

            metaInfo[KIT_META_LOGHISTORY_KEY] = logHistoryString;
            metaInfo[getHistogramDictionaryKey(KIT_META_CHARGE_HISTOGRAM_KEY)] = fromHistogramDictionary(fragmentsPerPrecursor);
            metaInfo[getHistogramDictionaryKey(KIT_META_LENGTH_HISTOGRAM_KEY)] = fromHistogramDictionary(precursorLengthHistogram);
            metaInfo[getHistogramDictionaryKey(KIT_META_FRAGMENTS_PER_PRECURSOR_HISTOGRAM_KEY)] = fromHistogramDictionary(precursorsPerGroupHistogram);
            metaInfo[getHistogramDictionaryKey(KIT_META_PRECURSOR_PER_PG_HISTOGRAM_KEY)] = fromHistogramDictionary(precursorsPerProteinHistogram);

            // FASTA data is attached only when the number of managed FASTA files equals the number
            // of digest options.
            if (e.ManagedFastaFiles != null && e.ManagedFastaFiles.Count > 0
                && e.DigestOptions != null && e.DigestOptions.Length > 0
                && e.DigestOptions.Length == e.ManagedFastaFiles.Count)
            {
                kit.setFastaData(e.ManagedFastaFiles.ToArray(), e.DigestOptions);
            }

            // Metadata is written and saved before the abort check, so an aborted run still saves
            // and then deletes the temporary file.
            kit.update(metaData: metaInfo);
            kit.save();

            if (!isAborted)
            {
                // The name is the valid experiment name plus "_" and a timestamp, or the timestamp
                // alone; a non-null overrideFinalKitName replaces it completely.
                String filename = "";
                if (e.getValidExperimentFileName() == null)
                {
                    filename = EnvironmentVariables.Util.getTimeStampString();
                }
                else
                {
                    filename = e.getValidExperimentFileName() + "_" + EnvironmentVariables.Util.getTimeStampString();
                }

                filename = overrideFinalKitName != null ? overrideFinalKitName : filename; 

                // Called before the benchmark line reads ElapsedExecutionTime.
                e.StopWatch();
                
                if (e.IsBenchmark)
                {
                    MessageLogger.getInstance().logLine("Printing Experiment Benchmark Log", ErrorLevel.INFO, MessageType.LOG, null, e.getMessageChannel());

                    double peakWorkingSetMemory = EnvironmentVariables.Util.getPeakWorkingSetMemory();

                    // Tab-separated fields must stay in the same order as the header written by
                    // printSpeclibBenchmarkMetrics.
                    String printLine = e.ExperimentDateTime + "\t"
                        + filename + "\t"
                        + e.getExperimentName() + "\t"
                        + uniquePrecursors.Count + "\t"
                        + uniquePeptides.Count + "\t"
                        + uniqueStrippedSequences.Count + "\t"
                        + proteotypicSequences.Count + "\t"
                        + proteinGroupInformation + "\t"
                        + proteinInformation + "\t"
                        + singleHitsProteinsMapped + "\t"
                        + fragmentCount + "\t"
                        + heavyFragmentCount + "\t"
                        + peakWorkingSetMemory + "\t"
                        + e.ElapsedExecutionTime();

                    printSpeclibBenchmarkMetrics(printLine);
                }

                // handle custom save path
                String workingSpectralLibraryPathTemp = workingSpectralLibraryPath;
                // A selected target folder is used only if it is non-empty and already exists;
                // otherwise the default or override folder applies.
                if (!String.IsNullOrEmpty(e.SelectedTargetFolderForKitFile) && Directory.Exists(e.SelectedTargetFolderForKitFile))
                {
                    workingSpectralLibraryPathTemp = e.SelectedTargetFolderForKitFile;
                }

                // move spec lib
                String permanent = workingSpectralLibraryPathTemp + "/" + filename + ".kit";
                FileUtil.Move(workingTemporarySpectralLibraryPath, permanent, true);
            }
            else
            {
                // When aborted, the saved temporary kit is removed and nothing is moved.
                FileUtil.Delete(workingTemporarySpectralLibraryPath);
            }
        }

        /// <summary>
        /// Appends one line to the benchmark file and writes the header first only when the file
        /// does not exist yet; the header columns match the field order built in execute.
        /// </summary>
        private void printSpeclibBenchmarkMetrics(String line)
        {
            String filePath = GenesisEnvironmentUtil.Util.getSpecLibKitBenchmarkFilePath();
            bool printHeader = true;

            if (File.Exists(filePath))
            {
                printHeader = false;
            }
            using (StreamWriter sw = new StreamWriter(filePath, true))
            {
                if (printHeader)
                {
                    String printHeaderLine = "DateTime\t"
                        + "KitFileName\t"
                        + "E.Name\t"
                        + "Precursors\t"
                        + "ModifiedPeptides\t"
                        + "Peptides\t"
                        + "ProteotypicPeptides\t"
                        + "ProteinGroups\t"
                        + "Proteins\t"
                        + "SingleHits\t"
                        + "ActiveFragments\t"
                        + "InactiveFragments\t"
                        + "PeakWorkingSetMemory\t"
                        + "ExecutionTimeMilliSeconds";

                    sw.WriteLine(printHeaderLine);
                }
                sw.WriteLine(line);
                sw.Flush();
            }
        }

      

        /// <summary>
        /// Combines all enzymes from every digest option with combine, then counts missed cleavages
        /// per sequence and tallies them; counts 0, 0 and 1 give {0:2, 1:1}. Aggregate throws
        /// InvalidOperationException when the options hold no enzymes at all, and an empty sequence
        /// list returns an empty dictionary.
        /// </summary>
        public static Dictionary<int, int> determineMissedCleavages(DigestOptions[] digestOptions, List<String> sequences)
        {
            List<IEnzyme> enzymes = new List<IEnzyme>();
            foreach (DigestOptions d in digestOptions)
            {
                enzymes.AddRange(d.enzymes);
            }

            IEnzyme combinedEnz = enzymes.Aggregate((a, b) => a.combine(b));

            var dict = new Dictionary<int, int>();

            foreach( String sequence in sequences)
            {
                int missedCleavages = DigestTask.CountMissedCleavages(sequence, combinedEnz);
                if (!dict.ContainsKey(missedCleavages))
                {
                    dict.Add(missedCleavages, 0);
                }
                dict[missedCleavages]++;
            }

            return dict;
        }

        /// <summary>
        /// Only sets the flag: the scan and save still complete, and the flag decides at the end
        /// whether the kit is moved or deleted.
        /// </summary>
        public override void abort()
        {
            isAborted = true;
        }

        public override String getName()
        {
            return "Finalizing Spectral Library...";
        }

        /// <summary>
        /// True only when SOFTWAREVERSION, cast to Int64, is at least 5.
        /// </summary>
        public override bool allowBroadcast()
        {
            return ((Int64)GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= 5);
        }
    }
}
