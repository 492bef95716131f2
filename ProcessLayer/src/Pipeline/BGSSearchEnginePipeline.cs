/*
 * Configures a pipeline for search-engine results. It applies two run processes to each run, then
 * a fixed chain of post processes covering calibration, iRT, quantities, protein grouping,
 * fragment statistics, sorting and summary info. Batch mode appends export, cleanup and kit
 * finalisation steps. It reports its name and allows its progress to be broadcast.
 */
using System.Collections.Generic;
using DataLayer;
using MessageLoggerNS;
using ProcessLayer.Pipeline.ExperimentProcesses;
using ProcessLayer.Pipeline.RunProcesses;
using ReportableInterface.Export;
using ReportManager.Schema;
using KitFilePackageManagement;

namespace ProcessLayer.Pipeline
{
    public class BGSSearchEnginePipeline : AbstractPipeline
    {

        /// <summary>
        /// Registration order is execution order, because AbstractPipeline runs its lists in the
        /// order they were added; reordering these calls changes which data each step sees.
        /// </summary>
        public BGSSearchEnginePipeline(Genesis.TransferObjects.Experiment exp, bool batchMode, List<IFlatFileExportParameters> exportParams, List<SimpleReportSchema> schemaList, string fullSoftwareVersion = null, string finalOutputPath = null,bool withProteinFDR=true) : base(exp)
        {
            addRunProcess(new InitializePerformanceParameters());
            addRunProcess(new SsrcalcCalculator());
            addPostProcess(new CalculateMS1ElutionProperties());
            addPostProcess(new IdentifyReferencePeptides(false));
            addPostProcess(new Calibration());
            addPostProcess(new CalculateiRT());
            addPostProcess(new CalculateNormalizedMS1Quantity());
            addPostProcess(new CalculateAbundanceMetrics());
            addPostProcess(new NormalizeRetentionTimeMetrics());
            addPostProcess(new DeriveImplicitDigestOptions());
            addPostProcess(new BuildBGSProteinGroups());
            addPostProcess(new EvidenceCounter());
            addPostProcess(new ExperimentProcesses.RelativeFragmentIonCalculator());
            addPostProcess(new CalculateRunSummaryStatistics());
            addPostProcess(new HomegenizePrecursorFragments());
            addPostProcess(new NormalizedRelativeFragmentAbundanceCalculator());
            addPostProcess(new ObjectSorting());
            addPostProcess(new GenerateSoftwareInfo());
            addPostProcess(new SaveValidatedQcData());
            addPostProcess(new GenerateRunSummaryInfo());
            addPostProcess(new FinalizePipelineMessages());
            if (batchMode)
            {
                // The export, run cleanup and kit steps are added only when both lists are given;
                // otherwise batch mode adds just the final CleanUpProcess.
                if (exportParams != null && schemaList != null)
                {
                    addPostProcess(new ReportExportProcess(exportParams, schemaList,exp.FromSNPreparePerspective));
                    addPostProcess(new CleanUpProcess(typeof(Genesis.TransferObjects.LcRun)));
                    // The last argument joins the experiment name with the FDR mode. Example: an
                    // experiment named "Exp1" gives "Exp1_ProteinFDR" when withProteinFDR is true
                    // and "Exp1_NoProteinFDR" when it is false.
                    addPostProcess(new FinalizeKitFile(fullSoftwareVersion, LibraryGenerationType.Precursor, null, finalOutputPath, $"{exp.getExperimentName()}_{(withProteinFDR? "ProteinFDR": "NoProteinFDR")}"));
                }
                addPostProcess(new CleanUpProcess());
            }
        }

        /// <summary>
        /// When this pipeline's execute is used as a run step of another pipeline, true makes that
        /// pipeline log this step's name.
        /// </summary>
        public override bool allowBroadcast()
        {
            return true;
        }

        public override string getName()
        {
            return "Generating Spectral Library...";
        }
    }
}
