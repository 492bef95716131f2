/*
 * Reads a delimited text table of search results, one peptide-spectrum match per row, in two
 * passes over the same file. loadExperiment creates one LcRun per distinct raw file name and
 * records every labeled sequence on the experiment. loadRunData then converts those sequences into
 * several identifier forms in bulk, rereads the file, and builds precursors, channels and PSMs for
 * each row. Column positions come from the map given to the constructor, looked up by the public
 * key names. The abort flag stops either read loop before the next line is processed.
 */
using DataLayer.RawDAO;
using EnvironmentVariables;
using GenesisEnvironmentUtil;
using ProteomicsTools.Parser.CustomModificationParsing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Genesis.TransferObjects;


namespace DataLayer.GenericSearchResultDAO
{
    public class GenericSearchResultDAO : ADAO
    {

        /// <summary>
        /// Key names looked up in the column map; a key the map lacks yields index -1.
        /// </summary>
        public static string RAW_FILE_NAME_KEY = "Raw File";
        public static string PRECURSOR_CHARGE_KEY = "Precursor Charge";
        public static string STRIPPED_SEQUENCE_KEY = "Stripped Sequence";
        public static string PROTEIN_ID_KEY = "Protein Group Id";
        public static string LABELED_SEQUENCE_KEY = "Labeled Sequence";
        public static string SCAN_EVENT_KEY = "Scan Event";
        public static string SCAN_NUMBER_KEY = "Scan Number";
        public static string MS1_INTENSITY_KEY = "MS1 Intensity";
        public static string RETENTION_TIME_KEY = "Retention Time";





        private char delimiter;
        /// <summary>
        /// Checked after each line is read in both loops. Only abort sets it, and nothing resets
        /// it, so later loads on the same instance stop before processing any line.
        /// </summary>
        private bool aborted = false;
        private string searchResultsFilePath;
        private System.IO.StreamReader searchFileReader;
        private Dictionary<string, int> columnMap;
        public GenericSearchResultDAO(Dictionary<string, int> keyIndices, char delimiter, string searchResultsFilePath)
        {
            this.searchResultsFilePath = searchResultsFilePath;
            this.columnMap = keyIndices;
            this.delimiter = delimiter;
                  
        }

        public override void abort()
        {
            aborted = true;
        }

        public override bool allowExternaProteinAnnotation()
        {
            return false;
        }

        /// <summary>
        /// Returns a new empty dictionary whatever collectRunQcData is.
        /// </summary>
        public override Dictionary<string, LcRun> getEmptyRuns(bool collectRunQcData)
        {
            return new Dictionary<string, LcRun>();
        }


        /// <summary>
        /// First pass. The first line is skipped as a header. Each later row adds its labeled
        /// sequence to a set and creates a run for a raw file name not seen before. Valid is set to
        /// true only when a run is added, so a header-only file or a failed resource check returns
        /// the experiment without this method setting Valid.
        /// </summary>
        public override Experiment loadExperiment(string name)
        {
            Experiment result = new Experiment(name);
            // Both columns are required. An index of -1, or a row with too few fields, throws on
            // the array access, and this method has no catch.
            int rawFileIndex = getColumnForKey(RAW_FILE_NAME_KEY);
            int labeledSeqIndex = getColumnForKey(LABELED_SEQUENCE_KEY);
            HashSet<String> runs = new HashSet<string>();
            HashSet<String> labeledSeqs = new HashSet<string>();
            result.SearchEngineUsed = ProteomicsTools.Data.SearchEngine.GenericText;
            if (FileUtil.checkResource(searchResultsFilePath, false))
            {
                using (searchFileReader = new StreamReader(this.searchResultsFilePath))
                {
                    string line;
                    bool shouldSkipHeader = true; 
                    while ((line = searchFileReader.ReadLine()) != null && !aborted)
                    {
                        if(shouldSkipHeader == false)
                        {
                            string[] list = line.Split(delimiter);
                            string rawFileName = list[rawFileIndex];
                            string labeledSeq = list[labeledSeqIndex];
                            labeledSeqs.Add(labeledSeq);
                            if (!runs.Contains(rawFileName))
                            {
                                runs.Add(rawFileName);
                                LcRun run = new LcRun();
                                run.SearchEngineFileName = rawFileName;
                                run.RawFileName = rawFileName;
                        
                                // The environment's raw file path takes precedence; the DAO
                                // properties directory is used when that path is null or empty.
                                string rawFileDir = GenesisEnvironmentUtil.Util.getGenesisRawFilePath();
                                if (!String.IsNullOrEmpty(rawFileDir))
                                {
                                    run.RawFileDirectoryPath = GenesisEnvironmentUtil.Util.getGenesisRawFilePath();
                                }
                                else
                                {
                                    run.RawFileDirectoryPath = DAOProperties.getInstance().getRawFileDirectory();
                                }
                                run.ExpFilePath = searchResultsFilePath;
                                run.SearchExperimentName = Path.GetFileNameWithoutExtension(searchResultsFilePath);
                                run.SearchEngine = ProteomicsTools.Data.SearchEngine.GenericText;
                                result.addRun(run);
                                result.Valid = true;
                                OnRunAdded(run);
                            }
                            // The same set object is assigned on every row, so the experiment ends
                            // up holding every labeled sequence read before the loop stopped.
                            result.allLabeledModifiedSequences = labeledSeqs; 
                        }
                        // Cleared after the first line is read, so only that line is treated as
                        // the header.
                        shouldSkipHeader = false;
                    }
                }
            }
            return result;
        }
       

