/*
 * Builds a pipeline that turns imported spectral-library rows into an experiment and exports it.
 * The constructor prepares the experiment (FASTA files, profile, name and one empty run) and
 * registers a preprocessor that fills that run from the rows. It then appends precursor m/z,
 * theoretical fragment m/z, digest, protein grouping, retention-time and fragment-abundance steps,
 * followed by export, kit finalization and cleanup.
 */
namespace ProcessLayer.Pipeline
{
    using ReportManager.Schema;
    using KitFilePackageManagement;
    using ReportableInterface.Export;
    using Genesis.TransferObjects;
    using ProcessLayer.AnalysisProperties;
    using ProcessLayer.Pipeline.ExperimentProcesses;
    using ProcessLayer.Pipeline.PreProcesses;
    using ProteomicsTools.TransferObjects;
    using System.Collections.Generic;
    using System.Linq;
    using SmartAssembly.ReportUsage;
    using ProteomicsTools.SpeclibCaching;
    using PropertiesManagerNS;
    using ProteomicsTools.Data.TransitionMeasurement;

    public class ImportSpectralLibraryPipeline : AbstractPipeline
    {
        public ImportSpectralLibraryPipeline(Experiment exp, List<Dictionary<EnumMTFKeys, string>> data, string libraryName, AnalysisPropertiesProfile settings, ManagedFASTAFile[] fastas, List<IFlatFileExportParameters> exportParams, List<SimpleReportSchema> schemaList, string fullSoftwareVersion) : base(null)
        {
            UsageCounter.ReportUsage("[Genesis] Import Spectral Library");
            this.currentExperiment = exp;
            base.currentExperiment.FromSNPreparePerspective = true;
            // ToList copies the array into a new list; a null fastas array throws
            // ArgumentNullException.
            base.currentExperiment.ManagedFastaFiles = fastas.ToList<ManagedFASTAFile>();
            base.currentExperiment.AnalysisProfile = settings;
            base.currentExperiment.setExperimentName(libraryName);
            // This empty run is required: the preprocessor writes all precursors into the
            // experiment's first run.
            base.currentExperiment.addRun(new LcRun());
            base.addPreProcessor(new SetupExperimentFromImportedLibrary(data));
            // Always called with batchMode true, so the batch steps are always registered.
            this.initMainPipeline(exportParams, schemaList, fullSoftwareVersion, true);
        }

        private void initMainPipeline(List<IFlatFileExportParameters> exportParams, List<SimpleReportSchema> schemaList, string fullSoftwareVersion, bool batchMode = true)
        {
            base.addRunProcess(new CalculatePrecursorMz());
            base.addPostProcess(new GetTheoreticalFragmentMz(true));
            base.addPostProcess(new DeriveImplicitDigestOptions());
            base.addPostProcess(new BuildTELVOTROProteinGroups());
            base.addPostProcess(new BuildSearchEngineProteinGroups());
            base.addPostProcess(new NormalizeRetentionTimeMetrics());
            base.addPostProcess(new NormalizedRelativeFragmentAbundanceCalculator());
            if (batchMode)
            {
                // Export and kit finalization need both lists; if either is null, only the cleanup
                // steps are added.
                if ((exportParams != null) && (schemaList != null))
                {
                    base.addPostProcess(new ReportExportProcess(exportParams, schemaList, base.currentExperiment.FromSNPreparePerspective));
                    base.addPostProcess(new CleanUpProcess(typeof(LcRun)));
                    // Output folder and file name are both passed as null here.
                    base.addPostProcess(new FinalizeKitFile(fullSoftwareVersion, LibraryGenerationType.IntensityGraphLibrary, null, null, null));
                }
                base.addPostProcess(new CleanUpProcess());
            }
            base.addPostProcess(new CleanUpProcess());
        }

        public override bool allowBroadcast()
        {
            return false;
        }

        public override string getName()
        {
            return string.Empty;
        }
    }
}
