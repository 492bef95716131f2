/*
 * Holds the library-generation settings as attribute-tagged property fields and exposes each one
 * through a typed getter that casts the stored value back to its strategy, enum or primitive type.
 * Two paths call updateReportSchemas to refill the multi-select report schema property's choices
 * from disk: a file-system watcher on the report schema directory, and the OnFinishedLoading
 * override. The report schema field is only created by init, which the static factories call right
 * after construction. getNewInstance first obtains the shared default, uses it only to find the
 * default save location, and then returns either the loaded profile or a separate, freshly
 * initialised one.
 */
using Digestion.Enzyme;
using EnvironmentVariables;
using Genesis.TransferObjects;
using GenesisEnvironmentUtil;
using Util = GenesisEnvironmentUtil.Util;
using PropertiesManagerNS;
using ProcessLayer.Signifying;
using ProcessLayer.ProteinInference;
using System.IO;
using DataLayer.RawDAO;
using DataLayer.ProteinPilotDAO;
using ProcessLayer.Reporting;
using System.Collections.Generic;
using SmartAssembly.ReportUsage;

namespace ProcessLayer.AnalysisProperties
{
    /// <summary>
    /// Library-generation settings profile. Each attributed field becomes a property, grouped by
    /// the category and key given in its attribute.
    /// </summary>
    public class AnalysisPropertiesProfile : AbstractPropertiesProfile
    {
        /// <summary>
        /// Shared lazily created instance used by getDefaultProfile and as the template in
        /// getNewInstance.
        /// </summary>
        protected static AnalysisPropertiesProfile defaultProfile = null;

        /// <summary>
        /// Assigned in init, not at declaration, so it stays null until init runs.
        /// </summary>
        [CollectionProperty("Batch Reporting", "10_Reporting", true)]
        protected ObjectMultiSelectProperty reportExportSchemaNew;

        /// <summary>
        /// Reports the same Util constant that libraryVersionType uses as its default value.
        /// </summary>
        protected override SoftwareVersionType getSoftwareVersion()
        {
            return Util.SOFTWAREVERSION;
        }


        // Signifying
        [CollectionProperty("Identification", "01_Id", true)]
        protected readonly ChoiceProperty maxQuantIdentificationStrategy = new ChoiceProperty(new QvalueStrategy(), "MaxQuant Score Type",
            "If the spectral library is generated from MaxQuant filter peptide spectrum matches by PSM FDR threshold",
            new object[] { new ProbabilisticScoreStrategy() });

        /// <summary>
        /// Built without the extra object array passed to the MaxQuant choice above;
        /// setConfidenceLevelThreshold later replaces its value with a new
        /// ConfidenceFilterStrategy.
        /// </summary>
        [CollectionProperty("Identification", "01_Id", true)]
        protected readonly ChoiceProperty pdIdentificationStrategy = new ChoiceProperty(new ConfidenceFilterStrategy(), "Proteome Discoverer Score Type",
            "If the spectral library is generated from ProteomeDiscoverer filter peptide spectrum matches by confidence level.");

        /// <summary>
        /// Wraps the object returned by PPilotDAOProperties.getInstance() as a nested settings
        /// group, tagged AGENT_V8 like most of the fields below.
        /// </summary>
        [CollectionProperty("Identification", "01_Id", true)]
        protected readonly ObjectProperty proteinPilotIdentificationStrategy = new ObjectProperty(PPilotDAOProperties.getInstance(), 
            "Protein pilot", "", SoftwareVersionType.AGENT_V8);


        /// <summary>
        /// Defaults to true and is read through getUseCaching.
        /// </summary>
        [CollectionProperty("Performance", "03_Performance", true)]
        protected BoolProperty useCaching = new BoolProperty(true, "Use Caching", 
            "Selecting this will make Genesis use caching to HD to save on memory", SoftwareVersionType.AGENT_V8);

        /// <summary>
        /// Defaults to true; getUseOnlyApexPSM returns it.
        /// </summary>
        [CollectionProperty("Performance", "03_Performance", true)]
        protected BoolProperty useOnlyApexPSM = new BoolProperty(true, "Use only Apex PSM", "Selecting this will make Genesis create fragment ions only for Apex PSM in a given precursor. " +
            "This is perfectly fine if you are making a Spectral Library and should only uncheck if you really need a PSM level report " +
            "without filtering for Apex PSM", SoftwareVersionType.AGENT_V8);

