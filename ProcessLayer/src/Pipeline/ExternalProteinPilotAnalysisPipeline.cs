/*
 * Builds a library-generation pipeline for ProteinPilot results on top of the shotgun loading
 * pipeline. The constructor appends two per-run steps (fragment ion identification and precursor
 * m/z) and a fixed chain of experiment-level post-steps. That chain runs from MS1 elution
 * properties through calibration, iRT, normalization, protein grouping, statistics, fragment
 * homogenization and sorting. In batch mode a final cleanup is appended. When both export
 * parameters and report schemas are given, run summary, report export, run cleanup and kit file
 * finalization come before that cleanup.
 */
namespace ProcessLayer.Pipeline
{
    using ReportManager.Schema;
    using DataLayer;
    using KitFilePackageManagement;
    using ReportableInterface.Export;
    using Genesis.TransferObjects;
    using ProcessLayer.Pipeline.ExperimentProcesses;
    using ProcessLayer.Pipeline.RunProcesses;
    using ProteomicsTools.TransferObjects.BasicObjects;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using SmartAssembly.ReportUsage;

    public class ExternalProteinPilotAnalysisPipeline : ShotgunDataLoadingPipeline
    {
        /// <summary>
        /// The experiment's own QC flag is passed to the base pipeline.
        /// </summary>
        public ExternalProteinPilotAnalysisPipeline(Experiment exp, SearchEngineResultsInfo resultsInfo, string fullSoftwareVersion, string targetFile = null, bool batchMode = false, List<IFlatFileExportParameters> exportParams = null, List<SimpleReportSchema> schemaList = null, string finalOutputPath = null) : base(exp, resultsInfo, exp.IsQcExperiment)
        {
            UsageCounter.ReportUsage("[Genesis] Generate Library from ProteinPilot");
            base.addRunProcess(new IdentifyFragmentIons());
            base.addRunProcess(new CalculatePrecursorMz());
            base.addPostProcess(new CalculateMS1ElutionProperties());
            base.addPostProcess(new IdentifyReferencePeptides(true));
            base.addPostProcess(new Calibration());
            base.addPostProcess(new CalculateiRT());
            base.addPostProcess(new CalculateNormalizedMS1Quantity());
            base.addPostProcess(new CalculateAbundanceMetrics());
            base.addPostProcess(new NormalizeRetentionTimeMetrics());
            base.addPostProcess(new DeriveImplicitDigestOptions());
            base.addPostProcess(new BuildSearchEngineProteinGroups());
            base.addPostProcess(new BuildTELVOTROProteinGroups());
            base.addPostProcess(new EnrichWorkflowDependentFragmentGroups());
            base.addPostProcess(new CalculateBasicRunSummaryStatistics());
            base.addPostProcess(new EvidenceCounter());
            base.addPostProcess(new HomegenizePrecursorFragments());
            base.addPostProcess(new NormalizedRelativeFragmentAbundanceCalculator());
            base.addPostProcess(new ObjectSorting());
            base.addPostProcess(new GenerateSoftwareInfo());
            base.addPostProcess(new FinalizePipelineMessages());
            // Outside batch mode only the analysis chain is registered; nothing is exported or
            // finalized.
            if (batchMode)
            {
                // Export needs both lists non-null; if either is null, batch mode adds only the
                // final cleanup.
                if ((exportParams != null) && (schemaList != null))
                {
                    base.addPostProcess(new GenerateRunSummaryInfo());
                    base.addPostProcess(new ReportExportProcess(exportParams, schemaList, exp.FromSNPreparePerspective));
                    base.addPostProcess(new CleanUpProcess(typeof(LcRun)));
                    // finalOutputPath is split into folder and name without extension:
                    // "out/lib.kit" gives "out" and "lib". When it is null, both are passed as
                    // null.
                    base.addPostProcess(new FinalizeKitFile(fullSoftwareVersion, LibraryGenerationType.SpectraLibrary, null, (finalOutputPath != null) ? Path.GetDirectoryName(finalOutputPath) : null, (finalOutputPath != null) ? Path.GetFileNameWithoutExtension(finalOutputPath) : null));
                }
                base.addPostProcess(new CleanUpProcess());
            }
        }
    }
}
