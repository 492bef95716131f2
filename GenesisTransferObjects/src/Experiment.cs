/*
 * Holds the state of one experiment: an owned list of LC runs, experiment-wide modification and
 * label tables, protein lookups keyed by protein id, precursor meta containers, summary counts and
 * report and QC hooks. Most queries walk the runs through GetEnumerator, and the grouping methods
 * bucket significant, non-decoy precursors of runs that are not aborted by meta container, by
 * molecule id with charge, or by stripped sequence. Construction creates the run list, subscribes
 * to the global parameter singleton and starts the stopwatch; clearAll undoes the subscription,
 * drops event subscribers, clears every run and nulls the list, after which enumeration yields
 * nothing and Count is zero. The temp folder name, message channel and log observer are built on
 * first request and reused afterwards.
 */
using GenesisGlobal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CachingFramework;
using Digestion;
using EnvironmentVariables;
using GenesisEnvironmentUtil;
using KitFilePackageManagement;
using MessageLoggerNS;
using OwnedListLib;
using PropertiesManagerNS;
using ProteomicsTools.Data;
using ProteomicsTools.Molecule;
using ProteomicsTools.Parser;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using QualityControl;
using ReportableInterface;
using static Genesis.TransferObjects.LcRun;
using ReportManager.ReportAttributes;
using ProteomicsTransferObjects.Observer;
using QCWriter = QualityControl.QCWriter;
using ProteomicsTools.Parser.CustomModificationParsing;

namespace Genesis.TransferObjects
{
    #region Class Experiment

    /// <summary>
    /// Enumerates its runs through IEnumerable&lt;LcRun&gt;, exposes them as report children
    /// through IReportable (with no reportable parent), and acts as IOwner so that a run can detach
    /// itself through removeItem.
    /// </summary>
    [ReportableClass("Experiment Report", "Experiment", typeof(Experiment), typeof(LcRun), 0, "REPORTVIEW_ICO", true, false, 1)]
    public class Experiment : IEnumerable<LcRun>, IReportable, IOwner
    {
		/// <summary>
		/// Raised only by OnExperimentLockChanged, which setLock calls, and by onExperimentChanged,
		/// which triggerExperimentChangedEvent calls; clearAll sets both events to null, dropping
		/// every subscriber.
		/// </summary>
		public event ExperimentLockChangedHandler ExperimentLockChanged;
		public event ExperimentChangedEventHandler ExperimentChanged;
		
        public SearchEngine SearchEngineUsed { set; get; }

        /// <summary>
        /// Captured once, when the field is initialized; getExperimentTempFolder also falls back to
        /// it as the folder name.
        /// </summary>
        public readonly string TimeStamp = EnvironmentVariables.Util.getTimeStampString();

        /// <summary>
        /// Protein dictionaries keyed by protein id string;
        /// fetchSequenceFromDetectedProteinRepository reads this one and
        /// fetchSequenceFromFastaRepository reads fastaProteinDb, and the matching properties can
        /// swap a whole dictionary out.
        /// </summary>
        private Dictionary<string, Protein> searchEngineProteinDB = new Dictionary<string, Protein>();
        private Dictionary<string, Protein> telvotroProteinDb = new Dictionary<string, Protein>();
        private Dictionary<string, PeptideProteinAnnotationMap> peptideProteinGroupMap = new Dictionary<string, PeptideProteinAnnotationMap>();
        private Dictionary<string, Protein> fastaProteinDb = new Dictionary<string, Protein>();

        /// <summary>
        /// Created with this experiment as owner in the constructor and set back to null by
        /// clearAll, so members that check for null treat a cleared experiment as empty.
        /// </summary>
        private OwnedList<Experiment,LcRun> runs = null;
        private string tempFolderPath = null;
        private string selectedTargetFolder;
        private bool locked = false;
        
        /// <summary>
        /// Modifications and labels are kept apart by CMIDToPICMIDConverter.isLabel and keyed by
        /// Title; addModification checks both tables, so a title can live in only one of them.
        /// </summary>
        private Dictionary<string, ModificationObject> experimentWideActiveModifications = new Dictionary<string, ModificationObject>();
        private Dictionary<string, ModificationObject> experimentWideActiveLabels = new Dictionary<string, ModificationObject>();
        private ManagedGeneAnnotationFile[] geneAnnotations = null;

