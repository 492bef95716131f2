/*
 * Holds what is known about one raw file's processing: the runs it was split into per m/z range,
 * the configured searches, the identified precursors, and QC and timing figures. Runs come out of
 * runPerMZRange through GetEnumerator, and most summary properties loop over those runs or over
 * the precursors. Precursors are kept twice: once in an owned list used for decoy and
 * protein-group counts, clearing, removal and report children, and once in a dictionary keyed by
 * PICMID and charge used for lookup and the other counts. addPrecursor is the path here that fills
 * both. Many QC values are plain settable properties, while others read through to rawFileResults.
 */
using System;
using System.Collections.Generic;
using ProteomicsTools.TransferObjects;
using MassRecalibrationLibrary;
using System.Linq;
using System.IO;
using PropertiesManagerNS;
using QualityControl.QCWriter;
using ReportManager.ReportAttributes;
using ProteomicsTools.SpeclibCaching;
using SearchEngine_TransferObjects.CachingObjects;

namespace SearchEngine_TransferObjects
{
    /// <summary>
    /// Both attributes name this class; the report attribute also names Precursor, which is the
    /// type of the objects getChildren returns.
    /// </summary>
    [QcClass("Run", typeof(SuperRun))]
    [ReportableClass("Run Report", "Run", typeof(SuperRun), typeof(Precursor), 0)]
    public class SuperRun : ARunStoreOwner, IEnumerable<Run>, OwnedListLib.IOwner, ReportableInterface.IReportable
    {
        public string rawFilePath;
        /// <summary>
        /// Derived once from rawFilePath in the two path-taking constructors, so later changes to
        /// the public rawFilePath field do not update RawFileName.
        /// </summary>
        private string rawFileName;
        /// <summary>
        /// One run per m/z range of the raw file, owned by this instance; enumerated by
        /// GetEnumerator and used as the divisor of the DeltaPPM averages.
        /// </summary>
        public OwnedListLib.OwnedList<SuperRun, Run> runPerMZRange;
        public string calibrationSearchSpaceID;
        public string searchSpaceID;
        public ManagedFASTAFile[] mainSearchManagedFastas;
        public Digestion.Fasta mainSearchFasta;
        public PropertiesManagerNS.AbstractPropertiesProfile mainSearchAnalysisProfile { get; set; }
        /// <summary>
        /// Created up front so the MS count, RT quartile, max frequency and gradient getters can
        /// read it before any results are stored.
        /// </summary>
        public RawFileResults rawFileResults = new RawFileResults();
        /// <summary>
        /// Not created here; ExecutionTimeSearchSpaceCreation needs it assigned first.
        /// </summary>
        public SearchSpaceResults searchSpaceResults;
        /// <summary>
        /// Fixes how many SearchObject entries the constructors create and the length of each run's
        /// searchResultsPerSearch array set in addRun.
        /// </summary>
        public int nrOfSearches;
        public double executionTime;
        public OwnedListLib.OwnedList<SuperRun, SearchObject> searches;

        /// <summary>
        /// Owned precursor list read by getDecoyCount, NrOfProteinGroups, clearAll, removeItem and
        /// getChildren.
        /// </summary>
        private OwnedListLib.OwnedList<SuperRun, Precursor> precursors;
        private bool aborted = false;

        /// <summary>
        /// Keyed by PICMID + "." + Charge, e.g. PICMID "PEPTIDE" at charge 2 gives "PEPTIDE.2"; a
        /// second precursor with the same key replaces the first here while both remain in the
        /// owned list.
        /// </summary>
        private Dictionary<string, Precursor> precursorDictionary = new Dictionary<string, Precursor>();

        public long NrOfPrecursors
        {
            [QcValue(39, QcValueType.ProgenesisIdentification, false, "AssayCount")]
            get
            {
                // Reads the dictionary values, so each PICMID and charge pair counts at most once
                // among non-decoys.
                List<Precursor> validPrecursors = getPrecursors().Where(prec => prec.IsDecoy == false).ToList();
                return validPrecursors.Count;
            }
        }
        public int getDecoyCount
        {
            get
            {
                int decoyCount = 0;

                // Walks the owned list rather than the dictionary, so precursors added with the
                // same key each count.
                foreach (Precursor precursor in this.precursors)
                {
                    if (precursor.IsDecoy)
                        decoyCount++;
                }
                                      
                return decoyCount;
            }
        }

