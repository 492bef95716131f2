/*
 * Registers the steps that combine several kits into one experiment: two per-run processes, then
 * post-processes that recompute elution, abundance, grouping and fragment metrics, followed by
 * export, kit finalization and cleanup.
 */
using KitFilePackageManagement;
using PropertiesManagerNS;
using ReportableInterface.Export;
using ReportManager.Schema;
using System.Collections.Generic;
using ProteomicsTools.Data;
using EnvironmentVariables;
using ProcessLayer.Pipeline.ExperimentProcesses;
using ProcessLayer.Pipeline.RunProcesses;
using ProcessLayer.PipelineErrors;

using Genesis.TransferObjects;
using SmartAssembly.ReportUsage;

namespace ProcessLayer.Pipeline
{
    public class KitMergingPipeline : KitDataLoadingPipeline
    {
        /// <summary>
        /// This is the constructor for combining multiple kits
        /// </summary>
        /// <param name="exp"></param>
        /// <param name="kits"></param>
        /// <param name="fullSoftwareVersion"></param>
        /// <param name="exportParams"></param>
        /// <param name="schemaList"></param>
        public KitMergingPipeline(Genesis.TransferObjects.Experiment exp, List<KitFileManager> kits, List<IFlatFileExportParameters> exportParams, List<SimpleReportSchema> schemaList)
            : base(exp, kits)
        {
            UsageCounter.ReportUsage("[Genesis] Merging Libraries");
            addRunProcess(new CalculateKitBasediRT());
            addRunProcess(new RunProcesses.RelativeFragmentIonCalculator());
            addPostProcess(new CalculateMS1ElutionProperties());
            addPostProcess(new CalculateAbundanceMetrics());
            addPostProcess(new NormalizeRetentionTimeMetrics());
            addPostProcess(new BuildTELVOTROProteinGroups());
            addPostProcess(new EvidenceCounter());
            addPostProcess(new HomegenizePrecursorFragments());
            addPostProcess(new NormalizedRelativeFragmentAbundanceCalculator());
            addPostProcess(new ObjectSorting());
            addPostProcess(new CalculateBasicRunSummaryStatistics());
            addPostProcess(new GenerateSoftwareInfo());
            // Export always takes the settings-driven path, so each saved schema's filters are
            // overwritten from the analysis profile's library settings before the kit is written.
            // The export parameters and the schema list must be index-aligned.
            addPostProcess(new ReportExportProcess(exportParams, schemaList,true));
            addPostProcess(new FinalizeKitFile(""));
            addPostProcess(new CleanUpProcess(null));

        }
    }
}