        /// <summary>
        /// Static, so it is shared by every experiment; initializeCalibrationManager replaces the
        /// whole set rather than merging into it.
        /// </summary>
        public static HashSet<string> CalibrationManager = new HashSet<string>();

        /// <summary>
        /// Reset to zero by clearAll together with the static fragment-ion counter.
        /// </summary>
        public int invalidPrecursorCount = 0;
        public bool hddSpaceWarningIssued = false;

        List<KitFileManager> kits = new List<KitFileManager>();
        private FormatedMessageObserver experimentLogObserver = null;
        private string experimentName = string.Empty;
        public bool doCaching = false;

        /// <summary>
        /// Keyed by the picmidCharge string handed to getPrecursorMeta, which fills this table on
        /// demand.
        /// </summary>
        public Dictionary<string, PrecursorMetaContainer> experimentWidePrecursorMeta = new Dictionary<string, PrecursorMetaContainer>();

        public Dictionary<string, ModificationObject> unAmbiguousPDModificationMapToModRepository = new Dictionary<string, ModificationObject>();
        public Dictionary<string, ModificationObject> experimentWideModificationLookUpBySynonym = new Dictionary<string, ModificationObject>();
        public HashSet<string> allLabeledModifiedSequences = new HashSet<string>();

        public Dictionary<string, PeptideModificationMap> peptideModificationMap = new Dictionary<string, PeptideModificationMap>();
        public HashSet<ModificationObject> allModifications = new HashSet<ModificationObject>();

        private Stopwatch watch = new Stopwatch();

        /// <summary>
        /// -1 marks a channel that has not been requested yet; getMessageChannel replaces it on
        /// first use.
        /// </summary>
        private int messageChannel = -1;

        /// <summary>
        /// Raw file strings of excluded runs; a set, so adding the same file twice has no effect,
        /// and lookups need an exact string match.
        /// </summary>
        private HashSet<string> excludedRuns = new HashSet<string>();


        public Experiment()
        {
            // The run list is given this experiment as its owner, which is how removeItem gets
            // called back for a run.
            this.runs = new OwnedList<Experiment, LcRun>(this,-1);
            ExperimentDateTime = EnvironmentVariables.Util.getTimeStampString();
            PrecursorSaturationPlotData = new Dictionary<int, int>();
            ProteinSaturationPlotData = new Dictionary<int, int>();
            // The handler is attached to a process-wide singleton and detached in clearAll, so the
            // global parameter object keeps the experiment reachable until it is cleared.
            GlobalParameter.getInstance().GlobalParameterChanged += Experiment_GlobalParameterChanged;
            // The stopwatch runs from construction on; StopWatch pauses it, and a later StartWatch
            // resumes adding to the same elapsed total.
            StartWatch();
        }

        /// <summary>
        /// The first call fixes the folder name to TimeStamp, so every later call returns that same
        /// string.
        /// </summary>
        public string getExperimentTempFolder()
        {
            if(tempFolderPath==null)
            {
                tempFolderPath = TimeStamp;
            }
            return tempFolderPath;
        }

        /// <summary>
        /// Gets or creates the meta container for a picmidCharge key. Only the first call for a key
        /// sets Charge and SearchEngineModifiedSequence; later calls return the stored container
        /// unchanged. Example: ("A", 2, "X") followed by ("B", 3, "X") gives both callers one
        /// container holding charge 2 and sequence "A".
        /// </summary>
        public PrecursorMetaContainer getPrecursorMeta(string PrecursorId, byte charge, String picmidCharge)
        {
            PrecursorMetaContainer meta = null;
            if (!experimentWidePrecursorMeta.TryGetValue(picmidCharge, out meta))
            {
                // first entry of the PCM class, then initialize it
                meta = new PrecursorMetaContainer(picmidCharge);
                meta.Charge = charge;
                meta.SearchEngineModifiedSequence = PrecursorId;
                experimentWidePrecursorMeta.Add(picmidCharge, meta);
            }
            return meta;
        }

        /// <summary>
        /// The report filter switch is enabled as soon as at least one managed FASTA file is
        /// registered.
        /// </summary>
        public bool EnableMatchedToFastaFilter { [ReportableFilterSwitch("MatchedToFastaFilter")] get { return ManagedFastaFiles.Count > 0; } }

        /// <summary>
        /// Chains to the parameterless constructor, so the run list, plot dictionaries, event
        /// subscription and stopwatch exist before the name is set.
        /// </summary>
        public Experiment(string name) : this()
        {
            setExperimentName(name);
        }