        public long NrOfProteinGroups
        {
            [QcValue(42, QcValueType.ProgenesisIdentification, false, "UniqueProteinCount")]
            get
            {
                // A precursor may belong to several groups and groups may be shared between
                // precursors; the set keeps each group once by AProteinGroup equality. Decoy
                // precursors are not filtered out here.
                HashSet<AProteinGroup> groups = new HashSet<AProteinGroup>();
                foreach (Precursor prec in precursors)
                {
                    foreach (AProteinGroup group in prec.Meta.ProteinGroups)
                    {
                        groups.Add(group);
                    }
                }
                return groups.Count;
            }
        }
       
        public long NrOfStrippedSequenes
        {
            get
            {
                // Distinct stripped sequences of non-decoy precursors: two modified forms or two
                // charges of the same peptide count once.
                HashSet<string> seqs = new HashSet<string>();
                foreach (var prec in precursorDictionary)
                {
                    if (prec.Value.IsDecoy == false)
                        seqs.Add(prec.Value.StrippedSequence);
                }
                return seqs.Count;
            }
        }
        public long NrOfModifiedSequences
        {
            get
            {
                // Distinct PICMID values of non-decoy precursors, so one modified sequence seen at
                // charges 2 and 3 counts once.
                HashSet<string> seqs = new HashSet<string>();
                foreach (var prec in precursorDictionary)
                {
                    if (prec.Value.IsDecoy == false)
                        seqs.Add(prec.Value.PICMID);
                }
                return seqs.Count;
            }
        }

        public long UniqueCMIDCount
        {
            get
            {
                // Collects the CMID of every fragment group of every non-decoy precursor; values
                // repeated across precursors collapse in the set.
                HashSet<string> seqs = new HashSet<string>();
                foreach (var prec in precursorDictionary)
                {
                    if (prec.Value.IsDecoy == false)
                        foreach (FragmentGroup fragGroup in prec.Value.ToList())
                        {
                            seqs.Add(fragGroup.CMID);
                        }
                }
                return seqs.Count;
            }
        }
        public long UniqueCMIDChargeCount
        {
            get
            {
                // Same walk as UniqueCMIDCount, but collecting CMIDCharge values.
                HashSet<string> seqs = new HashSet<string>();
                foreach (var prec in precursorDictionary)
                {
                    if (prec.Value.IsDecoy == false)
                        foreach (FragmentGroup fragGroup in prec.Value.ToList())
                        {
                            seqs.Add(fragGroup.CMIDCharge);
                        }
                }
                return seqs.Count;
            }
        }

        public long MSCount
        {
            [QcValue(30, QcValueType.ProgenesisIdentification, false, "MsCount")]
            get
            {
                // Read-through to rawFileResults; the RT quartile, max frequency and gradient
                // getters below likewise add no computation.
                return this.rawFileResults.ms1Scans;
            }
        }
        public long MSMSCount
        {
            [QcValue(31, QcValueType.ProgenesisIdentification, false, "MsMsCount")]
            get
            {
                return this.rawFileResults.ms2Scans;
            }
        }

