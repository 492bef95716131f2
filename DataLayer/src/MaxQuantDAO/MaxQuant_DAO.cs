/*
 * Turns a folder of tab-delimited search results into an Experiment whose runs hold precursors,
 * label channels, PSMs and fragment ions. findMaxquantFiles must run first, because it picks the
 * folder layout and stores the shared relative path that every later file path is built from.
 * loadExperiment then reads summary.txt and parameters.txt through getEmptyRuns and loadRuns,
 * creating one empty LcRun per raw file in runDictionary. loadRunData later refills runDictionary
 * with the experiment's own runs and walks msms.txt and evidence.txt side by side.
 * proteinGroups.txt supplies protein text, and new precursors go to the run cache in batches.
 * abort sets a flag that the reading loops check.
 */
using DataLayer.UtilityClasses;
using EnvironmentVariables;
using Genesis.TransferObjects;
using ModificationDesigner;
using ProteomicsTools.Data;
using ProteomicsTools.Molecule;
using ProteomicsTools.Parser;
using ProteomicsTools.SpeclibCaching;
using ProteomicsTools.TransferObjects.BasicObjects;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls;
using DataLayer.RawDAO;
using System.Text;
using MessageLoggerNS;
using GenesisEnvironmentUtil;
using Util = DataLayer.UtilityClasses.Util;

namespace DataLayer.MaxQuantDAO
{

    /// <summary>
    /// Data access object bound to the folder given to its constructor. Its instance state is
    /// shared between the detection, run-loading and PSM-loading steps: the open readers,
    /// runDictionary, pendingCache, the abort flag and the rawFilePath found during folder
    /// detection.
    /// </summary>
    public class MaxQuant_DAO : ADAO
    {
        /// <summary>
        /// loadMaxQuantData opens the readers for msms.txt, evidence.txt and proteinGroups.txt, and
        /// getEmptyRuns opens summaryFile and parametersFile. A reader stays null when its file is
        /// missing or fails FileUtil.checkResource, and the load steps test for null before
        /// reading.
        /// </summary>
        private System.IO.StreamReader msmsFile;
        private System.IO.StreamReader evidenceFile;
        private System.IO.StreamReader proteinGroupFile;
        private System.IO.StreamReader summaryFile;
        private System.IO.StreamReader parametersFile;
        /// <summary>
        /// Folder chosen by the user. Every file path is expPath followed by
        /// GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH and the file name, and the folder's
        /// name without extension becomes each run's SearchExperimentName.
        /// </summary>
        string expPath;
        /// <summary>
        /// Set by abort and read by the row loops in loadMaxQuantData, loadScansFile and loadRuns,
        /// which stop before their next row once it is true.
        /// </summary>
        bool aborted = false;

        /// <summary>
        /// Maps the raw-file name, as written in the Raw File column, to its run. loadRuns adds one
        /// entry per new raw file. loadMaxQuantData clears it and re-keys the experiment's runs by
        /// SearchEngineFileName, which loadRuns set to that same raw-file name, so msms rows find
        /// their run by direct lookup.
        /// </summary>
        readonly Dictionary<string, Genesis.TransferObjects.LcRun> runDictionary = new Dictionary<string, Genesis.TransferObjects.LcRun>();
        /// <summary>
        /// Per-run buffer of precursors created in loadMaxQuantData but not yet handed to
        /// cachePrecursors. A list is offered for flushing when it holds more than 3000 entries,
        /// and all lists are offered when the count of new precursors passes the caching threshold;
        /// both only take effect when the experiment asks for caching. All lists are force-flushed
        /// after the last msms row.
        /// </summary>
        Dictionary<Genesis.TransferObjects.LcRun, List<Genesis.TransferObjects.Precursor>> pendingCache = new Dictionary<LcRun, List<Precursor>>();

        /// <summary>
        /// Used only the first time a given fragment label is seen during a load; later ions with
        /// the same label copy the metadata key that this first annotation produced.
        /// </summary>
        private AnnotateFragmentIons fragmentAnnotator = new AnnotateFragmentIons();
        /// <summary>
        /// Field delimiter and header flag for the summary and parameters readers built in
        /// getEmptyRuns; loadMaxQuantData declares its own tab delimiter.
        /// </summary>
        private char delimiter = '\t';
        private bool header = true;
        /// <summary>
        /// Starting values for the minimum peptide length and missed cleavages. loadRuns overwrites
        /// them through int.TryParse, which writes 0 when the text is not a number, so an
        /// unreadable value yields 0 rather than the starting value.
        /// </summary>
        private int defaultMinPeptideLength = 4;
        private int defaultMaxMissedCleavage = 3;
        /// <summary>
        /// Enzyme modes that let a summary row create a run even without a protease name.
        /// NON_SPECIFIC_ENZYME_MODE is passed by ref to Util.getStrippedString on every row, so it
        /// is compared in the same stripped form as the row's mode. Summary rows whose raw file
        /// equals SUMMARY_TOTAL_KEY are skipped.
        /// </summary>
        private string NON_SPECIFIC_ENZYME_MODE = "unspecific";
        private string NO_ENZYME_MODE = "none";
        private string SUMMARY_TOTAL_KEY = "Total";

        /// <summary>
        /// findMaxquantFiles sets both paths to expPath, its parent or its grandparent, depending
        /// on the layout it finds. rawFilePath becomes each run's SearchResultDirectoryPath, and
        /// mqParameterFilePath receives the same value.
        /// </summary>
        string rawFilePath = string.Empty;
        string mqParameterFilePath = string.Empty;

        /// <summary>
        /// Only stores the folder; no file is touched until findMaxquantFiles or one of the load
        /// methods runs.
        /// </summary>
        public MaxQuant_DAO(string expPath)
        {
            this.expPath = expPath;
        }

        /// <summary>
        /// Only raises the flag. A running load finishes its current row and leaves its loop;
        /// loadMaxQuantData then still force-flushes pending precursors and closes its readers.
        /// </summary>
        public override void abort()
        {
            aborted = true;
        }

        /// <summary>
        /// Detects which of three layouts expPath uses, testing them in this order: a combined/txt
        /// subfolder, a txt subfolder, or evidence.txt directly inside expPath. The match sets the
        /// static relative path that later file paths append to expPath, plus rawFilePath. Any
        /// exception yields false instead of propagating, for example taking FullName of the null
        /// parent of a drive root.
        /// </summary>
        public bool findMaxquantFiles()
        {
            try
            {
                // Example: for a folder F that contains combined/txt/, result files are read from
                // F/combined/txt/ and rawFilePath is F itself.
                if (System.IO.Directory.Exists(expPath + "/combined/txt/"))
                {
                    GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH = "/combined/txt/";
                    rawFilePath = expPath;
                    mqParameterFilePath = expPath;
                    return true;
                }
                else if (System.IO.Directory.Exists(expPath + "/txt/"))
                {
                    // The folder holding txt/ is treated as one level below the result directory,
                    // so rawFilePath becomes its parent.
                    GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH = "/txt/";
                    rawFilePath = System.IO.Directory.GetParent(expPath).FullName;
                    mqParameterFilePath = System.IO.Directory.GetParent(expPath).FullName;
                    return true;
                }
                else if (FileUtil.IsFile(expPath + "/" + "evidence.txt"))
                {
                    //Attempt to import an experiment with multiple raw files or an upload folder
                    GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH = "/";
                    // expPath already holds the result files here, so its grandparent is taken as
                    // the result directory and the relative path is just a slash.
                    rawFilePath = System.IO.Directory.GetParent(System.IO.Directory.GetParent(expPath).FullName).FullName;
                    mqParameterFilePath = System.IO.Directory.GetParent(System.IO.Directory.GetParent(expPath).FullName).FullName;
                    return true;
                }
                else
                {
                    // None of the layouts matched; loadExperiment reports a missing directory for
                    // this case.
                    return false;
                }
            } catch (Exception) 
            { 
                return false; 
            }            
        }

        // Loading methods
        public override void loadRunData(Genesis.TransferObjects.Experiment exp, bool loadAdditionalQcData)
        {
           // loadAdditionalQcData is not passed on. isAbSciex is decided from the first run's raw
           // file type alone and applies to every run, so exp must hold at least one run before
           // this is called.
           loadMaxQuantData(exp, exp[0].RawFileType == EnumMassSpecFileTypes.ABS_SCIEX_WIFF);
        }