        public ManagedGeneAnnotationFile[] GeneAnnotations
        {
            get
            {
                return geneAnnotations;
            }
            set
            {
                geneAnnotations = value;
            }
        }

        /// <summary>
        /// Allocates a channel from MessageLogger once and returns the same number on every later
        /// call.
        /// </summary>
        public int getMessageChannel()
        {
            if(messageChannel==-1)
            {
                messageChannel = MessageLogger.getNewChannel();
            }
            return messageChannel;
        }

        /// <summary>
        /// Collects the distinct raw file types over all enumerated runs, aborted ones included. A
        /// single distinct type is returned as is, while zero or several give All. Example: two
        /// runs of the same type return that type, and an experiment without runs returns All.
        /// </summary>
        public EnumMassSpecFileTypes RawFileType
        {
            get
            {
                HashSet<EnumMassSpecFileTypes> fileTypes = new HashSet<EnumMassSpecFileTypes>();
                foreach (LcRun run in this)
                {
                    fileTypes.Add(run.RawFileType);
                }
                if(fileTypes.Count==1)
                {
                    return fileTypes.ToList()[0];
                }
                return EnumMassSpecFileTypes.All;
            }
        }

        /// <summary>
        /// Built once from the current error level and this experiment's message channel, which it
        /// also allocates if needed, with 200 passed as the third argument; later calls reuse it.
        /// </summary>
        public FormatedMessageObserver getMessageObserver()
        {
            if (experimentLogObserver == null)
            {
                experimentLogObserver = new FormatedMessageObserver(GenesisEnvironmentUtil.Util.getErrorLevel(), getMessageChannel(), 200);
            }
            return experimentLogObserver;
        }

        /// <summary>
        /// Returns null when the id is not in the FASTA protein table.
        /// </summary>
        public string fetchSequenceFromFastaRepository(string proteinId)
        {
            Protein protein;
            if(fastaProteinDb.TryGetValue(proteinId,out protein))
            {
                return protein.ProteinSeq;
            }
            return null;
        }


        
        /// <summary>
        /// Reads the whole file into memory and closes the file stream before deserializing it as a
        /// HashSet&lt;string&gt; into the static CalibrationManager; if the file does not exist,
        /// the current set is left as it is.
        /// </summary>
        public static void initializeCalibrationManager()
        {
            string calibrationManagerFilepath = GenesisEnvironmentUtil.Util.getCalibrationManagerPath();
            if (File.Exists(calibrationManagerFilepath))
            {
                Stream stream = new FileStream(calibrationManagerFilepath, FileMode.Open, FileAccess.Read, FileShare.Read);
                MemoryStream mstream = new MemoryStream();
                stream.CopyTo(mstream);
                stream.Close();
                Experiment.CalibrationManager = (HashSet<string>)BinaryConverter.readObject(mstream.ToArray(), typeof(HashSet<string>));
                mstream.Close();
            }
        }
		
		/// <summary>
		/// Returns null when the id is not in the search-engine protein table.
		/// </summary>
		public string fetchSequenceFromDetectedProteinRepository(string proteinId)
        {
            Protein protein;
            if (searchEngineProteinDB.TryGetValue(proteinId, out protein))
            {
                return protein.ProteinSeq;
            }
            return null;
        }
		
		/// <summary>
		/// The first object seen for a title wins. Example: after a label titled "L" is added, a
		/// later non-label also titled "L" is ignored, because both tables are checked before
		/// either is written.
		/// </summary>
		public void addModification(ModificationObject m)
        {
            if (!experimentWideActiveLabels.ContainsKey(m.Title) && !experimentWideActiveModifications.ContainsKey(m.Title))
            {
                if (CMIDToPICMIDConverter.isLabel(m))
                {
                    experimentWideActiveLabels[m.Title]= m;                    
                }
                else
                {
                    experimentWideActiveModifications[m.Title]= m;
                }
            }           
        }

        /// <summary>
        /// Returns a new list with modifications first and labels after them; changing the list
        /// does not touch the tables, but the objects in it are the stored ones.
        /// </summary>
        public List<ModificationObject> getAllModifications()
        {
            List<ModificationObject> modifications = new List<ModificationObject>();
            modifications.AddRange(experimentWideActiveModifications.Values.ToList());
            modifications.AddRange(experimentWideActiveLabels.Values.ToList());
            return modifications;
        }