        public double RTMS1Q1
        {
            [QcValue(71, QcValueType.ProgenesisIdentification, false, "EventsPerRTDuration")]
            get
            {
                return this.rawFileResults.RTMS1Q1;
            }
        }
        public double RTMS1Q2
        {
            [QcValue(73, QcValueType.ProgenesisIdentification, false, "EventsPerRTDuration")]
            get
            {
                return this.rawFileResults.RTMS1Q2;
            }
        }
        public double RTMS1Q3
        {
            [QcValue(75, QcValueType.ProgenesisIdentification, false, "EventsPerRTDuration")]
            get
            {
                return this.rawFileResults.RTMS1Q3;
            }
        }
        public double RTMS1Q4
        {
            [QcValue(77, QcValueType.ProgenesisIdentification, false, "EventsPerRTDuration")]
            get
            {
                return this.rawFileResults.RTMS1Q4;
            }
        }
        public double RTMS2Q1
        {
            [QcValue(72, QcValueType.ProgenesisIdentification, false, "EventsPerRTDuration")]
            get
            {
                return this.rawFileResults.RTMS2Q1;
            }
        }
        public double RTMS2Q2
        {
            [QcValue(74, QcValueType.ProgenesisIdentification, false, "EventsPerRTDuration")]
            get
            {
                return this.rawFileResults.RTMS2Q2;
            }
        }
        public double RTMS2Q3
        {
            [QcValue(76, QcValueType.ProgenesisIdentification, false, "EventsPerRTDuration")]
            get
            {
                return this.rawFileResults.RTMS2Q3;
            }
        }
        public double RTMS2Q4
        {
            [QcValue(78, QcValueType.ProgenesisIdentification, false, "EventsPerRTDuration")]
            get
            {
                return this.rawFileResults.RTMS2Q4;
            }
        }
        public int MaxFreqMS1
        {
            [QcValue(79, QcValueType.ProgenesisIdentification, false, "MaxFrequency")]
            get
            {
                return this.rawFileResults.maxFreqMS1;
            }
        }
        public int MaxFreqMS2
        {
            [QcValue(80, QcValueType.ProgenesisIdentification, false, "MaxFrequency")]
            get
            {
                return this.rawFileResults.maxFreqMS2;
            }
        }
        public double GradientLength
        {
            [QcValue(34, QcValueType.ProgenesisIdentification, false, "GradientLength")]
            get
            {
                return this.rawFileResults.gradientLength;
            }
        }
        public double MS1DensityQ1
        {
            // This and the density, TIC, charge and ratio properties below are plain storage that
            // nothing in this class sets; the QcValue on each getter exposes the stored value to
            // QC output.
            [QcValue(81, QcValueType.ProgenesisIdentification, false, "MS1 Density")]
            get; 
            set;
        }
        public double MS1DensityQ2
        {
            [QcValue(82, QcValueType.ProgenesisIdentification, false, "MS1 Density")]
            get; 
            set;
        }
        public double MS1DensityQ3
        {
            [QcValue(83, QcValueType.ProgenesisIdentification, false, "MS1 Density")]
            get; 
            set;
        }
        public double MS2DensityQ1
        {
            [QcValue(84, QcValueType.ProgenesisIdentification, false, "MS2 Density")]
            get; 
            set;
        }
        public double MS2DensityQ2
        {
            [QcValue(85, QcValueType.ProgenesisIdentification, false, "MS2 Density")]
            get;
            set;
        }
        public double MS2DensityQ3
        {
            [QcValue(86, QcValueType.ProgenesisIdentification, false, "MS2 Density")]
            get;
            set;
        }


        public double[] TIC_RT_MS1
        {
            [QcValue(51, QcValueType.ProgenesisIdentification, true, null)]
            get;
            set;
        }

        public float[] TIC_Intensities
        {
            [QcValue(52, QcValueType.ProgenesisIdentification, true)]
            get;
            set;
        }

        public float[] MS2_Intensities
        {
            [QcValue(22, QcValueType.ProgenesisIdentification, true)]
            get;
            set;
        }

        public double TICPerRTQ1
        {
            [QcValue(87, QcValueType.ProgenesisIdentification, false, "AUCTICQ1")]
            get;
            set;
        }
        public double TICPerRTQ2
        {
            [QcValue(88, QcValueType.ProgenesisIdentification, false, "AUCTICQ2")]
            get;
            set;
        }
        public double TICPerRTQ3
        {
            [QcValue(89, QcValueType.ProgenesisIdentification, false, "AUCTICQ3")]
            get;
            set;
        }
        public double TICPerRTQ4
        {
            [QcValue(90, QcValueType.ProgenesisIdentification, false, "AUCTICQ4")]
            get;
            set;
        }

        public double TICRatioQ2
        {
            [QcValue(91, QcValueType.ProgenesisIdentification, false, "TICRatioQ2")]
            get;
            set;
        }
        public double TICRatioQ3
        {
            [QcValue(92, QcValueType.ProgenesisIdentification, false, "TICRatioQ3")]
            get;
            set;
        }
        public double TICRatioQ4
        {
            [QcValue(93, QcValueType.ProgenesisIdentification, false, "TICRatioQ4")]
            get;
            set;
        }

        public float TICChangeRatioQ2
        {
            [QcValue(94, QcValueType.ProgenesisIdentification, false, "TICChangeRatioQ2")]
            get;
            set;
        }
        public float TICChangeRatioQ3
        {
            [QcValue(95, QcValueType.ProgenesisIdentification, false, "TICChangeRatioQ3")]
            get;
            set;
        }
        public float TICChangeRatioQ4
        {
            [QcValue(96, QcValueType.ProgenesisIdentification, false, "TICChangeRatioQ4")]
            get;
            set;
        }


