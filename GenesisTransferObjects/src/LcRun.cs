using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QualityControl.QCWriter;
using ReportManager.ReportAttributes;
using ReportableInterface;
using EnvironmentVariables;
using PelbeRex.Stats;
using OwnedListLib;
using KitFilePackageManagement;
using SmartAssembly.ReportUsage;
using GenesisEnvironmentUtil;
using Util = GenesisEnvironmentUtil.Util;
using MessageLoggerNS;
using Genesis.TransferObjects.Enums;
using ProteomicsTools.SpeclibCaching;
using ProteomicsTools.Data;
using Genesis.TransferObjects.Storage;
using PrecursorGroupStore = Genesis.TransferObjects.Storage.PrecursorGroupStore;

namespace Genesis.TransferObjects
{
    /// <summary>
    /// A run of LC/MS instrument.
    /// </summary>
    [ReportableClass("Run Report",
                        "Run",
                        typeof(LcRun),
                        typeof(Precursor),
                        0,
                        "REPORT_RUN_ICO",
                        true,
                        true, 1)]
    [QcClass("Run", typeof(LcRun), typeof(Precursor))]
    public class LcRun : ARunStoreOwner, IOwner, IEnumerable<Precursor>, IComparable<LcRun>, IReportable
    {
        public LcRun()
        {
            // The constructor fills the four QC time lists through their properties, so they start
            // out empty rather than null.
            this.precursors = new OwnedList<LcRun, Precursor>(this, -1);
            this.msInjectionTimes = new List<double>();
            this.ms2InjectionTimes = new List<double>();
            this.ms1RetentionTime = new List<double>();
            this.ms2RetentionTime = new List<double>();
            this.Channel1Labels = new Dictionary<short, string>();
        }

        /// <summary>
        /// Clear Precursor dictionary.
        /// </summary>
        public void clearPrecursorDictionary()
        {
            // Clears only the lookup, not the precursor list, so findPrecursor returns null
            // afterwards while enumeration still yields every precursor.
            if (precursorDictionary != null)
            {
                precursorDictionary.Clear();
            }
        }

        /// <summary>
        /// Clear all.
        /// </summary>
        public void clearAll()
        {
            // Unlike clearPrecursorDictionary, this assumes both collections exist; setting
            // FixedModification to null makes it throw. Each precursor is cleared before the list
            // is emptied, so none stays half-cleared while still in the list.
            fixedModificationList.Clear();
            precursorDictionary.Clear();
            targetProteins = null;

            foreach (Precursor p in precursors)
            {
                p.clearAll();
            }
            precursors.Clear();
        }
        
        /// <summary>
        /// Set target protein list.
        /// </summary>
        /// <param name="targetList">Target protein IDs.</param>
        /// <param name="type">Protein identify type.</param>
        public void setTargetList(List<string> targetList, TargetType type)
        {
            if (targetList != null)
            {
                // A null list or any other target type leaves the previous targetProteins
                // unchanged. The list is copied, so later changes to targetList are not seen.
                if (type == TargetType.AccessionId || type == TargetType.UniprotId)
                {
                    targetProteins = new string[targetList.Count()];
                    Array.Copy(targetList.ToArray(), targetProteins, targetList.Count());
                }
            }
        }

        /// <summary>
        /// Gets/sets the n from which the quantified target protein count was retrieved from.
        /// </summary>
        public int TargetProteinCount
        {
            get
            {
                return targetProteinCount;
            }
            set
            {
                targetProteinCount = value;
            }
        } 

        /// <summary>
        /// Gets/sets the median MS1 quantity.
        /// </summary>
        public float MedianMS1Quantity
        {
            get
            {
                return medianMS1Quantity;
            }
            set
            {
                medianMS1Quantity = value;
            }
        }

        #region FIELDS

        /// <summary>
        /// List of precursors.
        /// </summary>
        private OwnedList<LcRun, Precursor> precursors;        

        /// <summary>
        /// List of Fixed modification.
        /// </summary>
        private List<string> fixedModificationList = new List<string>();

        /// <summary>
        /// Precursors by modified sequence and charge.
        /// </summary>
        private Dictionary<string, Precursor> precursorDictionary = new Dictionary<string, Precursor>();

        /// <summary>
        /// Array of protein target list from targeted feature extraction. 
        /// </summary>
        private string[] targetProteins = null;

        /// <summary>
        /// Stores the n in the target protein list.
        /// </summary>
        private int targetProteinCount;
        
        /// <summary>
        /// The median MS1 quantity.
        /// </summary>
        private float medianMS1Quantity = float.NaN;

        /// <summary>
        /// Main search protease.
        /// </summary>
        private string mainSearchProtease = string.Empty;

        /// <summary>
        /// Number of ms scans in raw.
        /// </summary>
        private int msCountInRaw = 0;

        /// <summary>
        /// Number of msms scans in raw.
        /// </summary>
        private int msmsCountInRaw = 0;
        
        /// <summary>
        /// MSMS submitted count.
        /// </summary>
        private int msmsSubmittedCount = 0;

        /// <summary>
        /// Percent identified by MSMS.
        /// </summary>
        private double msmsPercentIdentified = double.NaN;

        /// <summary>
        /// Mass precision.
        /// </summary>
        private double massStd = double.NaN;
        
        /// <summary>
        /// Fasta file.
        /// </summary>
        private string fastaFile = string.Empty;

        private string trString = string.Empty;

        /// <summary>
        /// MS file summary key.
        /// </summary>
        private string metaKey = null;
        
        /// <summary>
        /// Reference peptide data count.
        /// </summary>
        private int referencePeptideDataCount = 0;

        /// <summary>
        /// Search engine name.
        /// </summary>
        private string searchEngineFilename;

        /// <summary>
        /// Raw file name. 
        /// </summary>
        private string rawFilename;

        /// <summary>
        /// qValue filter criteria.
        /// </summary>
        private double qValue = 0.0;

        /// <summary>
        /// UniqueProteotypicProteinCount.
        /// </summary>
        private int uniqueProteotypicProteinCount = 0;

        /// <summary>
        /// IRT endogenous peak capacity.
        /// </summary>
        private Single endogenousPeakCapacity = 0;

        /// <summary>
        /// Fensatix signature peptide peak capacity.
        /// </summary>
        private Single bgsPeptidesPeakCapacity = 0;

        /// <summary>
        /// Unique peptide counts of the first iRT time region.
        /// </summary>
        private int earlyUniquePICMIDCount = 0;

