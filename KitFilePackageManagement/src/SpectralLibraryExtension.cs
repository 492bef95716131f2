/*
 * Builds and parses the flat text format used for library metadata. Entries are joined with '&',
 * and within an entry the name and its values are joined with '@'. Summary strings for experiments
 * and runs are assembled here and stored under keys made by the key helpers. The getters read them
 * back by scanning a metadata dictionary for a key or a key prefix. Histograms round-trip through
 * fromHistogramDictionary and toHistogramDictionary. Names and values are concatenated without
 * escaping, so any '&' or '@' inside them is read back as a separator.
 */
using System;
using System.Collections.Generic;
using Digestion;
using EnvironmentVariables;
using ProteomicsTools;
using ProteomicsTools.Data;

namespace KitFilePackageManagement
{
    public static class SpectralLibraryExtension
    {
        /// <summary>
        /// Returns the value stored under the bare ExperimentSummaryInfo key. If the key is absent,
        /// TryGetValue leaves info as null.
        /// </summary>
        public static string getKitExperimentSummaryInfo(Dictionary<string, string> metaInfo)
        {
            string info = null;
            metaInfo.TryGetValue(KIT_EXPERIMENT_SUMMARY_INFO_KEY, out info);
            return info;
        }
        /// <summary>
        /// Collects every histogram in the metadata, keyed by the text after '&amp;'. Only keys
        /// that start with the histogram prefix and split into exactly two '&amp;' parts are used.
        /// For example, "Histogram&amp;PeptideLength" becomes "PeptideLength", and its value is
        /// decoded by toHistogramDictionary. StartsWith only checks the prefix, so a key such as
        /// "HistogramX&amp;Y" is accepted too.
        /// </summary>
        public static Dictionary<string, Dictionary<object, int>> getKitHistogramPlotInfo(Dictionary<string, string> metaInfo)
        {
            Dictionary<string, Dictionary<object, int>> info = new Dictionary<string, Dictionary<object, int>>();
            foreach (KeyValuePair<string, string> pair in metaInfo)
            {
                if (pair.Key.StartsWith(KIT_META_HISTOGRAM_KEY))
                {
                    string[] split = pair.Key.Split(GENESISOPTIONSMAJORSEPARATOR);
                    if (split.Length == 2)
                    {
                        string histKey = split[1];
                        // The bins come back with boxed int keys, because toHistogramDictionary
                        // stores parsed integers as objects.
                        Dictionary<object, int> hist = toHistogramDictionary(pair.Value);
                        info[histKey] = hist;
                    }
                }
            }
            return info;
        }
        /// <summary>
        /// Returns the text under the "Log" key, or null when the key is absent.
        /// </summary>
        public static string getKitLogInfo(Dictionary<string, string> metaInfo)
        {
            string info = null;
            metaInfo.TryGetValue(KIT_META_LOGHISTORY_KEY, out info);
            return info;
        }