        /// <summary>
        /// The keys come in the same order as getAllModifications: modification titles, then label
        /// titles.
        /// </summary>
        public List<string> getAllModificationKeys()
        {
            List<string> modificaitons = new List<string>();
            modificaitons.AddRange(experimentWideActiveModifications.Keys.ToList());
            modificaitons.AddRange(experimentWideActiveLabels.Keys.ToList());
            return modificaitons;
        }

        /// <summary>
        /// Returns a new list of the non-label modifications only.
        /// </summary>
        public List<ModificationObject> ActiveModifications()
        {
            List<ModificationObject> modifications = new List<ModificationObject>();
            modifications.AddRange(experimentWideActiveModifications.Values.ToList());            
            return modifications;
        }

        /// <summary>
        /// Returns a new list of the labels only.
        /// </summary>
        public List<ModificationObject> ActiveLabels()
        {
            List<ModificationObject> modifications = new List<ModificationObject>();
            modifications.AddRange(experimentWideActiveLabels.Values.ToList());
            return modifications;
        }

        /// <summary>
        /// Skips aborted runs and keeps precursors that are significant, not decoys and not
        /// invalid, grouped under their PrecursorMeta object. Each list keeps run order, then
        /// precursor order within a run.
        /// </summary>
        public Dictionary<PrecursorMetaContainer, List<Precursor>> groupPrecursorsByMeta()
        {
            Dictionary<PrecursorMetaContainer, List<Precursor>> metaPCM_Association = new Dictionary<PrecursorMetaContainer, List<Precursor>>();
            List<Precursor> tmpPrec = null;
            foreach (LcRun run in this)
            {
                if (run.Abort) continue;
                foreach (Precursor prec in run)
                {
                    if(prec.IsSignificant && !prec.IsDecoy && !prec.Invalid)
                    {
                        if(!metaPCM_Association.TryGetValue(prec.PrecursorMeta, out tmpPrec))
                        {
                            tmpPrec = new List<Precursor>();
                            metaPCM_Association.Add(prec.PrecursorMeta, tmpPrec);
                        }
                        tmpPrec.Add(prec);
                    }                    
                }
            }
            return metaPCM_Association;
        }

        /// <summary>
        /// Uses the same filter as groupPrecursorsByMeta, but keys by
        /// PrimaryIsotopeCanonicalMoleculeIDWithCharge, so precursors are grouped by that string
        /// even when their meta objects differ.
        /// </summary>
        public Dictionary<string, List<Precursor>> groupPrecursorsByPicmidCharge()
        {
            Dictionary<string, List<Precursor>> metaPCM_Association = new Dictionary<string, List<Precursor>>();
            List<Precursor> tmpPrec = null;
            foreach (LcRun run in this)
            {
                if (run.Abort) continue;
                foreach (Precursor prec in run)
                {
                    if (prec.IsSignificant && !prec.IsDecoy && !prec.Invalid)
                    {
                        if (!metaPCM_Association.TryGetValue(prec.PrimaryIsotopeCanonicalMoleculeIDWithCharge, out tmpPrec))
                        {
                            tmpPrec = new List<Precursor>();
                            metaPCM_Association.Add(prec.PrimaryIsotopeCanonicalMoleculeIDWithCharge, tmpPrec);
                        }
                        tmpPrec.Add(prec);
                    }
                }
            }
            return metaPCM_Association;
        }

        /// <summary>
        /// Unlike the two groupings above, this filter does not check Invalid, so invalid
        /// significant target precursors are included under their stripped sequence.
        /// </summary>
        public Dictionary<string, List<Precursor>> groupPrecursorsByStrippedSequence()
        {
            Dictionary<string, List<Precursor>> metaPCM_Association = new Dictionary<string, List<Precursor>>();
            List<Precursor> tmpPrec = null;
            foreach (LcRun run in this)
            {
                if (run.Abort) continue;
                foreach (Precursor prec in run)
                {
                    if (prec.IsSignificant && !prec.IsDecoy)
                    {
                        if (!metaPCM_Association.TryGetValue(prec.StrippedSequence, out tmpPrec))
                        {
                            tmpPrec = new List<Precursor>();
                            metaPCM_Association.Add(prec.StrippedSequence, tmpPrec);
                        }
                        tmpPrec.Add(prec);
                    }
                }
            }
            return metaPCM_Association;
        }