        /// <summary>
        /// Concatenates the MS1 shifts of all runs in run order; a run without calibration values
        /// contributes nothing.
        /// </summary>
        [QcValue(50, QcValueType.ProgenesisIdentification, true, "EG_PPM")]
        public double[] getRawMS1MassShiftsInPPM()
        {
            List<double> shifts = new List<double>();
            foreach(Run run in this)
            {
                shifts.AddRange(getPPMShifts(run.m1MassCalibration));
            }
            return shifts.ToArray();
        }
        /// <summary>
        /// MS2 counterpart of getRawMS1MassShiftsInPPM, reading each run's m2MassCalibration.
        /// </summary>
        [QcValue(49, QcValueType.ProgenesisIdentification, true, "EG_PPM")]
        public double[] getRawMS2MassShiftsInPPM()
        {
            List<double> shifts = new List<double>();
            foreach (Run run in this)
            {
                shifts.AddRange(getPPMShifts(run.m2MassCalibration));
            }
            return shifts.ToArray();
        }

        private double[] getPPMShifts(AMassRecalibration calibration)
        {
            List<double> ppms = new List<double>();
            // A null calibration or null recal values gives an empty array instead of an
            // exception.
            if (calibration != null && calibration.getRecalValues() != null)
            {
                MassRecalEntry[] entries = calibration.getRecalValues();
                foreach (MassRecalEntry entry in entries)
                {
                    double delta = entry.PredictedMZ - entry.MeassuredMZ;
                    // Example: predicted 500.0, measured 500.001 gives delta -0.001 and -0.001 /
                    // 500.0 * 1000000 = -2 ppm; a positive value means the measured m/z lies below
                    // the predicted one.
                    double deltaPPM = delta / entry.PredictedMZ * 1000000;
                    // A PredictedMZ of zero makes the division infinite or NaN; such entries are
                    // dropped so they do not enter the QC arrays.
                    if (!Double.IsNaN(deltaPPM) && !Double.IsInfinity(deltaPPM))
                        ppms.Add(deltaPPM);
                }
            }
            return ppms.ToArray();
        }

        public double MS2_PRECZ_1
        {
            [QcValue(97, QcValueType.ProgenesisIdentification, false, "PSM Charge 1")]
            get;
            set;
        }
        public double MS2_PRECZ_2
        {
            [QcValue(98, QcValueType.ProgenesisIdentification, false, "PSM Charge 2")]
            get;
            set;
        }
        public double MS2_PRECZ_3
        {
            [QcValue(99, QcValueType.ProgenesisIdentification, false, "PSM Charge 3")]
            get;
            set;
        }
        public double MS2_PRECZ_4
        {
            [QcValue(100, QcValueType.ProgenesisIdentification, false, "PSM Charge 4")]
            get;
            set;
        }
        public double MS2_PRECZ_5
        {
            [QcValue(101, QcValueType.ProgenesisIdentification, false, "PSM Charge 5")]
            get;
            set;
        }
        public double MS2_PRECZ_MORE
        {
            [QcValue(102, QcValueType.ProgenesisIdentification, false, "PSM Charge > 5")]
            get;
            set;
        }
        public double MS2_PRECZ_LIKELY_1
        {
            [QcValue(103, QcValueType.ProgenesisIdentification, false, "PSM Charge Likely 1")]
            get;
            set;
        }
        public double MS2_PRECZ_LIKELY_MULTI
        {
            [QcValue(104, QcValueType.ProgenesisIdentification, false, "PSM Charge Likely multi")]
            get;
            set;
        }
        

        public double DeltaPPMBeforeMS1
        {
            [QcValue(46, QcValueType.ProgenesisIdentification, false, "DeltaPPMBeforeMS1")]
            get
            {
                // Mean over runs: runs with 2.0 and 4.0 give 6.0 / 2 = 3.0. Unlike getPPMShifts
                // there is no null check, so every run needs an m1MassCalibration; with no runs
                // the result is 0 / 0, which is NaN.
                double avg = 0;
                foreach (Run run in this)
                {
                    avg += run.m1MassCalibration.Delta_PMM_Before;
                }
                return avg / this.runPerMZRange.Count;
            }
        }
        public double DeltaPPMAfterMS1
        {
            [QcValue(47, QcValueType.ProgenesisIdentification, false, "DeltaPPMAfterMS1")]
            get
            {
                // Same averaging as DeltaPPMBeforeMS1, using each run's post-recalibration MS1
                // value.
                double avg = 0;
                foreach (Run run in this)
                {
                    avg += run.m1MassCalibration.Delta_PMM_After;
                }
                return avg / this.runPerMZRange.Count;
            }
        }