        /// <summary>
        /// Replaces the first '&amp;' segment of oldKey with newKeyToken and keeps every later
        /// segment. For example, "RunSummaryInfo:&amp;a@b" with token "T" gives "T&amp;a@b". A key
        /// without '&amp;' gives just the token.
        /// </summary>
        public static string getNewMergedKitKey(string oldKey, string newKeyToken)
        {
            string[] splits = oldKey.Split(GENESISOPTIONSMAJORSEPARATOR);
            string combinedString = string.Empty;
            for (int i = 0; i < splits.Length; i++)
            {
                if (i == 0) { combinedString = newKeyToken; } else { combinedString += GENESISOPTIONSMAJORSEPARATOR + splits[i]; }
            }
            return combinedString;
        }
        /// <summary>
        /// Builds an experiment header such as "MergedExperimentInfo@2" from expIndex "2". The
        /// helpers below append '&amp;' and a fixed name to such a header.
        /// </summary>
        public static string getMergedKitExperimentHeaderToken(string expIndex)
        {
            return MERGED_KIT_EXPERIMENT_KEY_HEADER + GENESISOPTIONSMINORSEPARATOR + expIndex;
        }
        /// <summary>
        /// For example, "MergedExperimentInfo@2" gives "MergedExperimentInfo@2&amp;Kit Name".
        /// </summary>
        public static string getKitNameKey(string experimentHeader)
        {
            return experimentHeader + GENESISOPTIONSMAJORSEPARATOR + KIT_NAME_KEY;
        }
        public static string getMergedKitExperimentLogHeader(string experimentHeader)
        {
            return experimentHeader + GENESISOPTIONSMAJORSEPARATOR + KIT_META_LOGHISTORY_KEY;
        }
        /// <summary>
        /// Produces the per-experiment summary key, such as
        /// "MergedExperimentInfo@2&amp;ExperimentSummaryInfo". getKitExperimentSummaryInfo looks up
        /// the bare key instead, so it does not find these prefixed entries.
        /// </summary>
        public static string getMergedKitExperimentHeader(string experimentHeaderToken)
        {
            return experimentHeaderToken + GENESISOPTIONSMAJORSEPARATOR + KIT_EXPERIMENT_SUMMARY_INFO_KEY;
        }
        public static string getMergedKitRunHeaderKey(string experimentHeader, string runKeyHeader)
        {
            return experimentHeader + GENESISOPTIONSMAJORSEPARATOR + runKeyHeader;
        }
        /// <summary>
        /// Gathers distinct search platform names from every entry whose key starts with
        /// "RunSummaryInfo:", parsing each value as a run summary. Entries without a platform are
        /// skipped. A summary built with the default parameter contributes "N/A" like any other
        /// name.
        /// </summary>
        public static HashSet<string> getSearchEngineNames(Dictionary<string, string> kitMeta)
        {
            HashSet<string> searchEngines = new HashSet<string>();
            foreach (KeyValuePair<string, string> pair in kitMeta)
            {
                if (pair.Key.StartsWith(KIT_RUN_KEY_HEADER))
                {
                    string searchEngine = getSearchEngineName(pair.Value);
                    if (!string.IsNullOrEmpty(searchEngine)) { searchEngines.Add(searchEngine); }
                }
            }
            return searchEngines;
        }