        /// <summary>
        /// Unique peptide charge count of the first iRT time region.
        /// </summary>
        private int earlyUniquePICMIDWithChargeCount = 0;

        /// <summary>
        /// Unique peptide counts of the third iRT time region.
        /// </summary>
        private int lateUniquePICMIDCount = 0;

        /// <summary>
        /// Average abs uncalibarted mass error.
        /// </summary>
        private float averageAbsUncalibratedMassError;

        /// <summary>
        /// Average abs calibarted mass error.
        /// </summary>
        private float averageAbsCalibratedMassError;

        /// <summary>
        /// Average MS1 intensity of peaks not identified as peptides.
        /// </summary>
        private float averageContaminantMS1Intensity;

        /// <summary>
        /// Unique peptide charge count of the third iRT time region.
        /// </summary>
        private int lateUniquePICMIDWithChargeCount = 0;

        /// <summary>
        /// Unique peptide counts of the second iRT time region.
        /// </summary>
        private int midUniquePICMIDCount = 0;

        /// <summary>
        /// Unique peptide charge count of the second iRT time region.
        /// </summary>
        private int midUniquePICMIDWithChargeCount = 0;

        /// <summary>
        /// Fragment count.
        /// </summary>
        private int fragmentCount;

        /// <summary>
        /// GigrMC SE unique peptide count.
        /// </summary>
        private int uniqueStrippedSequenceCount;

        /// <summary>
        /// Unique protein group count.
        /// </summary>
        private int seUniqueProteinGroupCount;
        
        /// <summary>
        /// Fensatix reference peptide median Q1 fragment intensity;
        /// </summary>
        private double refPeptideMedianQ1;
        
        /// <summary>
        /// Unique PICMID count.
        /// </summary>
        private int uniquePICMIDCount;

        /// <summary>
        /// Unique charged CMID count (count of peptides with more than 1 unique charge counts twice).
        /// </summary>
        private int uniqueCMIDCount;

        /// <summary>
        /// Unique PICMID with charge count.
        /// </summary>
        private int uniquePICMIDWithChargeCount;

        /// <summary>
        /// Unique charged CMID count (count of peptides with more than 1 unique charge counts twice).
        /// </summary>
        private int uniqueCMIDWithChargeCount;

        /// <summary>
        /// Proteotypic sequence ratio based on GigrMC results.
        /// </summary>
        private int proteotypicStrippedSequenceCount;

        /// <summary>
        /// Dynamic range of biomolecule.
        /// </summary>
        private double dynamicRange = 0;

        /// <summary>
        /// Missed cleavage peptide ratio.
        /// </summary>
        private double missedCleavageRatio = 0;
           
        /// <summary>
        /// Instrument dictionary.
        /// </summary>
        private Dictionary<string, EnumMassSpecFileTypes> instrumentFileDic = 
            new Dictionary<string,EnumMassSpecFileTypes> { { "Q Exactive", EnumMassSpecFileTypes.ThermoOrbitrapRaw } };
       
        /// <summary>
        /// Instrument name.
        /// </summary>
        private string instrumentName = null;

        /// <summary>
        /// Gradient length.
        /// </summary>
        private double gradientLength = 0.0;

        /// <summary>
        /// Sample injection timepoint.
        /// </summary>
        private List<double> msInjectionTimeList;
        private List<double> ms2InjectionTimeList;
        private List<double> ms1RetentionTimeList;
        private List<double> ms2RetentionTimeList;

        private double percentMaxMs2FillTimeIdentification = 0.0;
        private double percentNotMaxMs2FillTimeIdentification = 0.0;
        private double percentMaxMs1FillTime = 0.0;
        private double percentReachedMaxMs2FillTime = 0.0;
        private int numMs2ReachedMaxFillTime = 0;

        /// <summary>
        /// Filtered peak counts statistics.
        /// </summary>
        private List<int> filteredPeakCountList = null;

        #endregion
        public Dictionary<int, double> binnedRetentionTimeStandardDeviation = new Dictionary<int, double>();

        /// <summary>
        /// Get key-value meta data.
        /// </summary>
        /// <returns>Collection of key-value pairs.</returns>
        public Dictionary<string, string> getMetaInfo()
        {
            return null;
        } 

        #region PROPERTIES

        /// <summary>
        /// Gets/sets the meta data.
        /// </summary>
        public MetaRun MetaData
        { get; set; }

        /// <summary>
        /// TIC from AIRS data, if applicable
        /// </summary>
        public double[,] TIC
        { get; set; }

        /// <summary>
        /// TIC RT from AIRS data.
        /// </summary>
        public double[] TIC_RT
        {
            [QcValue(51, QcValueType.Single, true, null)]
            get
            {
                if (TIC != null)
                {
                    // TIC is read as a 2-row array: row 0 holds retention times, row 1 holds
                    // intensities, each GetLength(1) long. BlockCopy counts bytes, so 8 * length
                    // copies exactly one row of doubles; for a 2x500 array, 4000 bytes are copied
                    // from offset 0.
                    double[] TIC_RT = new double[TIC.GetLength(1)];
                    Buffer.BlockCopy(TIC, 0, TIC_RT, 0, 8 * TIC_RT.Length);
                    return TIC_RT;
                }
                return null;
            }
        }

        /// <summary>
        /// TIC intensity from AIRS data.
        /// </summary>
        public double[] TIC_Intensity
        {
            [QcValue(52, QcValueType.Single, true, null)]
            get
            {
                if (TIC != null)
                {
                    double[] TIC_Intensity = new double[TIC.GetLength(1)];
                    // The source offset skips row 0 in bytes. For a 2x500 array the copy starts at
                    // byte 4000 and takes the next 4000 bytes, the intensity row. Both getters
                    // allocate a new array on every call.
                    Buffer.BlockCopy(TIC, TIC_Intensity.Length * sizeof(double), TIC_Intensity, 0, 8 * TIC_Intensity.Length);
                    return TIC_Intensity;
                }
                return null;
            }
        }

        /// <summary>
        /// Filtered peak counts statistics.
        /// </summary>
        public List<int> filteredPeakCounts
        {
            [QcValue(55, QcValueType.Single, true, null)]
            get
            {
                return filteredPeakCountList;
            }
            set
            {
                filteredPeakCountList = value;
            }
        }