        public double DeltaPPMBeforeMS2
        {
            [QcValue(44, QcValueType.ProgenesisIdentification, false, "DeltaPPMBeforeMS2")]
            get
            {
                // Same averaging as DeltaPPMBeforeMS1, using the MS2 calibration's value before
                // recalibration.
                double avg = 0;
                foreach (Run run in this)
                {
                    avg += run.m2MassCalibration.Delta_PMM_Before;
                }
                return avg / this.runPerMZRange.Count;
            }
        }
        public double DeltaPPMAfterMS2
        {
            [QcValue(45, QcValueType.ProgenesisIdentification, false, "DeltaPPMAfterMS2")]
            get
            {
                // Same averaging as DeltaPPMBeforeMS1, using the MS2 calibration's value after
                // recalibration.
                double avg = 0;
                foreach (Run run in this)
                {
                    avg += run.m2MassCalibration.Delta_PMM_After;
                }
                return avg / this.runPerMZRange.Count;
            }
        }

        public double ExecutionTimeSearchSpaceCreation
        {
            get
            {
                // Search-space creation time is digestion seconds plus modification seconds.
                return this.searchSpaceResults.digestionTimeInSeconds + this.searchSpaceResults.modifyTimeInSeconds;
            }
        }

        public double ExecutionTimeRawFileProcessing
        {
            get
            {
                return this.rawFileResults.executionTime;
            }
        }

        public double ExecutionTimeCalibrationSearch
        {
            get
            {
                // Any exception thrown by a run while summing turns the whole total into NaN; the
                // first-search and other-search totals below have no such guard and let exceptions
                // propagate.
                try{
                    double ret = 0;
                    foreach (Run run in this)
                    {
                        ret += run.ExecutionTimeCalibrationSearch;
                    }
                    return ret;
                }catch(Exception){
                    return Double.NaN;
                }
            }
        }

        public double ExecutionTimeFirstSearch
        {
            get
            {
                // Total over all runs, not an average, e.g. runs taking 10 and 15 seconds give 25.
                double ret = 0;
                foreach (Run run in this)
                {
                    ret += run.ExecutionTimeFirstSearch;
                }
                return ret;
            }
        }

        public double ExecutionTimeOtherSearches
        {
            get
            {
                double ret = 0;
                foreach (Run run in this)
                {
                    ret += run.ExecutionTimeOtherSearches;
                }
                return ret;
            }
        }

        public double ExecutionTimeQCCalculations { get; set; }

        #region Constructors
        /// <summary>
        /// The FASTA list is copied element by element into an array, so later changes to the
        /// caller's list do not change this instance.
        /// </summary>
        public SuperRun(List<ManagedFASTAFile> fastaFiles, string rawFilePath, int nrOfSearches)
        {
            this.rawFilePath = rawFilePath;
            this.rawFileName = Path.GetFileName(rawFilePath);
            this.nrOfSearches = nrOfSearches;
            this.mainSearchManagedFastas = new ManagedFASTAFile[fastaFiles.Count];

            for (int i = 0; i < fastaFiles.Count; i++)
            {
                this.mainSearchManagedFastas[i] = fastaFiles[i];
            }

            // One empty SearchObject per search slot, so the searches list holds nrOfSearches
            // entries right after construction.
            this.searches = new OwnedListLib.OwnedList<SuperRun, SearchObject>(this);
            for (int i = 0; i < this.nrOfSearches; i++)
            {
                this.searches.Add(new SearchObject());
            }

            this.runPerMZRange = new OwnedListLib.OwnedList<SuperRun, Run>(this);

            this.precursors = new OwnedListLib.OwnedList<SuperRun, Precursor>(this);

        }