        /// <summary>
        /// Read through optimizePerformance, defaults to true, and is tagged AGENT_V9 rather than
        /// AGENT_V8.
        /// </summary>
        [CollectionProperty("Performance", "03_Performance", true)]
        protected BoolProperty allowPerformanceOptimization = new BoolProperty(true, "Optimize Fragment Ions", 
            "If selected, Genesis will only assign consensus fragment spectra to precursors that are most abundant across all runs", SoftwareVersionType.AGENT_V9);

        /// <summary>
        /// Defaults to false, unlike the other performance switches; optimizeTICLoading returns it.
        /// </summary>
        [CollectionProperty("Performance", "03_Performance", true)]
        protected BoolProperty loadTICOnlyForQC = new BoolProperty(false, "Optimize TIC",
                    "If selected, Genesis will only load TICs in a QC run", SoftwareVersionType.AGENT_V8);

        /// <summary>
        /// Defaults to true and is read through generateConsensusFragmentSpectra.
        /// </summary>
        [CollectionProperty("Consensus Spectrum", "04_Consensus Spectrum", true)]
        protected BoolProperty doGenerateConsensusSpectra = new BoolProperty(true, "Generate Consensus Spectra", "If selected, Genesis will generate a consensus MS2 spectra for a given precursor across all runs",
            SoftwareVersionType.AGENT_V8);


        /// <summary>
        /// Carries no software version argument, unlike most fields; allowWorklfowEnrichment
        /// returns it.
        /// </summary>
        [CollectionProperty("Workflow", "2_Workflow", true)]
        protected BoolProperty enrichWorkflow = new BoolProperty(true, "In-Silico Generate Missing Labeled Peptides", 
            @"1) Smartly detects the labeling setup of an experiment (Example: Is it a SILAC experiment)
2) Adds channels that are missing for a given peptide to yield a homogenous set of channels for all peptides
Note: Turn off this option if a mixed workflow was used (Example: few peptides were spiked for stable isotope standard)");

        /// <summary>
        /// Nested data extraction settings taken from DAOProperties.getInstance(), shown under the
        /// raw files category.
        /// </summary>
        [CollectionProperty("Raw Files", "07_Rawfiles", true)]
        protected ObjectProperty daoProperties = new ObjectProperty(DAOProperties.getInstance(),
            "Data Extraction", "", SoftwareVersionType.AGENT_V8);