        /// <summary>
        /// Gets/sets the summary of Run.
        /// </summary>
        public string Summary
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets the boolean value (mainly from GUI) whether to abort the creation of metrics.
        /// </summary>
        public bool Abort
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the ms file summary key.
        /// </summary>
        public string Key
        {
            get 
            {
                // The key is computed once from the raw file name, extension and search engine
                // file name. Setting those later does not change it.
                if (metaKey == null)
                {
                    metaKey = SpectralLibraryExtension.getGenesisRunSummaryKey(RawFileName, RawFileExtension, SearchEngineFileName);
                }
                return metaKey;
            }
        }

        /// <summary>
        /// Gets/sets the file ID.
        /// </summary>
        public int FileId
        { get; set; }

        /// <summary>
        /// Gets the boolean value of whether Run has qValue.
        /// </summary>
        /// <returns>true if Run has qValue.</returns>
        public bool HasQValue()
        {
            // Only results of this program's own search engine count as having q-values.
            return (SearchEngine == ProteomicsTools.Data.SearchEngine.SearchEngine);
        }

        /// <summary>
        /// Gets/sets the gradient length.
        /// </summary>
        public double GradientLength
        {
            get
            {
                return gradientLength;
            }
            set
            {
                gradientLength = value;
            }           
        }

        /// <summary>
        /// Gets/sets the search result directory path.
        /// </summary>
        public string SearchResultDirectoryPath
        { get; set; }

        /// <summary>
        /// Gets/sets percent of max ms2 fill time identification.
        /// </summary>
        public double PercentIdentificationAtMaxMs2FillTime
        {
            [QcValue(62, QcValueType.Single, false, null)]
            get
            {
                return percentMaxMs2FillTimeIdentification;
            }
            set
            {
                percentMaxMs2FillTimeIdentification = value;
            }
        }

        /// <summary>
        /// Gets/sets percent of not max ms2 fill time identification.
        /// </summary>
        public double PercentIdentitifedAtNotMaxMs2FillTime
        {
            [QcValue(67, QcValueType.Single, false, null)]
            get
            {
                return percentNotMaxMs2FillTimeIdentification;
            }
            set
            {
                percentNotMaxMs2FillTimeIdentification = value;
            }
        }

        /// <summary>
        /// Gets/sets percent ms1 max fill times.
        /// </summary>
        public double PercentReachedMaxMS1FillTime
        {
            [QcValue(64, QcValueType.Single, false, null)]
            get
            {
                return percentMaxMs1FillTime;
            }
            set
            {
                percentMaxMs1FillTime = value;
            }
        }

        /// <summary>
        /// Gets/sets the ms injection time.
        /// </summary>
        public List<double> msInjectionTimes
        {
            [QcValue(53, QcValueType.Single, true, null)]
            get
            {
                return msInjectionTimeList;
            }
            set
            {
                msInjectionTimeList = value;
            }
        }
        
        /// <summary>
        /// Gets/sets ms2 injection time.
        /// </summary>
        public List<double> ms2InjectionTimes
        {
            [QcValue(54, QcValueType.Single, true, null)]
            get
            {
                return ms2InjectionTimeList;
            }
            set
            {
                ms2InjectionTimeList = value;
            }
        }

        /// <summary>
        /// Gets/sets ms1 retention time.
        /// </summary>
        public List<double> ms1RetentionTime
        {
            [QcValue(63, QcValueType.Single, true, null)]
            get
            {
                return ms1RetentionTimeList;
            }
            set
            {
                ms1RetentionTimeList = value;
            }
        }

        /// <summary>
        /// Gets/sets ms2 retention time.
        /// </summary>
        public List<double> ms2RetentionTime
        {
            [QcValue(66, QcValueType.Single, true, null)]
            get
            {
                return ms2RetentionTimeList;
            }
            set
            {
                ms2RetentionTimeList = value;
            }
        }

        /// <summary>
        /// Gets/sets percent of max ms2 fill time reaching.
        /// </summary>
        public double PercentReachedMaxMS2FillTime
        {
            [QcValue(65, QcValueType.Single, false, null)]
            get
            {
                return percentReachedMaxMs2FillTime;
            }
            set
            {
                percentReachedMaxMs2FillTime = value;
            }
        }

        /// <summary>
        /// Gets/sets number of ms2 that does not reach max ms2 fill time.
        /// </summary>
        public int NumMS2NotReachedMaxFillTime
        {
            [QcValue(68, QcValueType.Single, false, null)]
            get
            {
                // The property name and the field name disagree; both read and write the same
                // count.
                return numMs2ReachedMaxFillTime;
            }
            set
            {
                numMs2ReachedMaxFillTime = value;
            }
        }

        #endregion
        #region METHODS
        /// <summary>
        /// Gets the boolean value whether Run is empty.
        /// </summary>
        /// <returns>true if Run is empty.</returns>
        public bool isEmpty()
        {
            return (precursors.Count == 0);
        }

        /// <summary>
        /// Gets parent object.
        /// </summary>
        /// <returns>Experiment.</returns>
        public Experiment getParent()
        {
            // The owner is cast to Experiment; a run without an owner, or owned by anything else,
            // makes every parent-based member fail.
            return (Experiment)getOwner();
        }

        /// <summary>
        /// Compares this instance to a specified object and returns an integer that indicates
        /// whether the raw file name of this instance precedes, follows, or appears in the same 
        /// position in the sort order as the specified object.
        /// </summary>
        /// <param name="obj">An object with which to compare.</param>
        /// <returns>A 32-bit signed integer that indicates whether this instance precedes, follows, 
        /// or appears in the same position in the sort order as the specified object.</returns>
        public int CompareTo(LcRun obj)
        {
            if (obj != null)
            {
                // Runs sort by raw file name with the culture-sensitive string comparison. A null
                // argument sorts after this run; a null RawFileName on this run throws.
                return this.RawFileName.CompareTo(obj.RawFileName);
            }
            return 1;
        }

        /// <summary>
        /// GetEnumerator.
        /// </summary>
        /// <returns>Precursors.</returns>
        public IEnumerator<Precursor> GetEnumerator()
        {
            // This enumerates the live precursor list, so adding or removing precursors during a
            // loop throws.
            return precursors.Cast<Precursor>().GetEnumerator();
        }

        /// <summary>
        /// Gets child objects.
        /// </summary>
        /// <param name="consumer">Application that consumes report.</param>
        /// <returns>List of children.</returns>
        public List<object> getChildren(ReportableConsumer consumer)
        {
            return this.ToList<object>();
        }

        /// <summary>
        /// Gets a parent object.
        /// </summary>
        /// <returns>Experiment.</returns>
        public object getReportableParent()
        {
            return this.getParent();
        }