        /// <summary>
        /// IOwner callback: the item is cast to LcRun, so any other item type throws. The run is
        /// marked aborted before it is removed, and code still holding it sees it as aborted, which
        /// is what the grouping methods skip on.
        /// </summary>
        public void removeItem(AOwnedItem item)
        {
            LcRun lcrun = (LcRun)item;
            lcrun.Abort = true;
            this.runs.Remove(lcrun);
        }

        /// <summary>
        /// Also resets the static FragmentIon.invalidFragmentIonTypeCount, which every experiment
        /// shares. The runs are cleared before the list is set to null because the loop enumerates
        /// that list.
        /// </summary>
        public void clearAll()
        {
            invalidPrecursorCount = 0;
            FragmentIon.invalidFragmentIonTypeCount = 0;
            ExperimentChanged = null;
            ExperimentLockChanged = null;
            GlobalParameter.getInstance().GlobalParameterChanged -= Experiment_GlobalParameterChanged;
            foreach (LcRun run in this)
	        {
                run.clearAll();
            }
            runs = null;        
        }


        /// <summary>
        /// Returns null when the experiment has no runs, including after clearAll; otherwise it
        /// reads the run list directly. The setter writes to the list without that check.
        /// </summary>
        public LcRun this[int index1]
        {
            get
            {
                if (this.Any())
                {
                    return this.runs[index1];
                }
                else
                {
                    return null;
                }
            }

            set { this.runs[index1] = value; }
        }

        public string SelectedTargetFolderForKitFile
        {
            get
            {
                return selectedTargetFolder;

            }
            set
            {
                selectedTargetFolder = value;
            }
        }

        /// <summary>
        /// Yields nothing while runs is null, so a foreach over a cleared experiment is empty
        /// rather than failing.
        /// </summary>
        public IEnumerator<LcRun> GetEnumerator()
        {
            if (this.runs != null)
            {
                foreach (LcRun run in this.runs)
                {
                    yield return run;
                }
            }
        }

        /// <summary>
        /// Reports zero after clearAll has set the run list to null.
        /// </summary>
        public int Count
        {
            get
            {
                if (this.runs != null)
                {
                    return this.runs.Count;

                }
                return 0;
            }
        }

        

        public Dictionary<string, PeptideProteinAnnotationMap> PeptideAnnoation
        {
            get { return peptideProteinGroupMap; }
            set { peptideProteinGroupMap = value; }
        }

        public Dictionary<string, Protein> SearchEngineProteinDb
        {
            get { return searchEngineProteinDB; }
            set { searchEngineProteinDB = value; }
        }

        public Dictionary<string, Protein> TELVOTROProteinDB
        {
            get { return telvotroProteinDb; }
            set { telvotroProteinDb = value; }
        }
        
        public Dictionary<string, Protein> FastaProteinDb
        {
            get { return fastaProteinDb; }
            set { fastaProteinDb = value; }
        }

        /// <summary>
        /// Returns a new snapshot list of the runs, typed as objects for the report framework.
        /// </summary>
        public List<object> getChildren(ReportableConsumer consumer)
        {
            return this.ToList<object>();
        }

        public void StartWatch()
        {
            watch.Start();
        }

        public void StopWatch()
        {
            watch.Stop();
        }

        /// <summary>
        /// Milliseconds added up over every start and stop interval since construction.
        /// </summary>
        public long ElapsedExecutionTime()
        {
            return watch.ElapsedMilliseconds;
        }

        public object getReportableParent()
        {
            return null;
        }

        /// <summary>
        /// Resets the cached passedReportFilter to null on every precursor meta and every fragment
        /// group meta, aborted runs included, before a report filter is applied; it walks the runs
        /// field directly instead of the null-checking enumerator.
        /// </summary>
        public void preApplyFilter(IValidateReportableFilter filters)
        {
            foreach (LcRun run in this.runs)
            {
                foreach (Precursor pcm in run)
                {
                    pcm.PrecursorMeta.passedReportFilter = null;
                    foreach(FragmentGroup fragmentGroup in pcm)
                    {
                        fragmentGroup.Meta.passedReportFilter = null;
                    }
                }
            }
        }

        public bool showInReport(ReportableConsumer consumer)
        {
            return true;
        }

        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer)
        {
            return true;
        }

        /// <summary>
        /// Only the Console consumer gets the experiment name as container id; all others get null.
        /// </summary>
        public string getReportableContainerId(ReportableConsumer consumer)
        {
            if (consumer == ReportableConsumer.Console)
            {
                return this.experimentName;
            }
            return null;
        }