        /// <summary>
        /// mainSearchManagedFastas stays null here, so getFastaNames and getFastaFiles throw
        /// NullReferenceException on an instance built this way unless it is assigned later.
        /// </summary>
        public SuperRun(string rawFilePath, int nrOfSearches)
        {
            this.rawFilePath = rawFilePath;
            this.rawFileName = Path.GetFileName(rawFilePath);
            this.nrOfSearches = nrOfSearches;
            this.mainSearchManagedFastas = null;

            this.searches = new OwnedListLib.OwnedList<SuperRun, SearchObject>(this);
            for (int i = 0; i < this.nrOfSearches; i++)
            {
                this.searches.Add(new SearchObject());
            }

            this.runPerMZRange = new OwnedListLib.OwnedList<SuperRun, Run>(this);

            this.precursors = new OwnedListLib.OwnedList<SuperRun, Precursor>(this);
        }

        /// <summary>
        /// Only the precursor list is created; runPerMZRange and searches stay null until assigned,
        /// so enumerating runs before then throws.
        /// </summary>
        public SuperRun() 
        {
            this.precursors = new OwnedListLib.OwnedList<SuperRun, Precursor>(this);
        }
        #endregion

        /// <summary>
        /// Lets each precursor clear its own data before emptying the owned list;
        /// precursorDictionary keeps its entries, which getPrecursors and findPrecursor still
        /// return.
        /// </summary>
        public void clearAll()
        {
            foreach (Precursor prec in this.precursors)
            {
                prec.clearAll();
            }
            this.precursors.Clear();
        }


        /// <summary>
        /// Get a list of the Fasta file names used for searching this file
        /// </summary>
        /// <returns>Returns a list of the Fasta file names used for searching this file</returns>
        public string[] getFastaNames()
        {
            // Names come out in the same order as mainSearchManagedFastas.
            string[] ret = new string[this.mainSearchManagedFastas.Length];
            for (int i = 0; i < this.mainSearchManagedFastas.Length; i++)
            {
                ret[i] = this.mainSearchManagedFastas[i].Name;
            }
            return ret;
        }
        /// <summary>
        /// Add a run to this File
        /// </summary>
        /// <param name="run">The run</param>
        public void addRun(Run run)
        {
            // Each added run gets a fresh searchResultsPerSearch array with one null slot per
            // search, replacing any array it already had; the indexer setter does not do this.
            this.runPerMZRange.Add(run);
            run.searchResultsPerSearch = new SearchResults[this.nrOfSearches];
        }

        public void addPrecursor(Precursor p)
        {
            this.precursors.Add(p);
            // A later precursor with the same PICMID and charge overwrites this dictionary entry,
            // while the list keeps both.
            precursorDictionary[p.PICMID + "." + p.Charge] = p;
        }

        public Precursor findPrecursor(string modifiedSequence, int charge)
        {
            Precursor prec;
            // The key must be built exactly as in addPrecursor; a missing key leaves prec null, so
            // callers get null rather than an exception.
            this.precursorDictionary.TryGetValue(modifiedSequence + "." + charge, out prec);
            return prec;
        }

        /// <summary>
        /// Get a list of the Fasta files used for searching this file
        /// </summary>
        /// <returns>Returns a list of the Fasta file names used for searching this file</returns>
        public string getFastaFiles()
        {
            string ret = "";
            // getFastaNames rebuilds its array on every call, here twice per loop pass.
            for (int i = 0; i < this.getFastaNames().Length; i++)
            {
                ret += this.getFastaNames()[i] + ";";
            }
            // Example: names "a.fasta" and "b.fasta" build "a.fasta;b.fasta;" and the trailing
            // separator is cut off. With zero files ret is empty and Substring(0, -1) throws
            // ArgumentOutOfRangeException.
            return ret.Substring(0, ret.Length - 1);
        }

        /// <summary>
        /// Set the Analysis Schema of this run to be used for all following searches
        /// </summary>
        public void setAnalysisSchema(AbstractPropertiesProfile analysisProfile)
        {
            this.mainSearchAnalysisProfile = analysisProfile;
        }

        public string getAnalysisSchemaName()
        {
            // Throws NullReferenceException if setAnalysisSchema has not been called with a
            // profile.
            return this.mainSearchAnalysisProfile.getSchemaName();
        }


        public string RawFileName
        {
            [ReportableValue("Run", "RunName", EnvironmentVariables.SoftwareVersionType.All, ReportableInterface.ReportFormat.All, false, ReportableInterface.ReportFormat.Normal)]
            get
            {
                return this.rawFileName;
            }
        }