        /// <summary>
        /// Applies filter to Precursors.
        /// </summary>
        /// <param name="filters">Filter to apply.</param>
        public void preApplyFilter(IValidateReportableFilter filters)
        {
        }

        /// <summary>
        /// Gets boolean value of whether this instance is in the report.
        /// </summary>
        /// <param name="consumer">Reportable consumer.</param>
        /// <returns>true unless aborted.</returns>
        public bool showInReport(ReportableConsumer consumer)
        {
            return !this.Abort;
        }

        /// <summary>
        /// Gets boolean value of whether this instance in current version is visible.
        /// </summary>
        /// <param name="softwareVersion">software version.</param>
        /// <param name="consumer">Reportable consumer.</param>
        /// <returns>true if currently visibile.</returns>
        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer)
        {
            return true;
        }

        /// <summary>
        /// Gets boolean value of whether grouping this instance is allowed.
        /// </summary>
        /// <param name="consumer">Reportable consumer.</param>
        /// <returns>always false.</returns>
        public bool allowGrouping(ReportableConsumer consumer)
        {
            return false;
        }

        /// <summary>
        /// Gets the report.
        /// </summary>
        /// <param name="consumer">Application that consumes report.</param>
        /// <returns>Raw file (without extension).</returns>
        public string getReportableContainerId(ReportableConsumer consumer)
        {
            if (consumer == ReportableConsumer.R_Consumer)
            {
                // The R report id drops the last four characters, assuming a three-letter
                // extension with its dot, so "run01.raw" becomes "run01". Names shorter than four
                // characters make Substring throw. Consumers other than R and the GUI get null.
                return this.RawFileName.Substring(0, this.RawFileName.Length - 4);
            }
            else if (consumer == ReportableConsumer.Gui_Consumer)
            {
                return this.RawFileName;
            }
            return null;
        }