        public bool allowGrouping(ReportableConsumer consumer)
        {
            return false;
        }

        /// <summary>
        /// Raises ExperimentLockChanged on every call, even when the value does not change.
        /// </summary>
        public void setLock(bool value)
        {
            this.locked = value;
            OnExperimentLockChanged(this, new ExperimentLockChangedEventArgs(this.locked));
        }

        public bool isLocked()
        {
            return this.locked;
        }
       
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A null run is ignored instead of being added to the list.
        /// </summary>
        public void addRun(LcRun run)
        {
            if (run!=null)
            {
                this.runs.Add(run);
            }
        }

        public void setExperimentName(string s)
        {
            this.experimentName = s;
        }

        public void triggerExperimentChangedEvent()
        {
            onExperimentChanged(this, new ExperimentChangedEventArgs());
        }

        public String getExperimentName()
        {
            return experimentName;
        }

        /// <summary>
        /// Passes the experiment name with 20 as the length argument to
        /// getLongestValidFileNameSubString.
        /// </summary>
        public String getValidExperimentFileName()
        {
            return EnvironmentVariables.FileUtil.getLongestValidFileNameSubString(this.experimentName, 20);
        }

        public string SoftwareName { get; set; }
        public string SoftwareReleaseName { get; set; }
        public string SoftareMajorReleaseVersion { get; set; }
        public string SoftareMinorRelaseVersion { get; set; }
        public string SoftwareBuild { get; set; }

        public String getSoftwareRevision()
        {
            return GenesisEnvironmentUtil.Util.getFullExecuteableVersion(true);
        }
        public String getSoftwareUserVersion()
        {
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION.ToString();
        }
        public String getSoftwareArchitectureType()
        {
            return GenesisEnvironmentUtil.Util.getArchitecture();
        }

        public string ExperimentDateTime { get; set; }

        /// <summary>
        /// Any change to the global parameter singleton is passed on to this experiment's listeners
        /// as ExperimentChanged.
        /// </summary>
        protected void Experiment_GlobalParameterChanged(object sender, GlobalParemeterChangedEventArgs e)
        {
            triggerExperimentChangedEvent();
        }

        /// <summary>
        /// With no subscribers this does nothing; listeners always receive this experiment as
        /// sender, whatever sender is passed in.
        /// </summary>
        protected void onExperimentChanged(object sender, ExperimentChangedEventArgs data)
        {
            if (ExperimentChanged != null)
            {
                ExperimentChanged(this, data);
            }
        }

        protected void OnExperimentLockChanged(object sender, ExperimentLockChangedEventArgs data)
        {
            if (ExperimentLockChanged != null)
            {
                ExperimentLockChanged(this, data);
            }
        }

        /// <summary>
        /// Reads only the first run's FastaFile, splits it on ';' and keeps the file names without
        /// directories. Example: "C:\a\x.fasta;C:\b\y.fasta" gives ["x.fasta", "y.fasta"]. Without
        /// runs the list is empty.
        /// </summary>
        public List<String> getProteinSequenceFileName()
        {
            List<string> temp = new List<string>();
            if (this.runs != null && this.runs.Count > 0)
            {
                String[] tokens = this.runs[0].FastaFile.Split(new char[] { ';' });
                foreach (string s in tokens)
                {
                    temp.Add(Path.GetFileName(s));
                }
            }
            return temp;
        }

        public double MaxiRTStdev { get; set; }

        public AbstractPropertiesProfile AnalysisProfile { get; set; }

        public bool IsQcExperiment { get; set; }

        /// <summary>
        /// A non-empty MergedKitMetaInfo is returned as is. Otherwise a new map from run Key to
        /// Summary is built over runs that are not aborted, where a later run with the same key
        /// overwrites an earlier one.
        /// </summary>
        public Dictionary<string, string> getMetaInfo()
        {
            if (MergedKitMetaInfo != null && MergedKitMetaInfo.Count > 0)
            {
                return MergedKitMetaInfo;
            }
            else
            {
                Dictionary<string, string> metaInfo = new Dictionary<string, string>();
                foreach (LcRun run in this)
                {
                    if (run.Abort == false)
                    {
                        metaInfo[run.Key] = run.Summary;
                    }
                }
                return metaInfo;
            }
        }

        private int stripPepLen = 0;