        #region Enumeration implementation

        public IEnumerator<Run> GetEnumerator()
        {
            // Yields runs in runPerMZRange order; every per-run loop in this class goes through
            // this enumerator.
            foreach (Run r in this.runPerMZRange)
            {
                yield return r;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion



        public void removeItem(OwnedListLib.AOwnedItem item)
        {
            // Removal re-sorts the affected owned list by the item type's ordering;
            // precursorDictionary is not touched, and items that are neither Precursor nor Run are
            // ignored.
            if (item is Precursor)
            {
                this.precursors.Remove((Precursor)item);
                this.precursors.Sort();
            }
            else if (item is Run)
            {
                this.runPerMZRange.Remove((Run)item);
                this.runPerMZRange.Sort();
            }
        }
        public Run this[int index1]
        {
            get
            {
                return this.runPerMZRange[index1];
            }
            set
            {
                // Replaces a run in place without allocating its searchResultsPerSearch, unlike
                // addRun.
                this.runPerMZRange[index1] = value;
            }
        }

        public Precursor[] getPrecursors()
        {
            // Returns a new array of the dictionary values, one per PICMID and charge key; later
            // additions do not change an array already returned.
            return precursorDictionary.Values.ToArray();
        }

        public Experiment getParent()
        {
            // The owner must be an Experiment, otherwise the cast throws InvalidCastException;
            // getChannel and getReportableParent depend on this.
            return (Experiment)this.getOwner();
        }

        public int getChannel()
        {
            return this.getParent().getChannel();
        }

        public void Abort()
        {
            // Only sets the flag; nothing in this class stops work because of it, but showInReport
            // then hides this run.
            this.aborted = true;
        }

        public bool Aborted
        {
            get
            {
                return this.aborted;
            }
        }


        public override long getID()
        {
            return this.ID;
        }

        public List<Precursor> getPrecursorsOfSamePG(Precursor prec)
        {
            // Compares protein-group IDs with Equals; prec itself is included when it is a
            // non-decoy in the dictionary, and decoy candidates are skipped even when prec is a
            // decoy.
            List<Precursor> ret = new List<Precursor>();
            foreach (Precursor cand in getPrecursors())
            {
                if (!cand.IsDecoy)
                {
                    if (prec.Meta.getPGsID().Equals(cand.Meta.getPGsID()))
                    {
                        ret.Add(cand);
                    }
                }
            }
            return ret;
        }

        public long nrOfPSMs(bool withinProteinFDR)
        {
            long nr = 0;
            foreach(var prec in this.getPrecursors())
            {
                if(prec.IsDecoy == false)
                {
                    // With withinProteinFDR false every non-decoy precursor counts; with true it
                    // also needs Meta.WithinProteinFDR and a non-decoy first protein group, so
                    // ProteinGroups needs at least one entry. Example: precursors with 3 and 5
                    // PSMs, only the first within FDR, give 8 or 3.
                    if ((withinProteinFDR && prec.Meta.WithinProteinFDR && prec.Meta.ProteinGroups[0].IsDecoy==false)
                        || withinProteinFDR == false)
                    {
                        nr += prec.NrOfPSMs;
                    }
                }
            }
            return nr;
        }

        public List<object> getChildren(ReportableInterface.ReportableConsumer consumer)
        {
            // Report children come from the owned list, not the dictionary, so same-key duplicates
            // all appear.
            return this.precursors.ToList<object>();
        }

        public object getReportableParent()
        {
            return this.getParent();
        }

        public bool showInReport(ReportableInterface.ReportableConsumer consumer)
        {
            // An aborted run is left out of reports; otherwise it is always shown.
            return this.Aborted == false;
        }

        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableInterface.ReportableConsumer consumer)
        {
            return true;
        }

        public bool allowGrouping(ReportableInterface.ReportableConsumer consumer)
        {
            return false;
        }

        public string getReportableContainerId(ReportableInterface.ReportableConsumer consumer)
        {
            // The raw file name serves as the report container ID, so two runs from files with the
            // same name share an ID.
            return this.RawFileName;
        }

        public Dictionary<string, string> getMetaInfo()
        {
            return null;
        }

        public void preApplyFilter(ReportableInterface.IValidateReportableFilter filters)
        {
            
        }
    }
}