        /// <summary>
        /// Sort by normalized quantity.
        /// </summary>
        public void sortByNormalizedQuantity()
        {
            foreach (Precursor p in precursors)
            {
                // A failure on one precursor is written to the console and does not stop the
                // others. Invalid precursors are skipped.
                try
                {
                    if (!p.Invalid)
                    {
                        p.sortByNormalizedQuantity();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Sort precursors by PICMID and mZ.
        /// </summary>
        public void sortByPICMIDMz()
        {
            this.precursors.Sort(Precursor.PICMIDMzComparer);
        }

        /// <summary>
        /// Add precursor to dictionary and list.
        /// </summary>
        /// <param name="p">Precursor to add.</param>
        public void addPrecursor(Precursor p)
        {
            this.precursors.Add(p);
            // The lookup key is the search engine modified sequence, a dot, then the charge, for
            // example "PEPTIDEK.2". findPrecursor must be called with the same format. A later
            // precursor with the same key replaces the earlier one in the dictionary, while both
            // stay in the list.
            precursorDictionary[p.SearchEngineModifiedSequence + "."  + p.Charge] = p;
        }

        /// <summary>
        /// Find precursor.
        /// </summary>
        /// <param name="picmidCharge">Peptide id with Charge value.</param>
        /// <returns>One Precursor.</returns>
        public Precursor findPrecursor(string picmidCharge)
        {
            Precursor result;
            // An unknown key is not an error; TryGetValue leaves result null, so callers get null
            // when nothing matches.
            precursorDictionary.TryGetValue(picmidCharge, out result);
            return result;
        }

        /// <summary>
        /// [] overload (read).
        /// </summary>
        /// <param name="index1">index.</param>
        /// <returns>Specified precursor.</returns>
        public Precursor this[int index1]
        {
            get
            {
                // An empty run returns null for any index. A non-empty run with an index out of
                // range still throws from the list.
                if(this.Any())
                {
                    return this.precursors[index1];
                }
                return null; 
            }
            set
            {
                this.precursors[index1] = value;
            }
        }

        /// <summary>
        /// Gets either the local or internal regression of the parent Experiment
        /// based on whether the local regression of each precursor is valid.
        /// </summary>
        public ARegression Regression
        { 
            get
            {
                bool isRunCalibrationValid = true;
                // The choice is made across all runs of the parent experiment, not just this run.
                // Aborted runs are ignored. One non-aborted run without a local regression makes
                // every run fall back to the linear regression.
                foreach (LcRun run in this.getParent())
                {
                    if (!run.Abort)
                    {
                        isRunCalibrationValid = (run.LocalRegression != null);
                        if (!isRunCalibrationValid)
                        {
                            break;
                        }
                    }
                }

                if (isRunCalibrationValid)
                {
                    // Every read of Regression reports usage, so getRMS and any other caller add a
                    // usage event on each call.
                    UsageCounter.ReportUsage("[Genesis] Experiment Local Regression Valid");
                }
                else
                {
                    UsageCounter.ReportUsage("[Genesis] Experiment Local Regression Invalid");
                }

                // Fallback order: the local regression when all non-aborted runs have one;
                // otherwise the external linear regression if it is set, else the internal one.
                // Each regression property reads its temporary file again, so this getter can
                // touch the disk up to three times.
                return isRunCalibrationValid ? this.LocalRegression : (this.ExternalLinearRegression == null ? this.InternalLinearRegression : this.ExternalLinearRegression);
            }
        }

        /// <summary>
        /// Gets/sets the external linear regression.
        /// </summary>
        public ARegression ExternalLinearRegression
        {
            set 
            {
                // Setting a regression writes straight to a temporary file instead of a field, so
                // the value lasts as long as the experiment's temporary folder.
                this.serializeRegression(value,"ExternalLinearRegression");
            }
            get
            {
                return this.unserializeRegression("ExternalLinearRegression");
            }
        }

        /// <summary>
        /// Gets/sets the internal linear regression.
        /// </summary>
        public ARegression InternalLinearRegression
        {
            set
            {
                this.serializeRegression(value, "InternalLinearRegression");
            }
            get
            {
                return this.unserializeRegression("InternalLinearRegression");
            }
        }

        /// <summary>
        /// Gets/sets the local regression.
        /// </summary>
        public ARegression LocalRegression
        {
            set 
            {
                this.serializeRegression(value, "LocalRegression");
            }
            get
            {                
                return this.unserializeRegression("LocalRegression");
            }
        }

        /// <summary>
        /// Gets regression for a certain regressionId.
        /// </summary>
        /// <param name="regressionId">regressionId.</param>
        /// <returns>regression for a given Id.</returns>
        private ARegression unserializeRegression(string regressionId)
        {
            // The file path depends on the parent experiment's temporary folder, the regression id
            // and this run's ID. Changing ID after saving makes the saved regression unreachable.
            // A missing file yields null, which Regression treats as having no calibration.
            string runRegressionPath = GenesisEnvironmentUtil.Util.getRunRegressionFilePath(this.getParent().getExperimentTempFolder(), regressionId, this.ID.ToString());
            if (File.Exists(runRegressionPath))
            {
                byte[] source = File.ReadAllBytes(runRegressionPath);
                return ARegression.ParseRegression(CachingFramework.BinaryConverter.readString(source));
            }
            return null;
        }

        /// <summary>
        /// Serialize regression.
        /// </summary>
        /// <param name="regression">Regression to serialize.</param>
        /// <param name="regressionId">Regression Id.</param>
        private void serializeRegression(ARegression regression, string regressionId)
        {
            try
            {
                // Any failure while writing, including a null regression (Serialize is then called
                // on null), is logged to this run's message channel and swallowed. The setter
                // returns normally, and a later get may return an older file or null.
                string runRegressionPath = GenesisEnvironmentUtil.Util.getRunRegressionFilePath(this.getParent().getExperimentTempFolder(), regressionId, this.ID.ToString());
                string value = regression.Serialize(true, null);
                FileUtil.ToFile(CachingFramework.BinaryConverter.toByte(value), runRegressionPath);
            }
            catch (Exception exc)
            {
                MessageLogger.getInstance().logLine("Calibration serialization error", ErrorLevel.Error, MessageType.Standard, exc, this.getMessageChannel());
            }
        }

        /// <summary>
        /// Gets/sets the Reference peptide count.
        /// </summary>
        public int ReferencePeptideDataCount
        {
            get
            {
                return referencePeptideDataCount;
            }
            set
            {
                referencePeptideDataCount = value;
            }
        }      

        /// <summary>
        /// Gets/sets Main seearch protease.
        /// </summary>
        public string MainSearchProtease       
        {
            get
            {
                return mainSearchProtease;
            }
            set
            {
                mainSearchProtease = value;
            }
        }

        /// <summary>
        /// Gets/sets variable modification list.
        /// </summary>
        public HashSet<string> MainSearchVariableModifications { get; set; }

        /// <summary>
        /// Gets/sets the multiplicity of the design.
        /// </summary>
        public int Multiplicity { get; set; }

        /// <summary>
        /// Gets/sets ms count. 
        /// </summary>
        public int MsCount
        {
            [QcValue(30, QcValueType.Single, false, "MsCount")]
            get
            {
                return msCountInRaw;
            }
            set
            {
                msCountInRaw = value;
            }
        }

        /// <summary>
        /// Gets/sets MS/MS count.
        /// </summary>
        public int MsMsCount
        {
            [QcValue(31, QcValueType.Single, false, "MsMsCount")]
            get
            {
                return msmsCountInRaw;
            }
            set
            {
                msmsCountInRaw = value;
            }
        }

        /// <summary>
        /// Gets/sets MS/MS submtted count.
        /// </summary>
        public int MsMsSubmitted
        {
            get
            {
                return msmsSubmittedCount;
            }
            set
            {
                msmsSubmittedCount = value;
            }
        }

        /// <summary>
        /// Gets/sets MS/MS percent identified.
        /// </summary>
        public double MsMsPercentIdentified
        {
            get
            {
                return msmsPercentIdentified;
            }
            set
            {
                msmsPercentIdentified = value;
            }
        }

        /// <summary>
        /// Gets/sets Mass accuracy. 
        /// </summary>
        public double MassStandardDeviation
        {
            get
            {
                return massStd;
            }
            set
            {
                massStd = value;
            }
        }

        /// <summary>
        /// Gets/sets fixed modifications.
        /// </summary>
        public List<string> FixedModification
        {
            get
            {
                return fixedModificationList;
            }
            set
            {
                fixedModificationList = value;
            }
        }

        /// <summary>
        /// Gets/sets Fasta file.
        /// </summary>
        public string FastaFile
        {
            get
            {
                return fastaFile;
            }
            set
            {
                fastaFile = value;
            }
        }

        /// <summary>
        /// Gets/sets the run's predicted retention times of the iRT reference peptides, as
        /// "peptide:value|peptide:value" (empty when the run's regression is missing or too weak).
        /// </summary>
        public string TRString
        {
            get
            {
                return trString;
            }
            set
            {
                trString = value;
            }
        }

        #region RAW-dependent properties

        /// <summary>
        /// Gets/sets the directory of the raw file. 
        /// </summary>
        public string RawFileDirectoryPath
        { get; set; }

        /// <summary>
        /// Gets/sets the raw file file extension. 
        /// </summary>
        public string RawFileExtension
        { get; set; }

        /// <summary>
        /// Gets/sets whether the raw file exists.
        /// </summary>
        public bool RawFileExists
        { get; set; }

        /// <summary>
        /// Gets the raw file type.
        /// </summary>
        public EnumMassSpecFileTypes RawFileType
        {
            get
            {
                EnumMassSpecFileTypes result = EnumMassSpecFileTypes.Other;
                // A known extension always wins. The instrument name table is consulted only when
                // no extension is set, and only "Q Exactive" maps to a type; anything else gives
                // Other.
                if (RawFileExtension != null)
                {
                    return FileUtil.getMassSpecFileTypeFromExtension(RawFileExtension);
                }
                else if (InstrumentName != null && instrumentFileDic.TryGetValue(instrumentName, out result))
                {
                    return result;
                }
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Gets/sets search engine.
        /// </summary>
        public SearchEngine SearchEngine
        { get; set; }

        /// <summary>
        /// Gets/sets search engine file name.
        /// </summary>
        public string SearchEngineFileName
        {
            get
            {
                return searchEngineFilename;
            }
            set
            {
                searchEngineFilename = value;
            }
        }

        /// <summary>
        /// Gets/sets raw file name.
        /// </summary>
        public string RawFileName
        {
            get
            {
                return rawFilename;
            }
            set
            {
                rawFilename = value;
            }
        }

        /// <summary>
        /// Gets/sets qValue criteria.
        /// </summary>
        public double qValueThreshold
        {
            get
            {
                return qValue;
            }
            set
            {
                qValue = value;
            }
        }

        /// <summary>
        /// Gets root mean square from regression.
        /// </summary>
        /// <returns>Root mean square value if possible to gather, NaN otherwise.</returns>
        public double getRMS()
        {
            ARegression linearRegression = this.Regression;
            if (linearRegression != null)
            {
                // R squared is recomputed from the regression's own x and y values before reading
                // it. The value returned is that R squared, and NaN when no regression is
                // available.
                linearRegression.calcRSquared(linearRegression.getXValues(), linearRegression.getYValues());
                return linearRegression.getRSquared();
            }
            return Double.NaN;
        }

        /// <summary>
        /// Gets decoy count.
        /// </summary>
        /// <returns>Number of decoys.</returns>
        public int getDecoyCount()
        {
            int result = 0;
            foreach (Precursor p in this)
            {
                // Only decoys whose apex channel exists and is significant are counted.
                if (p.IsDecoy && p.ApexChannel != null && p.ApexChannel.IsSignificant)
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets/sets max missed cleavage count.
        /// </summary>
        public int MaxMissedCleavage
        { get; set; }

        /// <summary>
        /// Gets/sets min peptide length.
        /// </summary>
        public int MinPeptideLength
        { get; set; }

        /// <summary>
        /// Gets/sets max peptide length. 
        /// </summary>
        public int MaxPeptideLength
        { get; set; }

        /// <summary>
        /// Gets/sets max quant protein count.
        /// </summary>
        public int MaxQuantEvidenceFileBasedProteinGroupCount
        { get; set; }

        /// <summary>
        /// Gets unique protypic protein count.
        /// </summary>
        public int UniqueProteotypicProteinCount
        {
            get
            {
                return uniqueProteotypicProteinCount;
            }
            set
            {
                uniqueProteotypicProteinCount = value;
            }
        }

        /// <summary>
        /// Gets IRT endogenous peak capacity.
        /// </summary>
        public Single EndogenousPeakCapacity
        {
            [QcValue(38, QcValueType.Single, false, "ExtensivePeakCapacity")]
            get
            {
                return endogenousPeakCapacity;
            }
            set
            {
                endogenousPeakCapacity = value;
            }
        }

        /// <summary>
        /// Gets Fensatix Signature Peptide peak capacity.
        /// </summary>
        public Single FensatixReferencePeptidesPeakCapacity
        {
            [QcValue(36, QcValueType.Single, false, "PeakCapacity")]
            get
            {
                return bgsPeptidesPeakCapacity;
            }
            set
            {
                bgsPeptidesPeakCapacity = value;
            }
        }

        /// <summary>
        /// Gets unique PICMID count that were eluted in the first iRT time region.
        /// </summary>
        public int EarlyUniquePICMIDCount
        {
            [QcValue(29, QcValueType.Single, false, "EarlyElutingPICMIDCount")]
            get
            {
                return earlyUniquePICMIDCount;
            }
            set
            {
                earlyUniquePICMIDCount = value;
            }
        }

        /// <summary>
        /// Gets Unique PICM with charge count that were eluted in the first iRT time reigon.
        /// </summary>
        public int EarlyUniquePICMIDWithChargeCount
        {
            get
            {
                return earlyUniquePICMIDWithChargeCount;
            }
            set
            {
                earlyUniquePICMIDWithChargeCount = value;
            }
        }

        /// <summary>
        /// Gets unique PICMID count that were eluted in the third iRT time region.
        /// </summary>
        public int LateUniquePICMIDCount
        {
            [QcValue(28, QcValueType.Single, false, "LateUniquePICMIDCount")]
            get
            {
                return lateUniquePICMIDCount;
            }
            set
            {
                lateUniquePICMIDCount = value;
            }
        }

        /// <summary>
        /// Gets average abs uncalibrated mass error.
        /// </summary>
        public float AverageAbsUncalibratedMassError
        {
            [QcValue(44, QcValueType.Single, false, "UncalibratedMassAccuracy")]
            get
            {
                return averageAbsUncalibratedMassError;
            }
            set
            {
                averageAbsUncalibratedMassError = value;
            }
        }

        /// <summary>
        /// Gets average abs calibrated mass error.
        /// </summary>
        public float AverageAbsCalibratedMassError
        {
            [QcValue(45, QcValueType.Single, false, "CalibratedMassAccuracy")]
            get
            {
                return averageAbsCalibratedMassError;
            }
            set
            {
                averageAbsCalibratedMassError = value;
            }
        }

        /// <summary>
        /// Gets average MS1 intensity of peaks not identified as peptides.
        /// </summary>
        public float AverageContaminantMS1Intensity
        {
            [QcValue(48, QcValueType.Single, false, null)]
            get
            {
                return averageContaminantMS1Intensity;
            }
            set
            {
                averageContaminantMS1Intensity = value;
            }
        }

        /// <summary>
        /// Gets Unique PICM with charge count that were eluted in the third iRT time reigon.
        /// </summary>
        public int LateUniquePICMIDWithChargeCount
        {
            get
            {
                return lateUniquePICMIDWithChargeCount;
            }
            set
            {
                lateUniquePICMIDWithChargeCount = value;
            }
        }

        /// <summary>
        /// Gets unique PICMID count that were eluted in the second iRT time region.
        /// </summary>
        public int MidUniquePICMIDCount
        {
            [QcValue(27, QcValueType.Single, false, "MidUniquePICMIDCount")]
            get
            {
                return midUniquePICMIDCount;
            }
            set
            {
                midUniquePICMIDCount = value;
            }
        }

        /// <summary>
        /// Gets Unique PICM with charge count that were eluted in the third iRT time reigon.
        /// </summary>
        public int MidUniquePICMIDWithChargeCount
        {
            get
            {
                return midUniquePICMIDWithChargeCount;
            }
            set
            {
                midUniquePICMIDWithChargeCount = value;
            }
        }

        /// <summary>
        /// Gets/sets Fragment count.
        /// </summary>
        public int FragmentCount
        {
            get
            {
                return fragmentCount;
            }
            set
            {
                fragmentCount = value;
            }
        }

        /// <summary>
        /// Gets the count of fragment ions that have invalid Fragment Ion Types.
        /// </summary>        
        public int InvalidFragmentIonTypeCount
        {
            get
            {
                // This reads a static counter on FragmentIon, so the value is shared by all runs
                // and is not specific to this one.
                return FragmentIon.invalidFragmentIonTypeCount;
            }
        }

        /// <summary>
        /// Gets the count of fragment ions that have invalid deltaMz.
        /// (for now: deltaMz = 0)
        /// </summary>        
        public int InvalidFragmentDeltaMzCount
        {
            get
            {
                return FragmentIon.invalidFragmentDeltaMzCount;
            }
        }

        /// <summary>
        /// Gets unique stripped sequence count.
        /// </summary>
        public int UniqueStrippedSequenceCount
        {
            get
            {
                return uniqueStrippedSequenceCount;
            }
            set
            {
                uniqueStrippedSequenceCount = value;
            }
        }

        /// <summary>
        /// Gets SE unique protein group count.
        /// </summary>
        public int SEUniqueProteinGroupCount
        {
            [QcValue(41, QcValueType.Single, false, "UniqueProteinCount")]
            get
            {
                return seUniqueProteinGroupCount;
            }
            set
            {
                seUniqueProteinGroupCount = value;
            }
        }

        /// <summary>
        /// Gets/sets fensatix reference peptide median Q1 intensity.
        /// </summary>
        public double RefPeptideMedianQ1
        {
            get
            {
                return refPeptideMedianQ1;
            }
            set
            {
                refPeptideMedianQ1 = value;
            }
        }

        /// <summary>
        /// Gets SE unique accessionId count.
        /// </summary>
        public int SEUniqueAccessionIdCount
        { get; set; }

        /// <summary>
        /// Gets fensatix core protein group count.
        /// </summary>
        public int bgsUniqueProteinGroupCount
        { get; set; }

        /// <summary>
        /// Gets fensatix core accession id count.
        /// </summary>
        public int bgsUniqueAccessionIdCount
        { get; set; }

        /// <summary>
        /// Gets unique PICMID count.
        /// </summary>
        public int UniquePICMIDCount
        {
            [QcValue(26, QcValueType.Single, false, "PICMIDCount")]
            get
            {
                return uniquePICMIDCount;
            }
            set
            {
                uniquePICMIDCount = value;
            }
        }

        /// <summary>
        /// Gets unique charged CMID count (count of peptides with more than 1 unique charge counts twice).
        /// </summary>
        public int UniqueCMIDCount
        {
            get
            {
                return uniqueCMIDCount;
            }
            set
            {
                uniqueCMIDCount = value;
            }
        }

        /// <summary>
        /// Gets unique PICMID with charge count.
        /// </summary>
        public int UniquePICMIDWithChargeCount
        {
            [QcValue(39, QcValueType.Single, false, "AssayCount")]
            get
            {
                return uniquePICMIDWithChargeCount;
            }
            set
            {
                uniquePICMIDWithChargeCount = value;
            }
        }

        /// <summary>
        /// Gets unique charged CMID count (count of peptides with more than 1 unique charge counts twice).
        /// </summary>
        public int UniqueCMIDWithChargeCount
        {
            get
            {
                return uniqueCMIDWithChargeCount;
            }
            set
            {
                uniqueCMIDWithChargeCount = value;
            }
        }

        /// <summary>
        /// Gets proteotypic sequence ratio based on GigrMC results.
        /// </summary>
        public int ProteotypicStrippedSequenceCount
        {
            get
            {
                return proteotypicStrippedSequenceCount;
            }
            set
            {
                proteotypicStrippedSequenceCount = value;
            }
        }       

        /// <summary>
        /// Get/Set boolean value of whether the analysis was based on include contaminants in the search.
        /// </summary>
        public bool IncludeContaminants
        {
            get;
            set;
        }

        /// <summary>
        /// Get/Set boolean value of whether the analysis was based on a dependent search.
        /// </summary>
        public bool DependentSearch
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets a metric based on the number of broadly eluting peptides in the early region of a run.
        /// </summary>
        /// <remarks>
        /// Counts the following:
        /// - Peptides where early ratio ((FWHM: 95th precent - 5th percent) / early iRT length) >= 0.7
        /// 
        /// Equality is as follows:
        /// a = these counts / all counts
        /// 
        /// Targets and Decoys are evaluated as individual counts.
        /// </remarks>
        public double EarlyBroadElutingPepRatio
        { get; set; }

        /// <summary>
        /// Gets/sets a metric based on the number of broadly eluting peptides in the late region of a run.
        /// </summary>
        /// <remarks>
        /// Counts the following:
        /// - Peptides where early ratio ((FWHM: 95th precent - 5th percent) / early iRT length) >= 0.7
        /// 
        /// Equality is as follows:
        /// a = these counts / all counts
        /// 
        /// Targets and Decoys are evaluated as individual counts.
        /// </remarks>
        public double LateBroadElutingPepRatio
        { get; set; }

        /// <summary>
        /// Gets/sets a metric based on the number of broadly eluting peptides overall in a run.
        /// </summary>
        /// <remarks>
        /// Counts the following:
        /// - Peptides where early ratio ((FWHM: 95th precent - 5th percent) / early iRT length) >= 0.7
        /// - Peptides where late ratio ((FWHM: 95th precent - 5th percent) / late iRT length) >= 0.7
        /// 
        /// Equality is as follows:
        /// a = these counts / all counts
        /// 
        /// Targets and Decoys are evaluated as individual counts.
        /// </remarks>
        public double BroadElutingPepRatio
        { get; set; }

        /// <summary>
        /// Gets/sets mean FWHM of all precursors in a given run.
        /// </summary>
        public double MedianFWHM
        { get; set; }

        /// <summary>
        /// Gets/sets the difference between the 25th and 75 percentile iRT values, 
        /// representing the middle 50%. 
        /// </summary>
        public double iRT_IQR
        { get; set; }

        /// <summary>
        /// Gets/sets the difference between the 25th and 75 percentile of peptide
        /// id rate, representing the middle 50%. 
        /// </summary>
        public double PepIdRateIQR
        { get; set; }

        /// <summary>
        /// Gets/sets dynamic range of biomolecule.
        /// </summary>
        public double DynamicRange
        {
            [QcValue(25, QcValueType.Single, false, "DynamicRange")]
            get
            {
                return dynamicRange;
            }
            set
            {
                dynamicRange = value;
            }
        }

        /// <summary>
        /// Gets/sets missed cleavage pepetide ratio.
        /// </summary>
        public double MissedCleavageRatio
        {
            [QcValue(24, QcValueType.Single, false, "MissedCleavageRatio")]
            get
            {
                return missedCleavageRatio;
            }
            set
            {
                missedCleavageRatio = value;
            }
        }

        /// <summary>
        /// Gets/sets early retentiion length median.
        /// </summary>
        public double EarlyRetentionLengthMedian
        { get; set; }

        /// <summary>
        /// Gets/sets mid retentiion length median.
        /// </summary>
        public double MidRetentionLengthMedian
        { get; set; }
        
        /// <summary>
        /// Gets/sets middle retentiion length median.
        /// </summary>
        public double LateRetentionLengthMedian
        { get; set; }

        /// <summary>
        /// Gets/sets decoy protein counts.
        /// </summary>
        public int DecoyProteinCount
        { get; set; }

        /// <summary>
        /// Gets/sets instrument name.
        /// </summary>
        public string InstrumentName
        {
            get
            {
                return instrumentName;
            }
            set
            {
                instrumentName = value;
            }
        }

        /// <summary>
        /// Gets/sets Search experiment name.
        /// </summary>
        public string SearchExperimentName
        { get; set; }

        /// <summary>
        /// Gets/sets experiment file path.
        /// </summary>
        public string ExpFilePath
        { get; set; }

        #endregion
        #region PROPERTIES
        #region SPECLIBCACHING
        /// <summary>
        /// Index of this run in a collection.
        /// </summary>
        public int runIndex
        { get; set; }

        /// <summary>
        /// File nmae counter.
        /// </summary>
        public int FileNameCounter
        { get; set; }

        /// <summary>
        /// Channel1 label.
        /// </summary>
        public Dictionary<short, string> Channel1Labels
        { get; set; }

        /// <summary>
        /// Get the internal search engine calibration set..
        /// </summary>
        public List<Precursor> InternalSearchEngineCalibrationSet
        { get; set; }

        /// <summary>
        /// Return the precursors as a list.
        /// </summary>
        /// <returns>List of precurors.</returns>
        public List<Precursor> getPrecursors()
        {
            List<Precursor> result = new List<Precursor>();
            // Returns a new list, so changes to it do not affect the run's precursors.
            foreach(Precursor precursor in this)
            {
                result.Add(precursor);
            }
            return result;
        }

        /// <summary>
        /// Gets boolean value for whether run can utilize spectral cache.
        /// Based on availability of GigrMC search results and Ionquant results.
        /// </summary>
        public bool doCache
        {
            get
            {
                return this.getParent().doCaching;
            }            
        }

        /// <summary>
        /// Gets/sets boolean value for whether only apex PSM should be considered.
        /// </summary>
        public bool useOnlyApexPSM
        { get; set; }

        /// <summary>
        /// Load the client setting from a data store.
        /// </summary>
        /// <param name="selection">List of peptide formats to store. Default all.</param>
        public void loadCache(List<APeptideFragmentStorageItem> selection = null)
        {
            // Loading, storing and clearing are all skipped unless the parent experiment allows
            // caching. Each call to doCache reads the parent again.
            if (this.doCache)
            {
                // With no selection, the whole run is reloaded: every precursor's storage item is
                // cleared first, and the precursors themselves are the selection. With a given
                // selection, only those items are cleared.
                if (selection == null)
                {
                    selection = new List<APeptideFragmentStorageItem>();
                    this.clearStorageItems();
                    selection.AddRange(this);
                }
                else
                {
                    foreach (APeptideFragmentStorageItem format in selection)
                    {
                        format.clearStorageItem();
                    }
                }

                PrecursorGroupStore.PSMFormat = new GENAPSMFormat();                
                PrecursorGroupStore.getInstance(this).get(selection);
            }
        }

        /// <summary>
        /// Store the current client setting in a data store.
        /// </summary>
        /// <param name="force">Force storing (overwrite if existing).</param>
        /// <param name="defragment">Boolean value whether to defragment the cache file after storing</param>
        /// <param name="selection">List of peptide formats to store. Default all.</param>
        public void toCache(bool force = true, bool defragment = false, List<Precursor> selection = null)
        {
            if (this.doCache)
            {
                // The low-disk warning is logged at most once per experiment, using the parent's
                // flag, yet storing still goes ahead when space is critical.
                if (Util.isHDDSpaceCritical(3d))
                {
                    if (!this.getParent().hddSpaceWarningIssued)
                    {
                        this.getParent().hddSpaceWarningIssued = true;
                        MessageLogger.getInstance().logLine(Util.HardDriveSpaceLowMessage, ErrorLevel.Warning, MessageType.HardDriveLow, null, this.getParent().getMessageChannel());
                    }
                }
                if(selection == null)
                {
                    selection = this.getPrecursors();
                }

                // PSMFormat is static on the store and is set again before each use, so a format
                // set by another caller does not carry over.
                PrecursorGroupStore.PSMFormat = new GENAPSMFormat();
                PrecursorGroupStore.getInstance(this).store(selection, force);

                //Defragment
                if (defragment)
                {
                    PrecursorGroupStore.PSMFormat = new GENAPSMFormat();
                    PrecursorGroupStore.getInstance(this).DefragmentStoreFile();
                    PrecursorGroupStore.getInstance(this).TrimExcess();
                }
            }
        }

        /// <summary>
        /// Clear storage item.
        /// </summary>
        public void clearStorageItems()
        {
            if (this.doCache)
            {
                foreach (Precursor precursor in this)
                {
                    precursor.clearStorageItem();
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets/sets Iternal search engine HRMKit peptide count.
        /// </summary>
        public int InternalSearchEngineHRMKitPeptideCount
        { get; set; }

        /// <summary>
        /// Gets/sets Extremal search engine HRMKit peptide count.
        /// </summary>
        public int ExternalSearchEngineHRMKitPeptideCount
        { get; set; }

        /// <summary>
        /// Gets/sets External search engine reference peptide (Fensatix) count.
        /// </summary>
        public int ExternalSearchEngineReferencePeptideCount
        { get; set; }
        #endregion
        /// <summary>
        /// Gets message channel from parent.
        /// </summary>
        /// <returns>Message channel id.</returns>
        internal int getMessageChannel()
        {
            return this.getParent().getMessageChannel();
        }

        #region implemented abstract members of ARunStoreOwner
        public override long getID()
        {
           return this.ID;
        }
        #endregion

        #region IOwner Members
        /// <summary>
        /// Remove Index.
        /// </summary>
        /// <param name="item"></param>
        public void removeItem(AOwnedItem item)
        {
            // After removal the list is sorted with its default order, which can undo an earlier
            // sortByPICMIDMz. The lookup dictionary is not updated here, so findPrecursor can
            // still return the removed precursor.
            this.precursors.Remove((Precursor)item);
            this.precursors.Sort();
        }
        #endregion
        #region IEnumerable Members
        /// <summary>
        /// IEnumerable type 2 return GetEnumerator.
        /// </summary>
        /// <returns>Enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }
}