        /// <summary>
        /// Splits the summary on '&amp;', then splits each part on '@'. Returns the second field of
        /// the first part whose first field is "Search platform". For example, "...&amp;Search
        /// platform@X&amp;HasQValue@True" returns "X", and "Search platform@A@B" returns "A".
        /// Returns null for null or empty input, or when no part matches.
        /// </summary>
        public static string getSearchEngineName(string runSummary)
        {
            if (!string.IsNullOrEmpty(runSummary))
            {
                string[] splits = runSummary.Split(GENESISOPTIONSMAJORSEPARATOR);
                foreach (string splitString in splits)
                {
                    string[] pair = splitString.Split(GENESISOPTIONSMINORSEPARATOR);
                    if(pair[0].Equals(KIT_META_SEARCHENGINE_KEY))
                    {
                        return pair[1];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Builds a stored histogram key, for example "PeptideLength" becomes
        /// "Histogram&amp;PeptideLength". getHistogramPlotKey and getKitHistogramPlotInfo take the
        /// name back out.
        /// </summary>
        public static string getHistogramDictionaryKey(string partialKey)
        {
            return KIT_META_HISTOGRAM_KEY + GENESISOPTIONSMAJORSEPARATOR + partialKey;
        }
        /// <summary>
        /// Returns the text after the only '&amp;'. Returns null when the string has no '&amp;' or
        /// more than one.
        /// </summary>
        public static string getHistogramPlotKey(string metaString)
        {
            string[] split = metaString.Split(GENESISOPTIONSMAJORSEPARATOR);
            if (split.Length == 2)
            {
                return split[1];
            }
            return null;
        }
        /// <summary>
        /// Encodes the bins as "key@count" pairs joined by '&amp;', in the dictionary's enumeration
        /// order. For example, {3:10, 4:7} gives "3@10&amp;4@7". An empty dictionary gives an empty
        /// string.
        /// </summary>
        public static string fromHistogramDictionary(Dictionary<int, int> meta)
        {
            string info = string.Empty;
            foreach (KeyValuePair<int, int> pair in meta)
            {
                // An empty info marks the first pair, so no leading '&' is written.
                if (string.IsNullOrEmpty(info)) { info = pair.Key.ToString() + GENESISOPTIONSMINORSEPARATOR + pair.Value; }
                else { info = info + GENESISOPTIONSMAJORSEPARATOR + pair.Key + GENESISOPTIONSMINORSEPARATOR + pair.Value; }
            }
            return info;
        }
        /// <summary>
        /// Decodes the format written by fromHistogramDictionary. Parts that are not two integers
        /// joined by '@' are skipped, and a repeated bin keeps its last count. For example,
        /// "3@10&amp;x&amp;4@7" gives {3:10, 4:7}. An empty string splits to one empty part, so the
        /// result is an empty dictionary.
        /// </summary>
        public static Dictionary<object, int> toHistogramDictionary(string metaString)
        {
            Dictionary<object, int> meta = new Dictionary<object, int>();
            string[] split = metaString.Split(GENESISOPTIONSMAJORSEPARATOR);
            for (int i = 0; i < split.Length; i++)
            {
                string[] parts = split[i].Split(GENESISOPTIONSMINORSEPARATOR);
                int index, count;
                if (parts.Length == 2 && int.TryParse(parts[0], out index) && int.TryParse(parts[1], out count))
                {
                    // index is stored as a boxed int, so lookups must use int keys; a string such
                    // as "3" will not match.
                    meta[index] = count;
                }
            }
            return meta;
        }
        public static string temp(Dictionary<string, string> experimentMetaInfo)
        {
            string info = string.Empty;
            foreach (KeyValuePair<string, string> pair in experimentMetaInfo)
            {
                if (string.IsNullOrEmpty(info)) { info = info + pair.Key + pair.Value; }
                else { info = GENESISOPTIONSMAJORSEPARATOR + info + pair.Key + pair.Value; }
            }
            return info;
        }

        /// <summary>
        /// Splits a metadata string into entries.
        /// </summary>
        public static readonly char GENESISOPTIONSMAJORSEPARATOR = '&';
        /// <summary>
        /// Splits one entry into its name and values. Count entries carry two values, for example
        /// "Peptides@a@b".
        /// </summary>
        public static readonly char GENESISOPTIONSMINORSEPARATOR = '@';
        public static readonly char GENESISSEARCHENGINESEPARATOR = ';';
        public static readonly string GENESISOPTIONS = "GENESIS OPTIONS";
        /// <summary>
        /// Every run summary key starts with this prefix, which getSearchEngineNames matches with
        /// StartsWith.
        /// </summary>
        public static readonly string KIT_RUN_KEY_HEADER = "RunSummaryInfo:";
        public static readonly string KIT_EXPERIMENT_SUMMARY_INFO_KEY = "ExperimentSummaryInfo";
        public static readonly string MERGED_KIT_EXPERIMENT_KEY_HEADER = "MergedExperimentInfo";

        /// <summary>
        /// These names are written as the first '@' field of entries in summary strings. Changing
        /// the text means entries already stored are read under a different name.
        /// </summary>
        public static string KIT_META_PROTEINGROUPCOUNT_KEY = "Protein Groups";
        public static string KIT_META_PROTEINCOUNT_KEY = "Protein Id";
        public static string KIT_META_SINGLEHITPROTEINGROUPCOUNT_LABEL = "Single Hits";
        public static string KIT_META_SINGLEHITPROTEINGROUPCOUNT_KEY = "Single_Hits";
        public static string KIT_META_PROTEOTYPICSTRIPPEDSEQUENCESCOUNT_KEY = "Proteotypic Peptides";
        public static string KIT_META_PEPTIDECOUNT_KEY = "Peptides";

        public static string KIT_META_MODIFIEDPEPTIDECOUNT_KEY = "Modified Peptides";
        public static string KIT_META_ISMERGED_KEY = "Merged";
        public static string KIT_META_PRECURSORCOUNT_KEY = "Precursors";

        public static string KIT_META_REGRESSION_KEY = "RegressionData";
        public static string KIT_META_GENERATIONDATE_KEY = "Date created";
        public static string KIT_META_LOGHISTORY_KEY = "Log";

        public static string KIT_META_FRAGMENTCOUNT_KEY = "Fragments";

        public static string KIT_META_FULLEXECUTABLEVERSION_KEY = "Spectronaut Version";
        public static string KIT_META_LIBRARYTYPE_KEY = "Library Source";

        public static string KIT_META_HAS_QVALUE_KEY = "HasQValue";
        public static string KIT_META_PROTEASE_KEY = "Protease";
        public static string KIT_META_SEARCHENGINE_KEY = "Search platform";
        public static string KIT_NAME_KEY = "Kit Name";
        /// <summary>
        /// The prefix before '&amp;' in every histogram key, as built by getHistogramDictionaryKey.
        /// </summary>
        public static string KIT_META_HISTOGRAM_KEY = "Histogram";

        public static string KIT_META_LENGTH_HISTOGRAM_KEY = "PeptideLength";
        public static string KIT_META_PRECURSOR_EVIDENCE_KEY = "PrecursorEvidence";
        public static string KIT_META_CTERM_RESIDUE_HISTOGRAM_KEY = "CtermResidue";
        public static string KIT_META_MODIFICATION_HISTOGRAM_KEY = "Labelmodifications";
        public static string KIT_META_NTERM_RESIDUE_HISTOGRAM_KEY = "NtermResidue";
        public static string KIT_META_MISSEDCLEAVAGE_HISTOGRAM_KEY = "MissedCleavages";
        public static string KIT_META_FRAGMENTS_PER_PRECURSOR_HISTOGRAM_KEY = "FragmentsPerPrecursor";
        public static string KIT_META_CHARGE_HISTOGRAM_KEY = "PeptideCharge";
        public static string KIT_META_CHANNEL_HISTOGRAM_KEY = "ChannelsPerElutionGroup";
        public static string KIT_META_FRAGMENTYPE_HISTOGRAM_KEY = "FragmentType";
        public static string KIT_META_PRECURSOR_PER_PG_HISTOGRAM_KEY = "PrecursorsPerProteinGroup";
        public static string KIT_META_PEPTIDES_PER_PG_HISTOGRAM_KEY = "PeptidesPerProteinGroup";

        public static string KIT_META_MODIFIED_PEPTIDES_PER_PG_HISTOGRAM_KEY = "ModifiedPeptidesPerProteinGroup";

        public static string KIT_META_PROTEINCOUNT_LABEL = "Proteins";

        /// <summary>
        /// Builds an experiment summary as '&amp;'-separated entries, starting with the current
        /// date and time. Each count tuple becomes "Name@Item1@Item2". The version, the library
        /// type (its enum name) and the merged flag each carry one value, for example
        /// "...&amp;Library Source@Imported&amp;Merged@False". Every tuple must be non-null,
        /// because its items are read directly.
        /// </summary>
        public static string getGenesisExperimentOverviewString(Tuple<string, string> proteinGroupCount,
                                                                Tuple<string, string> proteinCount,
                                                                Tuple<string, string> multipleHitProteins,
                                                                Tuple<string, string> strippedSequenceCount,
                                                                Tuple<string, string> modifiedPeptide,
                                                                Tuple<string, string> precursorCount,
                                                                Tuple<string, string> proteotypiCount,
                                                                Tuple<string, string> fragmentIonTuple,
                                                                string fullExecultableVersion, 
                                                                LibraryGenerationType type, 
                                                                bool isMerged)
        {
            // DateTime.Now.ToString() uses the current culture's format, so the stored date text
            // differs between machines with different settings.
            return KIT_META_GENERATIONDATE_KEY + GENESISOPTIONSMINORSEPARATOR + DateTime.Now.ToString()
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_PROTEINGROUPCOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + proteinGroupCount.Item1 + GENESISOPTIONSMINORSEPARATOR + proteinGroupCount.Item2
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_PROTEINCOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + proteinCount.Item1 + GENESISOPTIONSMINORSEPARATOR + proteinCount.Item2
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_SINGLEHITPROTEINGROUPCOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + multipleHitProteins.Item1 + GENESISOPTIONSMINORSEPARATOR + multipleHitProteins.Item2
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_PEPTIDECOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + strippedSequenceCount.Item1 + GENESISOPTIONSMINORSEPARATOR + strippedSequenceCount.Item2
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_MODIFIEDPEPTIDECOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + modifiedPeptide.Item1 + GENESISOPTIONSMINORSEPARATOR + modifiedPeptide.Item2
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_PRECURSORCOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + precursorCount.Item1 + GENESISOPTIONSMINORSEPARATOR + precursorCount.Item2              
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_PROTEOTYPICSTRIPPEDSEQUENCESCOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + proteotypiCount.Item1 + GENESISOPTIONSMINORSEPARATOR + proteotypiCount.Item2
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_FRAGMENTCOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + fragmentIonTuple.Item1 + GENESISOPTIONSMINORSEPARATOR + fragmentIonTuple.Item2

                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_FULLEXECUTABLEVERSION_KEY + GENESISOPTIONSMINORSEPARATOR + fullExecultableVersion
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_LIBRARYTYPE_KEY + GENESISOPTIONSMINORSEPARATOR + type.ToString()
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_ISMERGED_KEY + GENESISOPTIONSMINORSEPARATOR + isMerged.ToString();
        }


        /// <summary>
        /// Builds a run summary in the same entry format. The two protein tuples carry two '@'
        /// values, and the other counts carry one. protease, searchEngine and hasQValue default to
        /// "N/A", "N/A" and True. getSearchEngineName later reads the "Search platform" entry from
        /// this string.
        /// </summary>
        public static string getGenesisRunSummaryInfo(Tuple<string, string> proteinGroupCount,
                                                    Tuple<string, string> proteinCount,
                                                    int peptideCount,
                                                    int modifiedPeptideCount,
                                                    int precursorCount,
                                                    int frgCount,
                                                    string protease = "N/A",
                                                    string searchEngine = "N/A",
                                                    bool hasQValue = true)
        {
            return KIT_META_GENERATIONDATE_KEY + GENESISOPTIONSMINORSEPARATOR + DateTime.Now.ToString()
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_PROTEINGROUPCOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + proteinGroupCount.Item1 + GENESISOPTIONSMINORSEPARATOR + proteinGroupCount.Item2
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_PROTEINCOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + proteinCount.Item1 + GENESISOPTIONSMINORSEPARATOR + proteinCount.Item2
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_PEPTIDECOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + peptideCount
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_MODIFIEDPEPTIDECOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + modifiedPeptideCount
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_PRECURSORCOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + precursorCount
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_FRAGMENTCOUNT_KEY + GENESISOPTIONSMINORSEPARATOR + frgCount
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_PROTEASE_KEY + GENESISOPTIONSMINORSEPARATOR + protease
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_SEARCHENGINE_KEY + GENESISOPTIONSMINORSEPARATOR + searchEngine
                                        + GENESISOPTIONSMAJORSEPARATOR + KIT_META_HAS_QVALUE_KEY + GENESISOPTIONSMINORSEPARATOR + hasQValue.ToString();
        }

        /// <summary>
        /// Builds a run key such as "RunSummaryInfo:&amp;raw@ext@engineFile@&lt;timestamp&gt;". The
        /// timestamp from EnvironmentVariables.Util is the last '@' field. Because of the prefix,
        /// getSearchEngineNames picks up values stored under this key.
        /// </summary>
        public static string getGenesisRunSummaryKey(string rawFileName, string rawFileExtension, string searchEngineFileName)
        {
            return KIT_RUN_KEY_HEADER + GENESISOPTIONSMAJORSEPARATOR + rawFileName
                                      + GENESISOPTIONSMINORSEPARATOR + rawFileExtension
                                      + GENESISOPTIONSMINORSEPARATOR + searchEngineFileName
                                      + GENESISOPTIONSMINORSEPARATOR + EnvironmentVariables.Util.getTimeStampString();
        }

        /// <summary>
        /// Puts an already built key under the run prefix without adding a timestamp, for example
        /// "abc" becomes "RunSummaryInfo:&amp;abc".
        /// </summary>
        public static string getGenesisRunSummaryKey(string key)
        {
            return KIT_RUN_KEY_HEADER + GENESISOPTIONSMAJORSEPARATOR + key;
        }
    }
}
