/*
 * Extends the shotgun loading pipeline for Proteome Discoverer results. After the base class loads
 * the runs, each run gets fragment-ion identification and precursor m/z calculation. A fixed chain
 * of post processes follows. A usage event is reported at construction. Batch mode appends export,
 * cleanup and kit finalisation.
 */
using System.Collections.Generic;
using DataLayer;
using Genesis.TransferObjects;
using ProcessLayer.Pipeline.ExperimentProcesses;
using ProcessLayer.Pipeline.RunProcesses;
using ReportableInterface.Export;
using ReportManager.Schema;
using ReportManager.Schema.Excel;
using KitFilePackageManagement;
using GenesisEnvironmentUtil;
using SmartAssembly.ReportUsage;
using Util = GenesisEnvironmentUtil.Util;

namespace ProcessLayer.Pipeline
{
    public class FensatixProteomeDiscovererAnalysisPipeline : ShotgunDataLoadingPipeline
    {
        /// <summary>
        /// exp.IsQcExperiment becomes loadAdditionalQcData, so QC experiments load extra QC data
        /// during loading; exp is dereferenced here and must not be null.
        /// </summary>
        public FensatixProteomeDiscovererAnalysisPipeline(Experiment exp, SearchEngineResultsInfo resultsInfo, string fullExecultableVersion, string targetFile = null, bool batchMode = false, List<IFlatFileExportParameters> exportParams = null, List<SimpleReportSchema> schemaList = null) : base(exp, resultsInfo, exp.IsQcExperiment)
        {
            // Reported once per pipeline construction, whether or not the pipeline is ever run.
            UsageCounter.ReportUsage("[Genesis] Generate Library from Proteome Discoverer");
            addRunProcess(new IdentifyFragmentIons());            
            addRunProcess(new CalculatePrecursorMz());
            addPostProcess(new CalculateMS1ElutionProperties());
            // The flag passed is the negation of IS_NATIVE_GENESIS_PIPELINE.
            addPostProcess(new IdentifyReferencePeptides(!Util.IS_NATIVE_GENESIS_PIPELINE));
            addPostProcess(new Calibration());
            addPostProcess(new CalculateiRT());
            addPostProcess(new CalculateNormalizedMS1Quantity());
            addPostProcess(new CalculateAbundanceMetrics());
            addPostProcess(new NormalizeRetentionTimeMetrics());
            addPostProcess(new DeriveImplicitDigestOptions());
            addPostProcess(new BuildBGSProteinGroups());
            addPostProcess(new EvidenceCounter());
            // This chain runs EnrichWorkflowDependentFragmentGroups instead of
            // RelativeFragmentIonCalculator, omits SaveValidatedQcData, and otherwise follows the
            // BGS pipeline's order.
            addPostProcess(new EnrichWorkflowDependentFragmentGroups());
            addPostProcess(new CalculateRunSummaryStatistics());
            addPostProcess(new HomegenizePrecursorFragments());
            addPostProcess(new NormalizedRelativeFragmentAbundanceCalculator());
            addPostProcess(new ObjectSorting());
            addPostProcess(new GenerateSoftwareInfo());
            addPostProcess(new GenerateRunSummaryInfo());
            addPostProcess(new FinalizePipelineMessages());
            if (batchMode)
            {
                // The export steps run only when both lists are given; the report export receives
                // false as its third argument, and the kit is finalised from the version and
                // library type alone.
                if (exportParams != null && schemaList != null)
                {
                    addPostProcess(new ReportExportProcess(exportParams, schemaList,false));
                    addPostProcess(new CleanUpProcess(typeof(LcRun)));
                    addPostProcess(new FinalizeKitFile(fullExecultableVersion, LibraryGenerationType.Precursor));
                }
                addPostProcess(new CleanUpProcess());
            }
        }
    }
}