        /// <summary>
        /// The iRT fields use the single-argument attribute, with no key or flag.
        /// getMinimumLinearRegressionPoints returns this value, whose default comes from a Util
        /// constant.
        /// </summary>
        [CollectionProperty("iRT Calibration")]
        protected readonly IntProperty minLinearRegressionDataPoints = new IntProperty(Util.DEFAULT_LINEAR_REFERENCE_MIN_PEPTIDE_COUNT,
            "Minimum RT peptides", "Minimum RT peptides required to accept a regression", SoftwareVersionType.AGENT_V8, 2);
        /// <summary>
        /// Read through getMinimumRsquare; the default is 0.8.
        /// </summary>
        [CollectionProperty("iRT Calibration")]
        protected readonly DoubleProperty minRsquare = new DoubleProperty(0.8,
            "Minimum Rsquare", "Minimum R2 to accept a regression ", SoftwareVersionType.AGENT_V8, 0);
        /// <summary>
        /// getMinimumLocalRegressionPoints returns this field, not minLinearRegressionDataPoints,
        /// so keep the getter and field pairing in mind when renaming.
        /// </summary>
        [CollectionProperty("iRT Calibration")]
        protected readonly IntProperty minLocalRegressionDataPoints = new IntProperty(Util.DEFAULT_LOCAL_REFERENCE_MIN_PEPTIDE_COUNT,
            "Segmented Regression Min Threshold", "Minimum RT peptides required to perform a segmented regression", SoftwareVersionType.AGENT_V8, 50);
        /// <summary>
        /// Returned by getExtensiveSetSize.
        /// </summary>
        [CollectionProperty("iRT Calibration")]
        protected readonly IntProperty maxExtensiveSetSize = new IntProperty(Util.DEFAULT_LOCAL_REFRERENCE_MAX_PEPTIDE_COUNT,
            "Segmented Regression Max Threshold", "The maximum amount of target peptides to use for segmented regression", SoftwareVersionType.AGENT_V8, 50);
        /// <summary>
        /// Following the formula in the description, the default of 100 with 500 data points gives
        /// Min(100, 500/10) = 50, and 2000 points gives Min(100, 200) = 100. This class only stores
        /// the cap, and getMaxLocalRegressionBucketSize returns it.
        /// </summary>
        [CollectionProperty("iRT Calibration")]
        protected readonly IntProperty maxLocalRegressionBucketSize = new IntProperty(100,
            "Maximum Segmented Regression Bucketsize", "Bucket size of segmented regression is defined as Min(Max Bucket Size, datapoints/10)", 
            SoftwareVersionType.AGENT_V8, 20);
        /// <summary>
        /// Defaults to true; getAbortRunIfLocalRegressionFails returns it.
        /// </summary>
        [CollectionProperty("iRT Calibration")]
        protected BoolProperty abortRunIfLocalRegressionFails = new BoolProperty(true, "Segmented Regression Required", 
            @"Aborts a run if not enough data points found to peform segmented regression.
Linear regression is used for ALL runs if segmented regression is not possible for one or more runs.
By using this option, you can be sure that your library is always created with the more accurate segmented regression.");


        /// <summary>
        /// Defaults to false and is read only through the internal getter
        /// getUseStrippedSequenceToIdentifyReferencePeptides.
        /// </summary>
        [CollectionProperty("iRT Calibration")]
        protected BoolProperty useStrippedSequenceToIdentifyReferencePeptides = new BoolProperty(false, "Use Stripped Sequence To Identify Reference Peptides", 
            "Selecting this will make Genesis ignore any modification when matching iRT reference peptides");

        /// <summary>
        /// The object passed as trueObject is what getProteinInferenceStrategy returns while this
        /// switch is on. doProteinInference reads the boolean and setProteinInference writes it.
        /// </summary>
        [CollectionProperty("Protein Inference", "02_ProteinInference", true)]
        protected BoolProperty inferenceMode = new BoolProperty(true, "Perform Protein Inference", 
            "Perform protein inference upon library generation (highly recommended).\n" +
            "These settings will be stored in the spectral library together with the FASTA file in order to automatically perform protein inference for every analysis with this spectral library.\n" +
            "If protein inference is performed in Spectronaut protein group counts will be always consistent.", 
            trueObject: new ForceInfererenceStrategy());

        /// <summary>
        /// Stores a ProteinGroupType. getDefaultProteinGroupType casts it back, and
        /// setDefaultProteinGroupType replaces it.
        /// </summary>
        [CollectionProperty("Protein Inference", "02_ProteinInference", true)]
        protected EnumProperty genesisDefaultSearchEngine = new EnumProperty(ProteinGroupType.PROTEIN_PILOT_NORM_RANK_SUM, "Default Protein Group Type", 
            "Determines which protein grouping source should be used for displaying in the review tree");

        /// <summary>
        /// getLibraryVersionType casts the stored value back to SoftwareVersionType.
        /// </summary>
        [CollectionProperty("Other", "11_Other", true)]
        protected EnumProperty libraryVersionType = new EnumProperty(Util.SOFTWAREVERSION, "Library Version Type");

        // This object is used to watch for changes in the Report Schema folder.  This is done in order to update the
        // ReportSchemaProperty in case if new schemas are added while the application is running.
        private FileSystemWatcher reportSchemasWatch = new FileSystemWatcher(Util.getReportSchemaDirPath());


        /// <summary>
        /// The watcher is created by the field initialiser before this body runs, pointed at the
        /// report schema directory.
        /// </summary>
        public AnalysisPropertiesProfile()
            : base()
        {

            // To update the report schemas if they are changed, created, or deleted.
            reportSchemasWatch.Deleted += this.reportSchemasWatch_Created;
            reportSchemasWatch.Created += this.reportSchemasWatch_Created;
            reportSchemasWatch.Changed += this.reportSchemasWatch_Created;
            // Set last, so that no event is raised before all three handlers are attached.
            reportSchemasWatch.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Ignores the event args. Any create, change or delete in the directory triggers a full
        /// reload of the schema choices, not an update for the one file.
        /// </summary>
        private void reportSchemasWatch_Created(object sender, FileSystemEventArgs e)
        {
            updateReportSchemas();
        }

        /// <summary>
        /// The static factories call this right after construction, before the profile is handed
        /// out.
        /// </summary>
        protected override void init()
        {
            // Defaults to the default schema, with every schema currently on disk offered as a
            // choice.
            reportExportSchemaNew = new ObjectMultiSelectProperty(new object[] { ReportSchemaProperty.getDefaultSchemaProperty() }, "Pipeline Report Schema",
                "Report schema used in pipeline mode.\nPlease generate and save new report schemas in the report perspective.", loadAllReportSchemas());

        }

        public object[] getSelectedReportSchema()
        {
            // Returns null until init has created the property.
            return (object[])reportExportSchemaNew.get();
        }

        /// <summary>
        /// Casts the chosen object. The default is a QvalueStrategy, and setQValueThreshold resets
        /// it to a new one.
        /// </summary>
        public ISignifyingStrategy getMaxQuantIdentificationStrategy()
        {
            return (ISignifyingStrategy)maxQuantIdentificationStrategy.get();
        }

        public bool getUseOnlyApexPSM()
        {
            return useOnlyApexPSM.get();
        }

        public bool getUseCaching()
        {
            return useCaching.get();
        }

        /// <summary>
        /// Once the base class has finished loading, the schema choices are refreshed from disk, so
        /// schemas added or removed since the profile was saved are offered.
        /// </summary>
        public override void OnFinishedLoading()
        {
            base.OnFinishedLoading();
            this.updateReportSchemas();
        }

        public SoftwareVersionType getLibraryVersionType()
        {
            return (SoftwareVersionType)(this.libraryVersionType.get());
        }

        public void updateReportSchemas()
        {
            // The list is cleared and refilled in place, then the property is told to update. This
            // relies on getChoices returning the mutable backing List, since the cast on the next
            // line requires it. It runs from file-system watcher events as well as after loading,
            // so it can run off the thread that created the profile.
            reportExportSchemaNew.getChoices().Clear();
            ((List<object>)reportExportSchemaNew.getChoices()).AddRange(loadAllReportSchemas());
            // Called after the list is refilled so the property can react to the new choices. This
            // method dereferences reportExportSchemaNew without a check, so init must have set it
            // first.
            reportExportSchemaNew.updateChoices();
        }

        private object[] loadAllReportSchemas()
        {
            // Reads the schemas again on every call, so each refresh reflects the directory as it
            // is at that moment.
            var schemasObj = ReportSchemaProperty.getAllReportSchemas().ToArray();
            return schemasObj;
        }

        public ISignifyingStrategy getProteomeDiscovererIdentificationStrategy()
        {
            return (ISignifyingStrategy)(this.pdIdentificationStrategy.get());
        }

        public ProteinGroupType getDefaultProteinGroupType()
        {
            return (ProteinGroupType)(this.genesisDefaultSearchEngine.get());
        }

        public void setQValueThreshold(double value)
        {
            // The strategy is replaced first, so the type check always passes and any previous
            // strategy settings are discarded.
            maxQuantIdentificationStrategy.set(new QvalueStrategy());
            if (maxQuantIdentificationStrategy.get() is QvalueStrategy)
            {
                ((QvalueStrategy)maxQuantIdentificationStrategy.get()).setThreshold(value);
            }
        }

        public void setConfidenceLevelThreshold(int value)
        {
            // This stores a confidence strategy in the Proteome Discoverer choice.
            pdIdentificationStrategy.set(new ConfidenceFilterStrategy());
            if (pdIdentificationStrategy.get() is ConfidenceFilterStrategy)
            {
                ((ConfidenceFilterStrategy)pdIdentificationStrategy.get()).setThreshold(value);
            }
        }

        internal bool getUseStrippedSequenceToIdentifyReferencePeptides()
        {
            return useStrippedSequenceToIdentifyReferencePeptides.get();
        }

        public double getMinimumRsquare()
        {
            return minRsquare.get();
        }

        public bool allowWorklfowEnrichment()
        {
            return enrichWorkflow.get();
        }
        public int getMinimumLocalRegressionPoints()
        {
            return minLocalRegressionDataPoints.get();
        }
        public int getMinimumLinearRegressionPoints()
        {
            return minLinearRegressionDataPoints.get();
        }
        public int getMaxLocalRegressionBucketSize()
        {
            return maxLocalRegressionBucketSize.get();
        }
        public int getExtensiveSetSize()
        {
            return this.maxExtensiveSetSize.get();
        }
        public bool getAbortRunIfLocalRegressionFails()
        {
            return this.abortRunIfLocalRegressionFails.get();
        }
        public bool optimizeTICLoading()
        {
            return loadTICOnlyForQC.get();
        }
        /// <summary>
        /// Lazy singleton with no locking. The enzyme manager is built before the first profile is
        /// constructed.
        /// </summary>
        public static AnalysisPropertiesProfile getDefaultProfile()
        {
            if (defaultProfile == null)
            {
                EnzymeManager.buildInstance(Util.getDataDirPath());
                defaultProfile = new AnalysisPropertiesProfile();
                // init runs here to create the report schema property before the shared default is
                // returned.
                defaultProfile.init();
            }

            return defaultProfile;
        }

        public static AnalysisPropertiesProfile getNewInstance()
        {
            // Obtained only to ask for defaultDestination. On the first call this also builds the
            // enzyme manager and the shared default.
            AnalysisPropertiesProfile newInstance = getDefaultProfile();
            // A saved profile at the default destination replaces the default. Otherwise a
            // fresh instance with default settings is returned.
            AnalysisPropertiesProfile loaded = (AnalysisPropertiesProfile)AnalysisPropertiesProfile.load(newInstance.defaultDestination());
            if (loaded != null)
            {
                newInstance = loaded;
            }
            else
            {
                // The fresh instance is not the shared default, so edits to it leave the result of
                // getDefaultProfile unchanged.
                newInstance = new AnalysisPropertiesProfile();
                newInstance.init();
            }

            return newInstance;
        }

        /// <summary>
        /// The subfolder is appended with a forward slash directly to the user path.
        /// </summary>
        protected override string doGetSchemasDir()
        {
            // User-specific folder where saved analysis schemas are stored.
            var dir = Util.getGenesisUserPath() + "/settings/analysis_schemas";

            return dir;
        }

        /// <summary>
        /// Fixed display name for this profile.
        /// </summary>
        public override string getName()
        {
            return "Library Generation";
        }

        public bool optimizePerformance()
        {
            return allowPerformanceOptimization.get();
        }

        public bool generateConsensusFragmentSpectra()
        {
            return doGenerateConsensusSpectra.get();
        }

        public override bool allowUserSchemas()
        {
            return true;
        }

        public bool doProteinInference()
        {
            return inferenceMode.get();
        }

        public void setProteinInference(bool enable)
        {
            // Changing this switches which branch getProteinInferenceStrategy takes on its next
            // call.
            this.inferenceMode.set(enable);
        }

        /// <summary>
        /// When inference is enabled, the returned strategy is the object configured on the
        /// property. When disabled, a fresh no-inference strategy is returned each call.
        /// </summary>
        public AProteinInferenceStrategy getProteinInferenceStrategy()
        {
            if (inferenceMode.get())
            {
                return (AProteinInferenceStrategy)inferenceMode.GetTrueObject();
            }
            else
            {
                return new NoInferenceStrategy();
            }
        }

        public void setDefaultProteinGroupType(ProteinGroupType proteinGroupType)
        {
            // Accepts any ProteinGroupType, replacing the default of PROTEIN_PILOT_NORM_RANK_SUM.
            genesisDefaultSearchEngine.set(proteinGroupType);
        }
    }
}