        public int StrippedSequenceCount
        {
            get { return stripPepLen; }
            set { stripPepLen = value; }
        }

        private int seUniCount = 0;

        public int SEUniqueProteinGroupCount
        {
            // The QcValue attribute on this getter marks the count for the QC writer; the same
            // pattern is used by UniquePICMIDCount and UniquePICMIDWithChargeCount.
            [QCWriter.QcValue(41, QCWriter.QcValueType.DOUBLE, false, "UniqueProteinCount")]
            get { return seUniCount; }
            set { seUniCount = value; }
        }

        public int SEUniqueAccessionIdCount { get; set; }
        public int telvotroUniqueProteinGroupCount { get; set; }

        public int telvotroUniqueAccessionIdCount { get; set; }

        private int uniPicmidCount = 0;

        public int UniquePICMIDCount
        {
            [QCWriter.QcValue(26, QCWriter.QcValueType.DOUBLE, false, "PICMIDCount")]
            get { return uniPicmidCount; }
            set { uniPicmidCount = value; }
        }

        private int uniCmidCount = 0;

        public int UniqueCMIDCount
        {
            get { return uniCmidCount; }
            set { uniCmidCount = value; }
        }

        private int uniPicmidInCntCount = 0;

        public int UniquePICMIDWithChargeCount
        {
            [QCWriter.QcValue(39, QCWriter.QcValueType.DOUBLE, false, "AssayCount")]
            get { return uniPicmidInCntCount; }
            set { uniPicmidInCntCount = value; }
        }

        private int uniCmidInCntCount = 0;

        public int UniqueCMIDWithChargeCount
        {
            get { return uniCmidInCntCount; }
            set { uniCmidInCntCount = value; }
        }

        private int strippPeptProteotypis = 0;

        public int ProteotypicStrippedSequenceCount
        {
            get { return strippPeptProteotypis; }
            set { strippPeptProteotypis = value; }
        }

        public int SeSingleHitProteinCount { get; set; }

        public int TelvotroSingleHitProteinCount { get; set; }

        public bool Abort { get; set; }

        public bool Valid { get; set; }

        /// <summary>
        /// Records a raw file string for isExcludedRun; nothing in this class removes entries
        /// again.
        /// </summary>
        public void addExcludedRuns(string rawFile)
        {
            excludedRuns.Add(rawFile);
        }

        public bool isExcludedRun(string rawFile)
        {
            return excludedRuns.Contains(rawFile);
        }

        public bool MergedExperiment { get; set; }

        public SoftwareVersionType MergedKitExportVersion { get; set; }

        public bool TargetMatchingDone { get; set; }

        public int ConfidenceLevelThreshold { get; set; }

        /// <summary>
        /// Groups every run, aborted ones included, by ExpFilePath, keeping run order inside each
        /// list.
        /// </summary>
        public Dictionary<string, List<LcRun>> getSearchExperiments()
        {
            Dictionary<string, List<LcRun>> sr2runs = new Dictionary<string, List<LcRun>>();
            List<LcRun> tmpRuns = null;
            foreach (LcRun run in this)
            {
                if (!sr2runs.TryGetValue(run.ExpFilePath, out tmpRuns))
                {
                    sr2runs[run.ExpFilePath] = new List<LcRun>();
                }
                sr2runs[run.ExpFilePath].Add(run);
            }
            return sr2runs;
        }

        /// <summary>
        /// Delegates to the run list, so it uses that list's notion of equality.
        /// </summary>
        public int IndexOf(LcRun run)
        {
            return this.runs.IndexOf(run);
        }

        public List<ManagedFASTAFile> ManagedFastaFiles { get; set; }

        public DigestOptions[] DigestOptions { get; set; }

        public Dictionary<string, string> MergedKitMetaInfo { get; set; }

        public bool TELVOTROProteinInferenceDone { get; set; }

        public HashSet<string> KitsUsed { get; set; }

        public bool SupportExternalProteinAnnotation { get; set; }

        public bool IsBenchmark { get; set; }

        public bool FromSNPreparePerspective { get; set; }

        /// <summary>
        /// Both saturation plot dictionaries are created empty in the constructor, unlike the other
        /// collection properties, which stay null until assigned.
        /// </summary>
        public Dictionary<int, int> PrecursorSaturationPlotData { get; set; }

        public Dictionary<int, int> ProteinSaturationPlotData { get; set; }
    }

    #endregion
}