        /// <summary>
        /// Builds the run list from summary.txt and parameters.txt in the relative folder that
        /// findMaxquantFiles must already have set. When either file is missing, it logs a fatal
        /// console message naming the missing ones and returns runDictionary without adding runs.
        /// An IOException while opening or reading returns null, which loadExperiment treats like
        /// an empty result.
        /// </summary>
        public override Dictionary<string, Genesis.TransferObjects.LcRun> getEmptyRuns(bool collectQcData = true)
        {            
            try
            {
                string summaryRunFile = expPath + GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH + "summary.txt";
                string parametersFile = expPath + GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH + "parameters.txt";

                // Both files are checked before anything is opened, so the message can list every
                // missing file at once.
                List<string> missingFiles = new List<string>();
                if (!System.IO.File.Exists(summaryRunFile))
                {
                    missingFiles.Add("summary.txt");
                }

                if (!System.IO.File.Exists(parametersFile))
                {
                    missingFiles.Add("parameters.txt");
                }                

                if (missingFiles.Count > 0)
                {
                    // Example: with only summary.txt present, the message ends with a single line
                    // reading parameters.txt.
                    string message = "The following MaxQuant files were not found in the specified directory '" + expPath + GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH + "':\n";
                    foreach (var file in missingFiles)
                    {
                        message += file + "\n";
                    }
                    MessageLoggerNS.MessageLogger.getInstance().logLine(message, ErrorLevel.FATAL, MessageType.CONSOLE);
                }
                else
                {
                    // A file that exists but fails FileUtil.checkResource leaves its reader null,
                    // and loadRuns is then skipped.
                    if (System.IO.File.Exists(summaryRunFile) && FileUtil.checkResource(summaryRunFile, false))
                    {
                        summaryFile = new System.IO.StreamReader(summaryRunFile);
                    }

                    if (System.IO.File.Exists(parametersFile) && FileUtil.checkResource(parametersFile, false))
                    {
                        this.parametersFile = new System.IO.StreamReader(parametersFile);
                    }
                    if (summaryFile != null && this.parametersFile != null)
                    {
                        // The parameters reader is passed first, because loadRuns reads search
                        // settings before walking the summary rows that create the runs.
                        loadRuns(new LoadDelimitedFile(this.parametersFile, delimiter, header, true, false), new LoadDelimitedFile(summaryFile, delimiter, header, false, false), true);

                    }
                }
            }
            catch (System.IO.IOException)
            {
                // Null, not an empty dictionary, signals an I/O failure to the caller.
                return null;
            }
            return runDictionary;
        }

        /// <summary>
        /// Get modification library for linking of different modificatons
        /// </summary>
        /// <returns></returns>
        public List<ModificationObject> getModLibrary()
        {
            // Copies every modification known to the ModificationManager singleton into a new
            // list; loadMaxQuantData indexes it by each entry's MAXQUANT source key.
            return ModificationManager.getInstance().getAllModifications().ToList();
        }

        /// <summary>
        /// Fills the experiment's runs with PSM data. It first reads proteinGroups.txt into a
        /// protein lookup, then walks msms.txt and evidence.txt together. Each msms row becomes an
        /// MS2Spectra added to a label channel of the precursor for its modified sequence and
        /// charge, and the precursor is created on first sight. Failures mark exp invalid and are
        /// logged, not thrown, and the finally block closes the msms and evidence readers on every
        /// exit.
        /// </summary>
        private void loadMaxQuantData(Genesis.TransferObjects.Experiment exp, bool isAbSciex = false)
        {

            //The run dictionary is synchronized with the Experiment, i.e. both contain references to the same objects
            runDictionary.Clear();
            //We buffer intermidiate results of the msms data before caching to reduce workload time
            int cachingInitialCapacity = Math.Max(150000, exp.Count * 1000);
            // File names are joined to expPath and the relative path chosen by findMaxquantFiles.
            // The local delimiter hides the field of the same name but has the same tab value.
            string msms_file = "msms.txt";
            string evidence_file = "evidence.txt";
            string protein_groups_file = "proteinGroups.txt";
            char delimiter = '\t';

            // Maps each raw fragment label text to the metadata id the annotator assigned the
            // first time that label appeared, so each distinct label is annotated once per load.
            Dictionary<string, string> knownFragmentTypes = new Dictionary<string, string>();

            try
            {                
                // Each reader is opened only when FileUtil.checkResource accepts the file. Without
                // proteinGroups.txt the protein texts stay empty. Without msms.txt or evidence.txt
                // no PSMs are loaded, and the method returns without marking exp invalid.
                if (FileUtil.checkResource(expPath + GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH + msms_file, false))
                {
                    // Load msms file peptide information file
                    msmsFile = new System.IO.StreamReader(expPath + GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH + msms_file);
                }

                if (FileUtil.checkResource(expPath + GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH + evidence_file, false))
                {
                    // Load evidence peptide information file
                    evidenceFile = new System.IO.StreamReader(expPath + GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH + evidence_file);
                }

                if (FileUtil.checkResource(expPath + GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH + protein_groups_file, false))
                {
                    // Load protein groups file
                    proteinGroupFile = new System.IO.StreamReader(expPath + GenesisEnvironmentUtil.Util.MAXQUANT_RELATIVE_PATH + protein_groups_file);
                }

                // Keyed by the protein group's id column text, which is the form in which evidence
                // rows list their protein group IDs.
                Dictionary<string, Protein> proteins = new Dictionary<string, Protein>();
                // Load ProteinGroups files
                if (proteinGroupFile != null)
                {
                    // The helper supplies the header's column positions. Data lines are then read
                    // straight from the same stream reader and split on tab, and each field is
                    // picked by its position from that map.
                    LoadDelimitedFile loadProteinGroups = new LoadDelimitedFile(proteinGroupFile, delimiter, true, false, true);
                    Dictionary<string, int> columnKeyMap = loadProteinGroups.getStrippedColumnNames();

                    // Optional columns are tested for a non-negative index before use; the
                    // majority-ID and id columns are read unconditionally.
                    int leadingProtColN = Util.findKeyIndex(columnKeyMap, new string[] { "Majority protein IDs" }, true);
                    int proteinNameColN = Util.findKeyIndex(columnKeyMap, new string[] { "Protein Names" }, true);
                    int fastaHeaderColN = Util.findKeyIndex(columnKeyMap, new string[] { "Fasta Headers" }, true);
                    int geneNamesColN = Util.findKeyIndex(columnKeyMap, new string[] { "Gene Names" }, true);
                    int idColN = Util.findKeyIndex(columnKeyMap, new string[] { "Id" }, true);

                    string line;
                    while ((line = proteinGroupFile.ReadLine()) != null && !aborted)
                    {
                        string[] fields = line.Split(delimiter);
                        string leadingProt = fields[leadingProtColN];
                        // An absent or empty protein name, gene name or FASTA header falls back to
                        // the text of double.NaN, not to an empty string.
                        string proteinName = double.NaN.ToString();

                        if (proteinNameColN >= 0 && !string.IsNullOrEmpty(fields[proteinNameColN]))
                        {
                            proteinName = fields[proteinNameColN];
                        }
                        string geneNames = double.NaN.ToString();
                        if (geneNamesColN >= 0 && !string.IsNullOrEmpty(fields[geneNamesColN]))
                        {
                            geneNames = fields[geneNamesColN];
                        }
                        string fastaHeader = double.NaN.ToString();

                        if (fastaHeaderColN >= 0 && !string.IsNullOrEmpty(fields[fastaHeaderColN]))
                        {
                            fastaHeader = fields[fastaHeaderColN];
                        }

                        Protein prot = new Protein(leadingProt, "", geneNames, proteinName, "", fastaHeader);
                        // A later row with the same id replaces the earlier protein.
                        proteins[fields[idColN]] = prot;
                    }
                }

                // The whole PSM stage needs both files; run re-keying, modification lookup and the
                // final cache flush all happen only inside this block.
                if (msmsFile != null && evidenceFile != null)
                {
                    LoadDelimitedFile loadPsms = new LoadDelimitedFile(msmsFile, delimiter, true, false, true);
                    LoadDelimitedFile loadEvidences = new LoadDelimitedFile(evidenceFile, delimiter, true, false, true);

                    // Stripped names feed the exact lookups below. The unstripped evidence names
                    // are kept for the Probabilities columns and for the count columns found from
                    // their keys.
                    Dictionary<string, int> psmColumnKeyMap = loadPsms.getStrippedColumnNames();
                    Dictionary<string, int> evidenceColumnKeyMap = loadEvidences.getStrippedColumnNames();
                    Dictionary<string, int> evidenceColumnNameMap = loadEvidences.getColumnNames();

                    // Column positions in msms.txt. As named, massDevH points to the Masses column
                    // and fragMassH to the Da deviation column; only the masses, intensities and
                    // Matches columns feed the fragment ions.
                    int msScanNumberH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Scan Number" }, true);
                    int msScanIndexH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Scan index" }, true);
                    int scanEventNumberH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Scan event number" }, true);
                    int evidenceIDH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Evidence ID" }, true);
                    int sequenceH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Sequence" }, true);
                    int modSeqH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Modifications" }, true);
                    int mzH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "m/z" }, true);
                    int precursorIntensityH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Precursor Intensity" }, true);
                    int chargeStateH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Charge" }, true);
                    int rawFileH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Raw File" }, true);
                    int rtH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Retention Time" }, true);
                    int scoreH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Score" }, true);
                    int pepH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "PEP" }, true);
                    int massH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Mass" }, true);
                    int matchesH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Matches" }, true);
                    int massDevH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Masses" }, true);
                    int fragMassH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Mass Deviations [Da]" }, true);
                    int intensitiesH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Intensities" }, true);
                    int reverseColIndex = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Reverse" }, true);
                    int psmIDH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Id" }, true);
                    int labelingStateH = Util.findKeyIndex(psmColumnKeyMap, new string[] { "Labeling State" }, true);