        /// <summary>
        /// Turns each data row into a PSM and attaches it to a precursor and channel of its run.
        /// Rows are skipped when their run is aborted or unknown, or when their sequence fails any
        /// of the conversions. Any exception ends loading, is written to the console and marks the
        /// experiment invalid; the data loaded before it stays in place.
        /// </summary>
        public override void loadRunData(Experiment exp, bool loadAdditionalQcData)
        {
            // Indexes non-aborted runs by search engine file name. loadExperiment set that name to
            // the raw file column, so rows are matched to runs through that column.
            Dictionary<String, LcRun> RunDictionary = new Dictionary<string, LcRun>();
            foreach (LcRun currRun in exp)
            {
                if (!currRun.Abort)
                {
                    RunDictionary[currRun.SearchEngineFileName] = currRun;
                }
            }

            Dictionary<string, ParsingResult> labeledSeqDict = new Dictionary<string, ParsingResult>();
            // Each labeled sequence is converted once up front into three forms: canonical (which
            // also yields the parsed modifications per sequence), spectrum and quantitation. Rows
            // then look these forms up instead of converting them one at a time.
            CMIDBuilder cmCMIDconverter = new CMIDBuilder(exp.experimentWideModificationLookUpBySynonym, CMIDBuilder.ConvertionFormat.CanonicalCMID, false);
            Dictionary<string, string> LabeledSeqCMIDDict = cmCMIDconverter.ConvertToCMID2(exp.allLabeledModifiedSequences, out labeledSeqDict);
            CMIDBuilder intCMIDconverter = new CMIDBuilder(exp.experimentWideModificationLookUpBySynonym, CMIDBuilder.ConvertionFormat.Spectrum, false);
            Dictionary<string, string> LabeledSeqIntMIDDict = intCMIDconverter.ConvertToCMID(exp.allLabeledModifiedSequences);
            CMIDBuilder primaryMolecularIdconverter = new CMIDBuilder(exp.experimentWideModificationLookUpBySynonym, CMIDBuilder.ConvertionFormat.Quantitation, false);
            Dictionary<string, string> LabeledSeqPrimaryMoleculeIdDict = primaryMolecularIdconverter.ConvertToCMID(exp.allLabeledModifiedSequences);
            HashSet<string> nonLabeledSeqSet = new HashSet<string>();
            // Collects the distinct canonical forms so each is converted to a PICMID only once.
            foreach (string seq in LabeledSeqCMIDDict.Values)
            {
                nonLabeledSeqSet.Add(seq);
            }
            CMIDToPICMIDConverter sequenceConverter = new CMIDToPICMIDConverter();
            var origModDict = sequenceConverter.GetAllNonLabelModifications(exp.experimentWideModificationLookUpBySynonym);
            Dictionary<string, string> nonLabelSeqPICMIDDict = sequenceConverter.ConvertToPICMID(nonLabeledSeqSet);
            HashSet<string> picmidSet = new HashSet<string>();

            foreach (string picmid in nonLabelSeqPICMIDDict.Values)
            {
                picmidSet.Add(picmid);
            }
            Dictionary<String, ProteomicsTools.TransferObjects.SearchEngine.Modification.ModificationObject> PICMIDModDict = new Dictionary<string, ProteomicsTools.TransferObjects.SearchEngine.Modification.ModificationObject>();
            foreach (var kvp in origModDict)
            {
                // Rekeys each non-label modification as the first character of its key followed by
                // its total chemical formula in brackets. For example, key "Mox" with formula "O"
                // becomes "M[O]". The two PICMID converters below resolve modifications through
                // these keys.
                string newPiCMID = kvp.Key[0] + "[" + kvp.Value.TotalChemicalFormulaString + "]";
                PICMIDModDict[newPiCMID] = kvp.Value;
            }
            //need to create a new converter here because we will need to keep the shrotened chemical formula
            CMIDBuilder picmidConverter = new CMIDBuilder(PICMIDModDict, CMIDBuilder.ConvertionFormat.CanonicalCMID, true);
            Dictionary<string, string> PICMIDMCIDdict = picmidConverter.ConvertToCMID(picmidSet);
            CMIDBuilder piintMIDconverter = new CMIDBuilder(PICMIDModDict, CMIDBuilder.ConvertionFormat.Spectrum, true);
            Dictionary<string, string> PiIntMIDConverter = piintMIDconverter.ConvertToCMID(picmidSet);



            // Empties the set only after every conversion above has read it; this is the same set
            // object that loadExperiment assigned.
            exp.allLabeledModifiedSequences.Clear();


            // The raw file, labeled sequence, charge, scan number, stripped sequence and retention
            // time columns are read without an index check. A missing key gives -1, and the first
            // data row then throws into the catch below. Scan event, MS1 intensity and protein id
            // are optional and guarded by a check for an index of 0 or more.
            int rawFileIndex = getColumnForKey(RAW_FILE_NAME_KEY);
            int labeledSeqIndex = getColumnForKey(LABELED_SEQUENCE_KEY);
            int precursorChargeIndex = getColumnForKey(PRECURSOR_CHARGE_KEY);
            int scanNumberIndex = getColumnForKey(SCAN_NUMBER_KEY);

            int scanEventIndex = getColumnForKey(SCAN_EVENT_KEY);

            int strippedSeqIndex = getColumnForKey(STRIPPED_SEQUENCE_KEY);
            int canonSeqIndex = getColumnForKey(LABELED_SEQUENCE_KEY);
            int rtIndex = getColumnForKey(RETENTION_TIME_KEY);
            int ms1IntIndex = getColumnForKey(MS1_INTENSITY_KEY);
            int proteinIdIndex = getColumnForKey(PROTEIN_ID_KEY);
            try
            {
                if (FileUtil.checkResource(searchResultsFilePath, false))
                {
                    bool shouldSkipHeader = true;
                    using (searchFileReader = new StreamReader(this.searchResultsFilePath))
                    {
                        string line;
                        while ((line = searchFileReader.ReadLine()) != null && !aborted)
                        {
                            if (shouldSkipHeader == false)
                            {

                                string[] list = line.Split(delimiter);
                                string rawFileName = list[rawFileIndex];
                                LcRun currRun;
                                if (RunDictionary.TryGetValue(rawFileName, out currRun))
                                {
                                    string labeledSeq = list[labeledSeqIndex];
                                    string nonLabeledSeq = null;
                                    string cannonMoleculeID = null;
                                    string primaryMoleculeId = null;
                                    ParsingResult psmModsDict = null;
                                    // A row is kept only when its labeled sequence resolves
                                    // through the whole chain. The labeled sequence must map to
                                    // canonical, quantitation and spectrum forms and parsed
                                    // modifications, the canonical form to a PICMID, and the
                                    // PICMID to its spectrum and canonical forms. Any missing link
                                    // skips the row silently.
                                    if (LabeledSeqCMIDDict.TryGetValue(labeledSeq, out nonLabeledSeq) &&
                                        LabeledSeqPrimaryMoleculeIdDict.TryGetValue(labeledSeq, out primaryMoleculeId) &&
                                        LabeledSeqIntMIDDict.TryGetValue(labeledSeq, out cannonMoleculeID) &&
                                        nonLabelSeqPICMIDDict.TryGetValue(nonLabeledSeq, out string pICMID) &&
                                        PiIntMIDConverter.TryGetValue(pICMID, out string pIMID) &&
                                        PICMIDMCIDdict.TryGetValue(pICMID, out string newPICMID) &&
                                        labeledSeqDict.TryGetValue(labeledSeq, out psmModsDict))
                                    {
                                        int precurorCharge = 0;
                                        bool good = true;
                                        // The values from here on are parsed one after another.
                                        // Once one parse fails, the later ones are skipped, and
                                        // the row is skipped after the retention time parse.
                                        good = good && int.TryParse(list[precursorChargeIndex], out precurorCharge);

                                        int scanNum = -1;
                                        good = good && int.TryParse(list[scanNumberIndex], out scanNum);

                                        // Scan event stays -1 when its column is absent.
                                        int scanEvent = -1; 
                                        if(scanEventIndex >= 0)
                                        {
                                            good = good && int.TryParse(list[scanEventIndex], out scanEvent);
                                        }


                                        float RT = float.NaN;
                                        good = good && EnvironmentVariables.Util.TrySafeParse(list[rtIndex], false, out RT);
                                        if (!good)
                                        {
                                            continue;
                                        }

                                        float ms1Int = float.NaN;
                                        // MS1 intensity is optional and its parse result is
                                        // ignored, so a missing or unparsable value does not
                                        // reject the row.
                                        if(ms1IntIndex >= 0)
                                        {
                                            EnvironmentVariables.Util.TrySafeParse(list[ms1IntIndex], false, out ms1Int);
                                        }

                                        string strippedSeq = list[strippedSeqIndex];
                                        string proteinId = string.Empty;
                                        
                                        if(proteinIdIndex >= 0)
                                        {
                                            proteinId = list[proteinIdIndex];
                                        }



                                        // The precursor key is the canonical PICMID plus the
                                        // charge; for example, "PEPTIDE" at charge 2 gives
                                        // "PEPTIDE.2". This key is used both to find an existing
                                        // precursor in the run and to fetch metadata from the
                                        // experiment.
                                        string pMID = newPICMID + "." + precurorCharge;
                                        Precursor pre = currRun.findPrecursor(pMID);
                                        MS2Spectra psm = new MS2Spectra()
                                        {
                                            Ms1Quantity = ms1Int,
                                            Significant = true,
                                            MS1ApexRT = RT, 
                                            Ms2ScanNumber = scanNum, 
                                            ScanEvent = scanEvent
                                        };

                                        FragmentGroup channel = null;
                                        if (pre != null)
                                        {
                                            // For an existing precursor, the channel for this
                                            // canonical sequence is reused, or created and added
                                            // when absent. The row's non-null modifications are
                                            // attached to the channel and the experiment only when
                                            // the channel is new.
                                            channel = pre.findChannelFromCMID(nonLabeledSeq);

                                            if(channel == null)
                                            {
                                                bool wasCreated = false;
                                                channel = new FragmentGroup(pre.PrecursorMeta.getChannelMetaFromCMID(nonLabeledSeq, true, out wasCreated));
                                                
                                                pre.addChannel(channel);
                                                foreach (var mod in psmModsDict.Modifications)
                                                {
                                                    if(mod.ModObject != null)
                                                    {
                                                        channel.addModification(mod.ModObject);
                                                        exp.addModification(mod.ModObject);
                                                    }
                                                }
                                            }

                                        }
                                        else
                                        {

                                            PrecursorMetaContainer metaContainer = null;
                                            // Metadata is looked up first by stripped sequence and
                                            // then by charge. Only when either step fails is it
                                            // fetched from the experiment by spectrum form, charge
                                            // and precursor key, and then given the PICMID's
                                            // spectrum form.
                                            exp.PerChargePrecursorMetaDictionary.TryGetValue(strippedSeq, out PerChargeMetaLookUp mCMID);
                                            if (mCMID == null || !mCMID.cMIDdict.TryGetValue(precurorCharge, out metaContainer))
                                            {
                                                // The byte cast wraps charges outside 0 to 255; for
                                                // example, 258 becomes 2.
                                                metaContainer = exp.getPrecursorMeta(cannonMoleculeID, (byte)precurorCharge, pMID);
                                                metaContainer.PiIntMID = pIMID;
                                            }

                                            pre = new Precursor(metaContainer);
                                            bool wasCreated = false;
                                            channel = new FragmentGroup(pre.PrecursorMeta.getChannelMetaFromCMID(nonLabeledSeq, true, out wasCreated));
                                            // These metadata fields are set only when the
                                            // precursor is created here; a later row that finds
                                            // this precursor does not change them.
                                            pre.PrecursorMeta.StrippedSequence = strippedSeq;
                                            pre.PrecursorMeta.SearchEngineModifiedSequence = cannonMoleculeID;
                                            pre.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = cannonMoleculeID;
                                            pre.PrecursorMeta.IntPMID = pIMID;
                                            pre.PrecursorMeta.PrimaryMoleculeId = primaryMoleculeId;
                                            pre.PrecursorMeta.SEAnnotatedLeadingProteinIds = proteinId;
                                            pre.addChannel(channel);
                                            currRun.addPrecursor(pre);
                                            foreach (var mod in psmModsDict.Modifications)
                                            {
                                                if (mod.ModObject != null)
                                                {
                                                    channel.addModification(mod.ModObject);
                                                    exp.addModification(mod.ModObject);
                                                }
                                            }
                                        }
                                        // These channel identifiers are written on every row, for
                                        // new and existing channels alike, before the PSM is
                                        // added.
                                        channel.Meta.CanonicalMoleculeID = nonLabeledSeq;
                                        channel.Meta.IntMID = pICMID;
                                        channel.Meta.MoleculeId = pIMID;
                                        channel.addPSM(psm);
                                    }
                                }
                            }
                            // Cleared after the first line so that only the header line is
                            // skipped.
                            shouldSkipHeader = false;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                exp.Valid = false;
                Console.WriteLine(ex);
            }
           
        }

        /// <summary>
        /// Returns -1 when there is no column map or the key is absent; the optional-column checks
        /// in loadRunData test for this value.
        /// </summary>
        private int getColumnForKey(String key)
        {
            if (columnMap == null || !columnMap.ContainsKey(key))
            {
                return -1;
            }
            return columnMap[key];
        }
    }
}