                    // The helper's buffered content is released once the positions are known; msms
                    // rows are read directly from msmsFile afterwards.
                    loadPsms.clear();

                    // Column positions in evidence.txt, applied to the evidence row held in
                    // msmsTokens.
                    int evidenceIDL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "id" }, true);
                    int msmsIDsL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "MS/MS IDs" }, true);
                    int isContaminantL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Contaminant", "Potential Contaminant" }, true);
                    int proteinIDsL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Protein Group IDs" }, true);
                    int intensityL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Intensity" }, true);
                    int modSeqL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Modified Sequence" }, true);
                    int calibratedRetTimeL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Calibrated Retention Time" }, true);
                    int calibRtStartL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Calibrated Retention Time Start" }, true);
                    int calibRtFinishL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Calibrated Retention Time Finish" }, true);
                    int retTimeCalibrationL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Retention Time Calibration" }, true);
                    int scoreL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Score" }, true);
                    int retLengthL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Retention Length" }, true);
                    int mzCalibrationL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Uncalibrated - Calibrated m/z [ppm]" }, true);
                    int uncalibMzError = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Uncalibrated mass error [ppm]" }, true);
                    int calMzErrorL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Mass Error [ppm]" }, true);
                    int resolutionL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Resolution" }, true);
                    int acetylL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Acetyl (K) Probabilities" }, true);
                    int oxidationL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Oxidation (M) Probabilities" }, true);
                    int phosphoL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Phospho (STY) Probabilities" }, true);
                    int proteinAccessionL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Proteins" }, true);
                    int leadingProteinL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Leading Proteins" }, true);
                    int proteinGrpIDsL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Protein group IDs" }, true);
                    int geneNamesL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Gene Names" }, true);
                    int proteinNameL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Protein Names", "fasta headers" }, true);
                    int modificationsL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Modifications" }, true);
                    // Every evidence column whose unstripped name contains Probabilities, with its
                    // position. Each key is later used both to find the modification in
                    // modificationNameMap and as the name of a separate evidence column holding
                    // the number of sites, so the code relies on the keys naming the modification
                    // itself.
                    Dictionary<string, int> variableModColNMap = Util.findPartialKeyIndices(evidenceColumnNameMap, "Probabilities");
                    int numIsotopicPeaksL = Util.findKeyIndex(evidenceColumnKeyMap, new string[] { "Number of isotopic peaks" }, true);

                    List<ModificationObject> modifications = getModLibrary();
                    // Case-insensitive map from each library modification's MAXQUANT source key to
                    // the modification. Entries without such source info are left out, and a
                    // repeated key keeps the last one.
                    Dictionary<string, ModificationObject> modificationNameMap = new Dictionary<string, ModificationObject>(StringComparer.OrdinalIgnoreCase);
                    foreach (ModificationObject modification in modifications)
                    {
                        ModificationSourceInfo sourceInfo = modification.getSourceInfo(ModificationSource.MAXQUANT);
                        if (sourceInfo != null)
                        {
                            modificationNameMap[sourceInfo.Key] = modification;
                        }
                    }
                    // Runs flagged Abort are left out, so their msms rows find no run and are
                    // skipped. A repeated SearchEngineFileName makes Add throw, and the general
                    // catch turns that into an invalid experiment.
                    foreach (LcRun run in exp)
                    {
                        if (!run.Abort)
                        {
                            runDictionary.Add(run.SearchEngineFileName, run);
                        }
                    }

                    string psmCurrentLine;
                    string msmsCurrentLine;

                    // Evidence ID of the evidence row currently held in msmsTokens; -1 means no
                    // row has been read yet.
                    int lastSeenId = -1;
                    // Despite its name, this holds the split fields of the current evidence row,
                    // not of an msms row.
                    string[] msmsTokens = new string[evidenceColumnKeyMap.Count];

                    // Counts the precursors created since the last full flush of pendingCache.
                    int itemIndex = 0;

                    // Modification keys already reported as missing from the library, so each one
                    // is logged once per load.
                    HashSet<String> knownMods = new HashSet<string>();

                    // 1-based count of every msms data row read, including rows for runs that are
                    // skipped; it becomes the PSM's SearchEngineMS2ID.
                    var psmEntryCounter = 0;

                    // The msms (PSM) file and the evidence file are read in parallel; both are ordered by evidence ID.
                    // For each PSM, evidence entries are skipped until the entry with the PSM's evidence ID is found.
                    // Reading stops when the msms file is exhausted or loading is aborted.
                    while ((psmCurrentLine = msmsFile.ReadLine()) != null && !aborted)
                    {
                        psmEntryCounter++;

                        string[] psmTokens = psmCurrentLine.Split(delimiter);

                        // A raw file with no run in runDictionary leaves lcRun null, and the row
                        // is ignored without touching the evidence reader.
                        string run = psmTokens[rawFileH];
                        LcRun lcRun = null;
                        var val = runDictionary.TryGetValue(run, out lcRun);

                        if (lcRun != null)
                        {
                            string psmSequence = string.Intern(psmTokens[sequenceH]);
                            // int.Parse throws on a non-numeric evidence ID, and the general catch
                            // then marks the experiment invalid.
                            int psmEvidenceID = int.Parse(psmTokens[evidenceIDH]);

                            // Consecutive PSMs of the same evidence reuse the held row; otherwise
                            // evidence rows are read forward until the ID matches. For evidence
                            // IDs 0,1,2,3 and PSMs pointing at 1,1,3, the reader stops at 1,
                            // reuses it, then reads 2 and stops at 3. An ID that is never found
                            // runs the reader to the end of the file, and the last row read stays
                            // in msmsTokens for this PSM and for later ones.
                            if (lastSeenId != psmEvidenceID)
                            {
                                while ((msmsCurrentLine = evidenceFile.ReadLine()) != null)
                                {
                                    msmsTokens = msmsCurrentLine.Split(delimiter);

                                    if (evidenceIDL >= 0 &&
                                        !string.IsNullOrEmpty(msmsTokens[evidenceIDL]) &&
                                        psmEvidenceID == int.Parse(msmsTokens[evidenceIDL])
                                        )
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        continue;

                                    }

                                }
                                lastSeenId = psmEvidenceID;
                            }

                            // Calibrated m/z
                            float calibratedMz = float.NaN;
                            EnvironmentVariables.Util.TrySafeParse(psmTokens[mzH], false, out calibratedMz);

                            float precursorIntensity = float.NaN;
                            EnvironmentVariables.Util.TrySafeParse(psmTokens[precursorIntensityH], false, out precursorIntensity);

                            int precursorCharge = 0;
                            // An unreadable charge becomes 1 instead of the 0 that int.TryParse
                            // leaves behind.
                            if (!int.TryParse(psmTokens[chargeStateH], out precursorCharge))
                            {
                                precursorCharge = 1;
                            }

                            double psmScore = double.NaN;
                            EnvironmentVariables.Util.TrySafeParse(psmTokens[scoreH], false, out psmScore);

                            float psmPEP = float.NaN;
                            EnvironmentVariables.Util.TrySafeParse(psmTokens[pepH], false, out psmPEP);

                            float precursorMass = float.NaN;
                            EnvironmentVariables.Util.TrySafeParse(psmTokens[massH], false, out precursorMass);

                            string psmMatches = psmTokens[matchesH];
                            string masses_for_set = psmTokens[massDevH];
                            string fragMassDev = psmTokens[fragMassH];
                            string intensities = psmTokens[intensitiesH];

                            // A missing column leaves -1, but a present column with unreadable
                            // text gives 0, because int.TryParse writes 0 on failure.
                            int msScanNumber = -1;
                            if (msScanNumberH >= 0)
                            {
                                int.TryParse(psmTokens[msScanNumberH], out msScanNumber);
                            }
                            int msScanIndex = -1;
                            if (msScanIndexH >= 0)
                            {
                                int.TryParse(psmTokens[msScanIndexH], out msScanIndex);
                            }

                            int scanEventNumber = -1;
                            if (scanEventNumberH >= 0)
                            {
                                int.TryParse(psmTokens[scanEventNumberH], out scanEventNumber);
                            }

                            // Labeling state 0 is used for an absent, empty or unreadable column;
                            // the state selects the channel the PSM joins.
                            short labelingState = 0;
                            if (labelingStateH >= 0 && !string.IsNullOrEmpty(psmTokens[labelingStateH]))
                            {
                                short.TryParse(psmTokens[labelingStateH], out labelingState);
                            }
                            // Decoy and contaminant flags are true only for an exact plus sign;
                            // the first comes from the msms row, the second from the matched
                            // evidence row.
                            bool isDecoy = psmTokens[reverseColIndex] == "+";

                            bool isContaminant = msmsTokens[isContaminantL].Equals("+");

                            float msmsIntensity = float.NaN;
                            // Evidence values are read only when their column exists and the field
                            // is non-empty.
                            if (intensityL > 0 && !string.IsNullOrEmpty(msmsTokens[intensityL]))
                            {
                                EnvironmentVariables.Util.TrySafeParse(msmsTokens[intensityL], false, out msmsIntensity);
                            }
                            float retTime = float.NaN;
                            if (calibratedRetTimeL >= 0 && !string.IsNullOrEmpty(msmsTokens[calibratedRetTimeL]))
                            {
                                EnvironmentVariables.Util.TrySafeParse(msmsTokens[calibratedRetTimeL], false, out retTime);
                            }
                            float retTimeStart = float.NaN;
                            if (calibRtStartL >= 0 && !string.IsNullOrEmpty(msmsTokens[calibRtStartL]))
                            {
                                EnvironmentVariables.Util.TrySafeParse(msmsTokens[calibRtStartL], false, out retTimeStart);
                            }
                            float retTimeFinish = float.NaN;
                            if (calibRtFinishL >= 0 && !string.IsNullOrEmpty(msmsTokens[calibRtFinishL]))
                            {
                                EnvironmentVariables.Util.TrySafeParse(msmsTokens[calibRtFinishL], false, out retTimeFinish);
                            }
                            double retTimeCalib = double.NaN;
                            if (scoreL >= 0 && !string.IsNullOrEmpty(msmsTokens[scoreL]))
                            {
                                EnvironmentVariables.Util.TrySafeParse(msmsTokens[scoreL], false, out retTimeCalib);
                            }
                            float msmsMassDev = float.NaN;
                            if (calMzErrorL >= 0 && !string.IsNullOrEmpty(msmsTokens[calMzErrorL]))
                            {
                                EnvironmentVariables.Util.TrySafeParse(msmsTokens[calMzErrorL], false, out msmsMassDev);
                            }

                            // Retention length is read only when the evidence mass error above was
                            // read as a number. Otherwise it stays NaN, and that NaN becomes a new
                            // precursor's RetentionLength.
                            double retLength = double.NaN;
                            if (retLengthL >= 0 && !string.IsNullOrEmpty(msmsTokens[retLengthL])
                                && !double.IsNaN(msmsMassDev))
                            {
                                EnvironmentVariables.Util.TrySafeParse(msmsTokens[retLengthL], false, out retLength);
                            }

                            float resolution = float.NaN;
                            if (resolutionL >= 0 && !string.IsNullOrEmpty(msmsTokens[resolutionL]))
                            {
                                EnvironmentVariables.Util.TrySafeParse(msmsTokens[resolutionL], false, out resolution);
                            }

                            // Defaults to 0 and is later narrowed to short for NumIsotopicPeaks.
                            int numIsotopicPeaks = 0;
                            if (numIsotopicPeaksL >= 0 && !string.IsNullOrEmpty(msmsTokens[numIsotopicPeaksL]))
                            {
                                int.TryParse(msmsTokens[numIsotopicPeaksL], out numIsotopicPeaks);
                            }


                            float calibrationDif = float.NaN;
                            if (mzCalibrationL >= 0 && !string.IsNullOrEmpty(msmsTokens[mzCalibrationL]))
                            {
                                EnvironmentVariables.Util.TrySafeParse(msmsTokens[mzCalibrationL], false, out calibrationDif);
                            }

                            float rtCalibrationDif = float.NaN;
                            if (retTimeCalibrationL >= 0 && !string.IsNullOrEmpty(msmsTokens[retTimeCalibrationL]))
                            {
                                EnvironmentVariables.Util.TrySafeParse(msmsTokens[retTimeCalibrationL], false, out rtCalibrationDif);
                            }

                            float uncalibMassError = float.NaN;
                            if (uncalibMzError >= 0 && !string.IsNullOrEmpty(msmsTokens[uncalibMzError]))
                            {
                                EnvironmentVariables.Util.TrySafeParse(msmsTokens[uncalibMzError], false, out uncalibMassError);
                            }


                            // Site-probability texts stay empty when their column is missing.
                            // Interning lets equal texts across many rows share one string
                            // instance.
                            string oxidationMods = "";
                            if (oxidationL >= 0 && !string.IsNullOrEmpty(msmsTokens[oxidationL]))
                            {
                                oxidationMods = string.Intern(msmsTokens[oxidationL]);
                            }
                            string acetylMods = "";
                            if (acetylL >= 0 && !string.IsNullOrEmpty(msmsTokens[acetylL]))
                            {
                                acetylMods = string.Intern(msmsTokens[acetylL]);
                            }
                            string phosphoMods = "";
                            if (phosphoL >= 0 && !string.IsNullOrEmpty(msmsTokens[phosphoL]))
                            {
                                phosphoMods = string.Intern(msmsTokens[phosphoL]);
                            }
                            string proteinAccessions = "";
                            if (proteinAccessionL >= 0 && !string.IsNullOrEmpty(msmsTokens[proteinAccessionL]))
                            {
                                proteinAccessions = string.Intern(msmsTokens[proteinAccessionL]);
                            }
                            // Leading accessions and descriptions are built from the evidence
                            // row's protein group IDs. Each ID found in proteins contributes its
                            // AccessionId and ProteinDesc, with any PROTEIN_GROUP_SEPARATOR inside
                            // replaced by a space, and entries are joined with that separator. The
                            // separator follows every found entry except the one at the last list
                            // position, so IDs 4;9 with 9 unknown give protein 4's accession
                            // followed by a separator.
                            string proteinIds = "";
                            StringBuilder leadingProteinAccessions = new StringBuilder();
                            StringBuilder proteinDescriptions = new StringBuilder();
                            if (proteinGrpIDsL >= 0 && !string.IsNullOrEmpty(msmsTokens[proteinGrpIDsL]))
                            {
                                proteinIds = string.Intern(msmsTokens[proteinGrpIDsL]);
                                string[] proteinGroupIds = proteinIds.Split(';');
                                for (int i = 0; i < proteinGroupIds.Length; i++)
                                {
                                    Protein protein;
                                    if (proteins.TryGetValue(proteinGroupIds[i],
                                        out protein))
                                    {
                                        if (i == proteinGroupIds.Length - 1)
                                        {
                                            leadingProteinAccessions.Append(
                                                protein.AccessionId.Replace(ParserUtil.PROTEIN_GROUP_SEPARATOR, ' ')
                                            );
                                            proteinDescriptions.Append(
                                                protein.ProteinDesc.Replace(ParserUtil.PROTEIN_GROUP_SEPARATOR, ' ')
                                            );
                                        }
                                        else
                                        {
                                            leadingProteinAccessions.Append(
                                                protein.AccessionId.Replace(ParserUtil.PROTEIN_GROUP_SEPARATOR, ' ')
                                                ).Append(ParserUtil.PROTEIN_GROUP_SEPARATOR);
                                            proteinDescriptions.Append(
                                                protein.ProteinDesc.Replace(ParserUtil.PROTEIN_GROUP_SEPARATOR, ' ')
                                                ).Append(ParserUtil.PROTEIN_GROUP_SEPARATOR);
                                        }
                                    }
                                }
                            }

                            // Protein name, leading protein and gene name are copied from evidence
                            // as text and are empty when absent.
                            string proteinName = "";
                            if (proteinNameL >= 0 && !string.IsNullOrEmpty(msmsTokens[proteinNameL]))
                            {
                                proteinName = string.Intern(msmsTokens[proteinNameL]);
                            }
                            string leadingProtein = "";
                            if (leadingProteinL >= 0 && !string.IsNullOrEmpty(msmsTokens[leadingProteinL]))
                            {
                                leadingProtein = string.Intern(msmsTokens[leadingProteinL]);
                            }
                            string geneName = "";
                            if (geneNamesL >= 0 && !string.IsNullOrEmpty(msmsTokens[geneNamesL]))
                            {
                                geneName = string.Intern(msmsTokens[geneNamesL]);
                            }

                            // Collects the evidence row's modification names, split on commas,
                            // that also appear in the run's MainSearchVariableModifications from
                            // summary.txt. A value equal to unmodified in any letter case leaves
                            // the list empty. Names must match that set exactly, so A,B against a
                            // set holding only A keeps just A.
                            List<string> psmVariableModifications = new List<string>();
                            if (modificationsL >= 0 && !msmsTokens[modificationsL].Equals("unmodified", StringComparison.OrdinalIgnoreCase))
                            {
                                //All modifications CURRENTLY USED in search and found in EVIDENCE FILE by definition represent VariableModifications 
                                // as we drop site information.

                                string modificationsString = string.Intern(msmsTokens[modificationsL]);
                                string[] mods = modificationsString.Split(',');
                                foreach (var mod in mods)
                                {
                                    if (lcRun.MainSearchVariableModifications.Contains(mod))
                                    {
                                        psmVariableModifications.Add(string.Intern(mod));
                                    }
                                }
                            }

                            // SearchEngineMS1ID links the PSM to its evidence row, and
                            // SearchEngineMS2ID to its position in msms.txt.
                            MS2Spectra psm = new MS2Spectra();
                            psm.SearchEngineMS1ID = psmEvidenceID;
                            psm.SearchEngineMS2ID = psmEntryCounter;

                            // With isAbSciex, the stored scan number is Scan Number minus Scan
                            // index minus 1, so 1200 and 45 give 1154, and the scan event is kept.
                            // If either value is negative, nothing is set. Otherwise Scan Number
                            // is used as is, including -1 or 0 from the parsing rules above.
                            if (isAbSciex)
                            {
                                if (msScanNumber >= 0 && msScanIndex >= 0)
                                {
                                    psm.Ms2ScanNumber = msScanNumber - msScanIndex - 1;
                                    psm.ScanEvent = scanEventNumber;
                                }
                            }
                            else
                            {
                                psm.Ms2ScanNumber = msScanNumber;
                            }

                            psm.ProbabilisticScore = psmPEP;
                            psm.CalibratedMz = calibratedMz;
                            psm.CalibratedMassErrorPPM = msmsMassDev;
                            psm.NumIsotopicPeaks = (short)numIsotopicPeaks;
                            psm.UncalibratedMassErrorPPM = uncalibMassError;
                            psm.MzCalibrationDifference = calibrationDif;
                            psm.RtCalibrationDifference = rtCalibrationDif;
                            psm.PrecursorIntensity = precursorIntensity;

                            // The msms score is narrowed from double to float.
                            psm.DiscreteScore = (float)psmScore;
                            psm.Ms1Quantity = msmsIntensity;
                            psm.MS1ApexRT = retTime;
                            psm.MS1StartRT = retTimeStart;
                            psm.MS1EndRT = retTimeFinish;
                            psm.isDecoy = isDecoy;

                            // Masses and intensities are semicolon lists parallel to the Matches
                            // labels. An entry that cannot be parsed becomes NaN, and ions at such
                            // positions are dropped below.
                            string[] masses = masses_for_set.Split(';');
                            string[] intensityTokens = intensities.Split(';');
                            float[] massesArr = new float[masses.Length];
                            for (int i = 0; i < masses.Length; i++)
                            {
                                float conversionTarget;
                                if (!EnvironmentVariables.Util.TrySafeParse(masses[i], false, out conversionTarget))
                                {
                                    conversionTarget = float.NaN;
                                }
                                massesArr[i] = conversionTarget;
                            }
                            float[] intensityArr = new float[intensityTokens.Length];
                            for (int i = 0; i < intensityTokens.Length; i++)
                            {
                                float conversionTarget;
                                if (!EnvironmentVariables.Util.TrySafeParse(intensityTokens[i], false, out conversionTarget))
                                {
                                    conversionTarget = float.NaN;
                                }
                                intensityArr[i] = conversionTarget;
                            }

                            // The key joins the evidence modified sequence and the charge, so
                            // sequence S with charge 2 gives S.2. Within a run, PSMs share a
                            // precursor when both parts match, and they differ only in the label
                            // channel they join.
                            string psmModSeq = string.Intern(msmsTokens[modSeqL]);
                            string psmSequenceAndChargeKey = psmModSeq + "." + precursorCharge;
                            Precursor tempPrecursor = lcRun.findPrecursor(psmSequenceAndChargeKey);

                            FragmentGroup chan = null;
                            // Known precursor: the PSM joins the channel for its labeling state,
                            // created on demand. Protein texts, site probabilities and
                            // modification positions were set when the precursor was created and
                            // are not updated from this row.
                            if (tempPrecursor != null)
                            {
                                chan = tempPrecursor.findChannel(labelingState);

                                if (chan == null)
                                {
                                    chan = new FragmentGroup(tempPrecursor.PrecursorMeta.getChannelMeta(labelingState, true));
                                    tempPrecursor.addChannel(chan);
                                }

                                chan.addPSM(psm);
                            }
                            else
                            {
                                // The metadata comes from the experiment by modified sequence,
                                // charge and key, so it may already carry modification
                                // information; the evidence-based parsing further down runs only
                                // when it does not.
                                PrecursorMetaContainer precursorMeta
                                    = exp.getPrecursorMeta(
                                        psmModSeq, (byte)precursorCharge, psmSequenceAndChargeKey);
                                tempPrecursor = new Precursor(precursorMeta);

                                List<Precursor> precursorList = null;
                                // itemIndex counts this new precursor toward the global flush.
                                itemIndex++;
                                if (!pendingCache.TryGetValue(lcRun, out precursorList))
                                {
                                    precursorList = new List<Precursor>();
                                    pendingCache.Add(lcRun, precursorList);
                                }
                                // A run's list holding more than 3000 precursors is passed to
                                // cachePrecursors before the new one is added. Without
                                // exp.doCaching that call does nothing, so the list keeps growing
                                // until the forced flush at the end.
                                if (precursorList.Count > 3000)
                                {
                                    cachePrecursors(exp.doCaching, false, ref precursorList);
                                }

                                // cachingInitialCapacity is the larger of 150000 and 1000 per run,
                                // so 40 runs give 150000 and 300 runs give 300000. Once more new
                                // precursors than that exist, every pending list is offered to
                                // cachePrecursors and the counter restarts, even when caching is
                                // off and nothing was flushed.
                                if (itemIndex > cachingInitialCapacity)
                                {
                                    List<List<Precursor>> lists = pendingCache.Values.ToList();
                                    for (int i = 0; i < lists.Count; i++)
                                    {
                                        List<Precursor> list = lists[i];
                                        cachePrecursors(exp.doCaching, false, ref list);
                                    }
                                    itemIndex = 0;
                                }

                                // The new precursor joins the list after any flush, so it is
                                // cached in a later batch.
                                precursorList.Add(tempPrecursor);

                                // A new precursor gets one channel for this PSM's labeling state,
                                // and its protein texts come from this first evidence row.
                                chan = new FragmentGroup(tempPrecursor.PrecursorMeta.getChannelMeta(labelingState, true));
                                tempPrecursor.PrecursorMeta.StrippedSequence = psmSequence;
                                tempPrecursor.PrecursorMeta.MQEvidenceFileBasedProteinId = string.Intern(leadingProtein);
                                tempPrecursor.PrecursorMeta.SEAnnotatedLeadingProteinIds = string.Intern(leadingProteinAccessions.ToString());
                                tempPrecursor.PrecursorMeta.SEAnnotatedAllProteinIds = string.Intern(proteinAccessions);
                                tempPrecursor.PrecursorMeta.SEAnnotatedProteinDescription = proteinDescriptions.ToString();
                                tempPrecursor.RetentionLength = (float)retLength;
                                chan.addPSM(psm);
                                tempPrecursor.addChannel(chan);

                                // Registered with the run only after its first channel and protein
                                // texts are set.
                                lcRun.addPrecursor(tempPrecursor);

                                // Set modification probabilities
                                if (oxidationL >= 0)
                                {
                                    tempPrecursor.addSiteMod(string.Intern("Oxidation (M) Probabilities"), string.Intern(oxidationMods));
                                }
                                if (phosphoL >= 0)
                                {
                                    tempPrecursor.addSiteMod(string.Intern("Phospho (STYP) Probabilities"), string.Intern(phosphoMods));
                                }
                                if (acetylL >= 0)
                                {
                                    tempPrecursor.addSiteMod(string.Intern("Acetyl (K) Probabilities"), string.Intern(acetylMods));
                                }
                                // ultraDeep is never set to true in this method, so the invalidity
                                // test below depends only on the modified sequence.
                                bool ultraDeep = false;

                                // If no meta info is available then use evidence information to get modification information
                                if (!tempPrecursor.PrecursorMeta.HasModificationInformation)
                                {
                                    // Each Probabilities column is handled in turn, and a key with
                                    // no library modification is logged once. If that column's
                                    // evidence text is non-empty, the meta is marked invalid and
                                    // exp.invalidPrecursorCount rises, once per such column, so
                                    // one precursor can be counted twice.
                                    foreach (var entry in variableModColNMap)
                                    {
                                        string key = entry.Key;
                                        ModificationObject mod;
                                        if (!modificationNameMap.TryGetValue(key, out mod) && !knownMods.Contains(key))
                                        {
                                            knownMods.Add(key);
                                            MessageLoggerNS.MessageLogger.getInstance().logLine(
                                                "Modification " + key.ToUpper() +
                                                " not found in current modifications library. All precursors with this modification will be ignored. Please, update modifications in settings.",
                                                ErrorLevel.ERROR, MessageType.GENERIC, null, lcRun.getParent().getMessageChannel());
                                        }
                                        string modValue = msmsTokens[entry.Value];
                                        if (modValue != "")
                                        {
                                            if (mod == null)
                                            {
                                                tempPrecursor.PrecursorMeta.IsMetaInvalid = mod == null;
                                                exp.invalidPrecursorCount++;
                                            }
                                            // The site count comes from the evidence column whose
                                            // name equals the key; if it is not an integer, no
                                            // positions are recorded for this modification.
                                            int modIndex = Util.findKeyIndex(evidenceColumnNameMap, new string[] { key }, false);
                                            int nModifications;
                                            if (int.TryParse(msmsTokens[modIndex], out nModifications))
                                            {
                                                // Parses texts such as AM(0.75)SM(0.25)K, where each
                                                // bracket holds the probability for the residue
                                                // before it. Subtracting the length of all earlier
                                                // brackets turns a bracket's index into a 1-based
                                                // residue position. The first bracket, at index 2,
                                                // gives position 2; the second, at index 10 after 6
                                                // bracket characters, gives position 4. Positions
                                                // are then grouped by probability value.
                                                int nextParStart = modValue.IndexOf('(', 0);
                                                int modInfoLength = 0;
                                                Dictionary<double, List<int>> siteMap = new Dictionary<double, List<int>>();
                                                List<double> siteProbabilities = new List<double>();

                                                while (nextParStart >= 0)
                                                {
                                                    int actualPos = nextParStart - modInfoLength;

                                                    int nextParEnd = modValue.IndexOf(')', nextParStart + 1);
                                                    double probability = EnvironmentVariables.Util.SafeParse(modValue.Substring(
                                                        nextParStart + 1,
                                                        nextParEnd - (nextParStart + 1)));

                                                    modInfoLength += (nextParEnd - nextParStart + 1);
                                                    nextParStart = modValue.IndexOf('(', nextParStart + 1);

                                                    List<int> siteList;
                                                    if (siteMap.TryGetValue(probability, out siteList))
                                                    {
                                                        siteList.Add(actualPos);
                                                    }
                                                    else
                                                    {
                                                        siteList = new List<int> { actualPos };
                                                        siteMap[probability] = siteList;
                                                    }
                                                }

                                                // Probabilities are ordered from highest to lowest,
                                                // and the first nModifications positions in that
                                                // order are kept; with a count of 1 in the text
                                                // above, only position 2 is added. Positions sharing
                                                // one probability are taken in text order, so a tie
                                                // at the cut keeps the earlier ones.
                                                siteProbabilities = siteMap.Keys.ToList();
                                                siteProbabilities.Sort();
                                                siteProbabilities.Reverse();

                                                for (int i = 0, pos = 0/*iterate pos across modValue string*/;
                                                    i < siteProbabilities.Count && pos < nModifications;
                                                    i++)
                                                {
                                                    var localPositions = siteMap[siteProbabilities[i]];
                                                    for (int j = 0; j < localPositions.Count && pos < nModifications; pos++, j++)
                                                    {
                                                        //the EvidenceFile counts the Positions starting from 1 (True!), 
                                                        //whereas the SitesModMap counts them starting with 0
                                                        tempPrecursor.addVariableModPositionInfo(mod, localPositions[j]);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Modifications from the evidence Modifications field whose
                                    // lowercased name is not a Probabilities key are added without
                                    // a position.
                                    foreach (var modification in psmVariableModifications)
                                    {
                                        if (!variableModColNMap.ContainsKey(modification.ToLower()))
                                        {
                                            //Since all MOFs not listed in the Evidence File cases are unkown, it follows, 
                                            // that this case will never be executed (so far).
                                            tempPrecursor.addSpecificModification(modification);
                                        }
                                    }
                                    // Marking the meta as holding modification information makes
                                    // this block skip it if the experiment hands the same meta out
                                    // again.
                                    tempPrecursor.PrecursorMeta.HasModificationInformation = true;
                                    // Any modified sequence containing an opening bracket is
                                    // marked meta-invalid here, whatever the parsing above found.
                                    if (psmModSeq.Contains("(") && !ultraDeep)
                                    {
                                        tempPrecursor.PrecursorMeta.IsMetaInvalid = true;
                                    }
                                }
                            }
                            // Invalidity only accumulates: this runs for every PSM, on new and
                            // existing precursors, and a precursor once invalid stays invalid.
                            tempPrecursor.Invalid = tempPrecursor.Invalid || tempPrecursor.PrecursorMeta.IsMetaInvalid;

                            //Ion start
                            string[] tokensMasses = psmMatches.Split(';');

                            for (int i = 0; i < tokensMasses.Length && i < massesArr.Length && i < intensityArr.Length; i++)
                            {
                                if (!float.IsNaN(intensityArr[i]) && !float.IsNaN(massesArr[i]))
                                {
                                    string fragType = string.Intern(tokensMasses[i]);

                                    FragmentIon ion = new FragmentIon();
                                    ion.MeasuredMZ = massesArr[i];
                                    ion.Intensity = intensityArr[i];

                                    string fragTypeMetaId;
                                    //For unknown reasons this string appears multiple times in the evidence files with different properties,
                                    // e.g. -(H(2)O(1)).
                                    if (!knownFragmentTypes.TryGetValue(fragType, out fragTypeMetaId))
                                    {
                                        //Reorganize fragment type tag ids.  Note that this step mutates the string values of the new targets.
                                        fragmentAnnotator.annotateFragmentIon(ion, tempPrecursor, fragType);
                                        // The metadata id produced by the annotator is remembered
                                        // for this label text.
                                        knownFragmentTypes[fragType] = ion.Meta.Id;
                                    }
                                    else
                                    {
                                        // Repeated label: the ion takes the MetaKey of the
                                        // remembered metadata. Immonium types are marked invalid
                                        // and counted in the static
                                        // FragmentIon.invalidFragmentIonTypeCount.
                                        FragmentMeta fragmentMeta;
                                        if (FragmentIon.fragmentMetaDictionary.TryGetValue(
                                            fragTypeMetaId, out fragmentMeta))
                                        {
                                            ion.MetaKey = fragmentMeta.MetaKey;
                                            if (fragmentMeta.Type == FragLib.TransferObjects.IonTypes.IMMONIUM)
                                            {
                                                ion.Invalid = true;
                                                FragmentIon.invalidFragmentIonTypeCount++;
                                            }
                                        }
                                        else
                                        {
                                            // When the remembered id has no metadata entry, the
                                            // ion is still added without a MetaKey, and only a
                                            // debug line is logged.
                                            MessageLoggerNS.MessageLogger.getInstance().logLine("Missing fragment meta in maxquant lookup table", ErrorLevel.DEBUG, MessageType.GENERIC, null, exp.getMessageChannel());
                                        }
                                    }

                                    psm.addFragment(ion);
                                }

                            }

                            // Set on every PSM, so the last evidence row seen for a precursor
                            // decides its contaminant flag, and the channel's mass comes from the
                            // last msms Mass value for that channel.
                            tempPrecursor.PrecursorMeta.IsContaminant = isContaminant;
                            chan.Meta.Mass = precursorMass;
                        }
                    }
                    // Forced flush: every run's remaining precursors are passed to the cache even
                    // when exp.doCaching is false, and also after an abort.
                    foreach (KeyValuePair<LcRun, List<Precursor>> entry in pendingCache)
                    {
                        List<Precursor> precursorList = entry.Value;
                        cachePrecursors(exp.doCaching, true, ref precursorList);
                    }
                    // The readers are closed here and again in finally; closing a StreamReader
                    // that is already closed has no effect.
                    msmsFile.Close();
                    evidenceFile.Close();
                    // loadEvidences is cleared here; loadPsms was cleared right after its column
                    // positions were taken.
                    loadEvidences.clear();
              
                    return;
                }
            }
            catch (System.IO.IOException exc)
            {
                // An I/O problem logs its own message. Other exceptions, such as a bad number or a
                // row with fewer fields than a column index, log a generic message with the
                // exception attached. Both mark exp invalid and are not rethrown.
                exp.Valid = false;
                MessageLoggerNS.MessageLogger.getInstance().logLine(exc.Message, ErrorLevel.ERROR, MessageType.CONSOLE);
                return;
            }
            catch (Exception exc)
            {
                exp.Valid = false;
                MessageLoggerNS.MessageLogger.getInstance().logLine("Experiment loading failed. You might be using an unsupported MaxQuant version. Please contact Fensatix.", ErrorLevel.ERROR, MessageType.CONSOLE, exc);
                return;
            }
            finally
            {
                // Runs after the return in the try and after either catch, so a failed load still
                // releases the two readers it opened.
                if (msmsFile != null)
                {
                    msmsFile.Close();
                }
                if (evidenceFile != null)
                {
                    evidenceFile.Close();
                }
            }
        }

        /// <summary>
        /// Hands a batch of precursors to their run's cache and empties the list. Nothing happens
        /// when the list is empty, or when neither force nor doCaching is set. The run is taken
        /// from the first precursor's parent, which fits because pendingCache keeps one list per
        /// run. Any exception is rethrown to the caller.
        /// </summary>
        private void cachePrecursors(bool doCaching, bool force, ref List<Genesis.TransferObjects.Precursor> precursorList)
        {
            if (force || doCaching)
            {
                if (precursorList.Count > 0)
                {
                    try
                    {
                        precursorList[0].getParent().toCache(true, false, precursorList);
                        // Clearing the list also empties the same list object stored in
                        // pendingCache, so no precursor is cached twice.
                        precursorList.Clear();
                    }
                    catch (Exception e)
                    {
                        Console.Write("");
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the Filtered peaks value of every row that holds an integer, grouped by raw
        /// file in row order, and stores each group on the run whose RawFileName matches. Rows with
        /// other values are skipped, and runs without rows keep their previous filteredPeakCounts.
        /// Only the raw file and filtered peaks columns feed the result.
        /// </summary>
        private void loadScansFile(LoadDelimitedFile loadMs2Scans, Genesis.TransferObjects.Experiment exp)
        {
            //From msms.txt:
            /*
             Ion injection time
             Raw file
             Filtered peaks
             Mass analyzer
             Scan event number
             MS scan index
             
            */

            var filteredPeaksMap = new Dictionary<string, List<int>>();

            Dictionary<string, int> columnKeyMap = loadMs2Scans.getStrippedColumnNames();
            List<string[]> items = loadMs2Scans.getRowData();
            int injectionTimeH = Util.findKeyIndex(columnKeyMap, new string[] { "Ion injection time" }, true );            
            int rawFileH = Util.findKeyIndex(columnKeyMap, new string[] { "Raw file" }, true);
            int filteredPeaksH = Util.findKeyIndex(columnKeyMap, new string[] { "Filtered peaks" }, true);
            int massAnalyzerH = Util.findKeyIndex(columnKeyMap, new string[] { "Mass analyzer" }, true); 
            int scanEventNumberH = Util.findKeyIndex(columnKeyMap, new string[] { "Scan event number" }, true);
            int MSScanIndexH = Util.findKeyIndex(columnKeyMap, new string[] { "MS scan index" }, true);
            // Enumerable.Count is evaluated on each pass. The abort flag ends the scan early, and
            // the runs then receive the rows read so far.
            for (int i = 0; i < Enumerable.Count(items) && !aborted; i++)
            {
                var runFile = items[i][rawFileH];
                var filteredPeaks = items[i][filteredPeaksH];
                int filteredPeaksInt;
                if (int.TryParse(filteredPeaks, out filteredPeaksInt))
                {
                    List<int> filteredPeakList;
                    if (filteredPeaksMap.TryGetValue(runFile, out filteredPeakList))
                    {
                        filteredPeakList.Add(filteredPeaksInt);
                    }
                    else
                    {
                        filteredPeakList = new List<int> { filteredPeaksInt };
                        filteredPeaksMap.Add(runFile, filteredPeakList);
                    }
                }
            }
            foreach (LcRun run in exp)
            {
                if (filteredPeaksMap.ContainsKey(run.RawFileName))
                {
                    run.filteredPeakCounts = filteredPeaksMap[run.RawFileName];
                }
            }
        }

        /// <summary>
        /// Reads search settings from the parameters rows, then creates one LcRun per raw file from
        /// the summary rows, adds each to runDictionary and calls OnRunAdded, reporting progress
        /// along the way. Parameters-file settings are the same for every run, while summary values
        /// are per run. A dependent search throws DependentSearchException after its run was added;
        /// both loaders are cleared only when loading finishes normally.
        /// </summary>
        private void loadRuns(LoadDelimitedFile loadParameterFile, LoadDelimitedFile loadSummaryFile, bool extendedLoading = false)
        {

            // Load column header string indices into collection
            Dictionary<string, int> columnKeyMap = loadSummaryFile.getStrippedColumnNames();

            // Load row items into collection
            List<string[]> items = loadSummaryFile.getRowData();

            Dictionary<string, int> paramColMap = loadParameterFile.getStrippedColumnNames();
            List<string[]> paramItems = loadParameterFile.getRowData();

            //Summary parameters file
            int runKeyIndex = Util.findKeyIndex(columnKeyMap, new string[] { "Raw File" }, true);
            int instrumentKeyIndex = Util.findKeyIndex(columnKeyMap, new string[] { "Instrument" }, true);
            int proteaseKeyIndex = Util.findKeyIndex(columnKeyMap, new string[] { "Protease", "Enzyme" }, true);
            int enzymeModeKeyIndex = Util.findKeyIndex(columnKeyMap, new string[] { "Enzyme mode" }, true);
            int variableModificationsKeyIndex = Util.findKeyIndex(columnKeyMap, new string[] { "Variable modifications" }, true);
            int variableModfificationsFirstKeyIndex = Util.findKeyIndex(columnKeyMap, new string[] { "Variable modifications first search" }, true);
            int multiplicityKeyIndex = Util.findKeyIndex(columnKeyMap, new string[] { "Multiplicity" }, true);
            int maxMissedCleavagesKeyIndex = Util.findKeyIndex(columnKeyMap, new string[] { "Max. missed cleavages" }, true);
            int msCountIndex = Util.findKeyIndex(columnKeyMap, new string[] { "MS" }, true);
            int msmsCountIndex = Util.findKeyIndex(columnKeyMap, new string[] { "MS/MS" }, true);
            int msmsSubmittedIndex = Util.findKeyIndex(columnKeyMap, new string[] { "MS/MS submitted" }, true);
            int msmsPrecursorIdentifiedIndex = Util.findKeyIndex(columnKeyMap, new string[] { "MS/MS identified [%]" }, true);
            int massStdDeviationIndex = Util.findKeyIndex(columnKeyMap, new string[] { "Mass standard deviation" }, true);

            //Search parameters parameters file
            int fixedModificationsKeyIndex = Util.findKeyIndex(paramColMap, new string[] { "Fixed modifications" }, true);
            int peptideFDRKeyIndex = Util.findKeyIndex(paramColMap, new string[] { "Peptide FDR" }, true);
            int proteinFDRKeyIndex = Util.findKeyIndex(paramColMap, new string[] { "Protein FDR" }, true);
            int fastaKeyIndex = Util.findKeyIndex(paramColMap, new string[] { "Fasta file" }, true);
            int dependentPeptidesIndex = Util.findKeyIndex(paramColMap, new string[] { "Find dependent peptides" }, true);
            int minPepLengthKeyIndex = Util.findKeyIndex(paramColMap, new string[] { "Min. peptide Length" }, true);
            int contaminantsKeyindex = Util.findKeyIndex(paramColMap, new string[] { "Include contaminants" }, true);

            //Common parameters
            List<string> commonFixedMods = new List<string>();
            string fastaMap = string.Empty;
            {
                bool contaminants = true;
                bool dependentSearch = false;

                // Load additional parameters with environment-specific column headers
                {
                    string fixedModification;

                    // Fixed modifications from every parameters row are split on semicolons,
                    // lowercased and accumulated, skipping empty parts. The FASTA file, minimum
                    // length, contaminants and dependent-search values are overwritten per row, so
                    // the last row wins.
                    for (int r = 0; r < paramItems.Count && !aborted; r++)
                    {
                        string[] row = paramItems[r];
                        fixedModification = row[fixedModificationsKeyIndex];
                        string[] commonModDelimter = { ";" };
                        string[] fixMod = fixedModification.Split(commonModDelimter, StringSplitOptions.None);
                        if (fixMod.Length > 0)
                        {
                            foreach (string f in fixMod)
                            {
                                if (!f.Equals("") && !f.Equals(string.Empty))
                                {
                                    commonFixedMods.Add(f.ToLower());
                                }
                            }
                        }

                        fastaMap = row[fastaKeyIndex];
                        // int.TryParse writes 0 for unreadable text, so the minimum peptide length
                        // then becomes 0 rather than keeping its previous value.
                        int.TryParse(row[minPepLengthKeyIndex], out defaultMinPeptideLength);

                        if (contaminantsKeyindex >= 0)
                        {
                            // bool.TryParse accepts only true or false, in any letter case;
                            // anything else writes false, which turns contaminants off.
                            bool.TryParse(row[contaminantsKeyindex], out contaminants);
                        }
                        if (dependentPeptidesIndex >= 0)
                        {
                            bool.TryParse(row[dependentPeptidesIndex], out dependentSearch);
                        }
                    }
                }

                {
                    string rawFile;
                    string protease;
                    int index = 0;
                    // Progress is reported every max(10, rows/100) rows: 50 rows report at 10, 20,
                    // 30, 40 and 50, and 5000 rows every 50. The Total row and rejected rows count
                    // toward the index too.
                    int totalCount = Math.Max(10, Enumerable.Count(items) / 100);
                    for (int i = 0; i < Enumerable.Count(items) && !aborted; i++)
                    {
                        rawFile = items[i][runKeyIndex];

                        protease = items[i][proteaseKeyIndex];

                        string enzymeMode = string.Empty;
                        if (enzymeModeKeyIndex >= 0)
                        {
                            enzymeMode = items[i][enzymeModeKeyIndex];
                            Util.getStrippedString(ref enzymeMode);
                        }
                        // The non-specific mode constant is stripped by the same helper on every
                        // row, so both sides of the comparison below have the same form;
                        // NO_ENZYME_MODE is compared as written.
                        Util.getStrippedString(ref NON_SPECIFIC_ENZYME_MODE);



                        // A row is accepted when it is not the Total row and it either names a
                        // protease or has the unspecific or none enzyme mode. Without an
                        // enzyme-mode column, a protease is required.
                        if (!rawFile.Equals(SUMMARY_TOTAL_KEY))
                        {
                            // Ignore empty enzyme, find if there is any enzyme mode
                            // specified, because users might not still specify a protease
                            //  name for non-specific and none enzyme mode
                            if (protease != "" || enzymeMode.Equals(NON_SPECIFIC_ENZYME_MODE) || enzymeMode.Equals(NO_ENZYME_MODE))
                            {
                                LcRun lcRun;

                                // Create a run for each raw file that is not known yet
                                if (!runDictionary.TryGetValue(rawFile, out lcRun))
                                {
                                    // Only the first accepted row for a raw file creates its run;
                                    // later rows for the same file are ignored.
                                    lcRun = new LcRun();
                                    runDictionary.Add(rawFile, lcRun);

                                    // Find common attributes and go to next line
                                    lcRun.SearchEngineFileName = rawFile;
                                    lcRun.RawFileName = rawFile;
                                    // A raw-file directory from the environment takes precedence
                                    // over the one from DAOProperties.
                                    string genesisRawFilePath = GenesisEnvironmentUtil.Util.getGenesisRawFilePath();
                                    if (!string.IsNullOrEmpty(genesisRawFilePath))
                                    {
                                        lcRun.RawFileDirectoryPath = GenesisEnvironmentUtil.Util.getGenesisRawFilePath();
                                    }
                                    else
                                    {
                                        lcRun.RawFileDirectoryPath = DAOProperties.getInstance().getRawFileDirectory();
                                    }
                                    lcRun.ExpFilePath = expPath;

                                    lcRun.SearchExperimentName = System.IO.Path.GetFileNameWithoutExtension(expPath);
                                    if (instrumentKeyIndex >= 0)
                                    {
                                        lcRun.InstrumentName = items[i][instrumentKeyIndex];
                                    }
                                    if (proteaseKeyIndex >= 0)
                                    {
                                        lcRun.MainSearchProtease = items[i][proteaseKeyIndex];
                                    }
                                    lcRun.SearchEngine = SearchEngine.MAXQUANT;
                                    // An unreadable multiplicity sets 1; when the column is
                                    // absent, the run keeps its own default.
                                    int iMultiplicity = 1;
                                    if (multiplicityKeyIndex >= 0)
                                    {
                                        if (int.TryParse(items[i][multiplicityKeyIndex], out iMultiplicity))
                                        {
                                            lcRun.Multiplicity = iMultiplicity;
                                        }
                                        else
                                        {
                                            lcRun.Multiplicity = 1;
                                        }
                                    }
                                    if (maxMissedCleavagesKeyIndex >= 0)
                                    {
                                        // Missed cleavages pass through the shared field: an
                                        // absent column keeps its current value, which starts at
                                        // 3, and unreadable text writes 0.
                                        int.TryParse(items[i][maxMissedCleavagesKeyIndex], out defaultMaxMissedCleavage);
                                    }
                                    lcRun.MaxMissedCleavage = defaultMaxMissedCleavage;

                                    // The summary variable-modification text is split on
                                    // semicolons into an exact-match set, which later filters each
                                    // evidence row's modifications.
                                    string[] mainSearchModifications = items[i][variableModificationsKeyIndex].Split(';');
                                    lcRun.MainSearchVariableModifications = new HashSet<string>();
                                    foreach (string variableModification in mainSearchModifications)
                                    {
                                        lcRun.MainSearchVariableModifications.Add(variableModification);
                                    }
                                    // Count and percentage fields are set only when their column
                                    // exists and parses; otherwise the run's own defaults remain.
                                    int countVal = 0;
                                    if (msCountIndex >= 0 && int.TryParse(items[i][msCountIndex], out countVal))
                                    {
                                        lcRun.MsCount = countVal;
                                    }
                                    if (msmsCountIndex >= 0 && int.TryParse(items[i][msmsCountIndex], out countVal))
                                    {
                                        lcRun.MsMsCount = countVal;
                                    }
                                    if (msmsSubmittedIndex >= 0 && int.TryParse(items[i][msmsSubmittedIndex], out countVal))
                                    {
                                        lcRun.MsMsSubmitted = countVal;
                                    }
                                    double floatVal = 0;
                                    if (msmsPrecursorIdentifiedIndex >= 0 && EnvironmentVariables.Util.TrySafeParse(items[i][msmsPrecursorIdentifiedIndex], false, out floatVal))
                                    {
                                        lcRun.MsMsPercentIdentified = floatVal;
                                    }
                                    if (massStdDeviationIndex >= 0 && EnvironmentVariables.Util.TrySafeParse(items[i][massStdDeviationIndex], false, out floatVal))
                                    {
                                        lcRun.MassStandardDeviation = floatVal;
                                    }

                                    // One label per channel is read from columns Labels0, Labels1
                                    // and so on, up to multiplicity minus one, so multiplicity 2
                                    // reads Labels0 and Labels1. A missing column stores an empty
                                    // label.
                                    for (int j = 0; j < lcRun.Multiplicity; j++)
                                    {
                                        string keyName = "Labels" + j;
                                        int labelIndex = Util.findKeyIndex(columnKeyMap, new string[] { keyName }, true);
                                        string label = string.Empty;
                                        if (labelIndex >= 0)
                                        {
                                            label = items[i][labelIndex];
                                        }
                                        lcRun.Channel1Labels[(short)j] = label;
                                    }
                                    // Fixed modifications, FASTA file, minimum length and the two
                                    // flags come from the parameters rows and are the same for
                                    // every run.
                                    lcRun.FixedModification = commonFixedMods;
                                    lcRun.FastaFile = fastaMap;
                                    lcRun.MinPeptideLength = defaultMinPeptideLength;
                                    lcRun.IncludeContaminants = contaminants;
                                    lcRun.DependentSearch = dependentSearch;
                                    lcRun.SearchResultDirectoryPath = rawFilePath;

                                    // Dependent-peptide searches are refused. The exception leaves
                                    // loadRuns after the run was added to runDictionary but before
                                    // OnRunAdded, and loadExperiment catches it and marks the
                                    // experiment invalid.
                                    if (lcRun.DependentSearch)
                                    {
                                        throw new DependentSearchException();
                                    }

                                    OnRunAdded(lcRun);
                                }
                            }
                        }
                        index++;

                        if (index % totalCount == 0)
                        {
                            OnEmptyRunsLoadingProgressChanged(index, Enumerable.Count(items));
                        }
                    }
                }
            }
            // Release resources of the load delimited files
            loadParameterFile.clear();
            loadSummaryFile.clear();
        }


        /// <summary>
        /// Returns the text before the first space. Split always yields at least one element, so a
        /// string without spaces comes back whole and an empty string returns empty.
        /// </summary>
        string extractProteinAccession(string proteinAccessionString)
        {
            var arr = proteinAccessionString.Split(' ');
            if (Enumerable.Count(arr) > 0)
            {
                return arr[0];
            }
            else
            {
                return proteinAccessionString;
            }
        }

        // Custom load methods

        public override Genesis.TransferObjects.Experiment loadExperiment(string name)
        {
            // Creates the experiment and fills it with empty runs. When no known folder layout is
            // found, it shows a blocking error dialog and returns an invalid experiment. Otherwise
            // the runs from getEmptyRuns are added in the order given by sorting the LcRun objects
            // themselves. A null or empty result, a dependent search or any other exception leaves
            // exp invalid; the last two are logged, not thrown.
            Genesis.TransferObjects.Experiment exp = new Genesis.TransferObjects.Experiment(name);
            try
            {
                if (!findMaxquantFiles())
                {
                    exp.Valid = false;
                    string message = string.Format(GenesisEnvironmentUtil.Util.MAXQUANT_DIRECTORY_NOTFOUND_MESSAGE, expPath);
                    RadMessageBox.Show(message, "Directory not found", MessageBoxButtons.OK, RadMessageIcon.Error);
                    return exp;
                }
                else
                {
                    Dictionary<string, Genesis.TransferObjects.LcRun> runDict = getEmptyRuns(true);
                    if (runDict != null && runDict.Count > 0)
                    {
                        exp.Valid = true;

                        // OrderBy compares the LcRun values themselves using their default
                        // comparer.
                        Dictionary<string, Genesis.TransferObjects.LcRun> sortedRunDict
                                = runDict.OrderBy(entry => entry.Value).ToDictionary(pair => pair.Key, pair => pair.Value);

                        foreach (var entry in sortedRunDict)
                        {
                            exp.addRun(entry.Value);
                        }
                    }
                    else
                    {
                        exp.Valid = false;
                    }
                }
                return exp;
            }
            catch (DependentSearchException e)
            {
                exp.Valid = false;
                MessageLoggerNS.MessageLogger.getInstance().logLine(GenesisEnvironmentUtil.Util.DEPENDENT_SEARCH_DETECTED_MESSAGE,
                      ErrorLevel.ERROR, MessageType.CONSOLE, e);
                return exp;
            }
            catch (Exception exc)
            {
                exp.Valid = false;
                MessageLoggerNS.MessageLogger.getInstance().logLine("Unexpected search result format encountered. Please contact Fensatix.",
                    ErrorLevel.ERROR, MessageType.CONSOLE, exc);
                return exp;
            }
        }

        /// <summary>
        /// Protein fields are filled from the result files inside loadMaxQuantData, and this loader
        /// reports that external protein annotation is not allowed.
        /// </summary>
        public override bool allowExternaProteinAnnotation()
        {
            return false;
        }
    }
}
