/*
 * Builds a library-generation pipeline for generic search engine results on the shotgun loading
 * pipeline, always with a QC flag of false. Two per-run steps compute fragment ions and precursor
 * m/z. Experiment-level post-steps then cover elution, reference peptides, calibration, iRT,
 * quantity and abundance metrics, protein groups, evidence counts, statistics, fragment
 * homogenization, sorting and software info. Batch mode adds a final cleanup, preceded by summary,
 * report export, run cleanup and kit finalization when both export inputs are present.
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

    public class GenericSearchAnalysisPipeline : ShotgunDataLoadingPipeline
    {
        /// <summary>
        /// fullSoftwareVersion may be null; it is forwarded unchanged to FinalizeKitFile in the
        /// batch export chain.
        /// </summary>
        public GenericSearchAnalysisPipeline(Experiment exp, SearchEngineResultsInfo resultsInfo, string fullSoftwareVersion = null, string targetFile = null, bool batchMode = false, List<IFlatFileExportParameters> exportParams = null, List<SimpleReportSchema> schemaList = null, string finalOutputPath = null) : base(exp, resultsInfo, false)
        {
            UsageCounter.ReportUsage("[Genesis] Generate Library from Generic Search Results");
            addRunProcess(new IdentifyFragmentIons());
            addRunProcess(new CalculatePrecursorMz());
            addPostProcess(new CalculateMS1ElutionProperties());
            addPostProcess(new IdentifyReferencePeptides(true));
            addPostProcess(new Calibration());
            addPostProcess(new CalculateiRT());
            addPostProcess(new CalculateNormalizedMS1Quantity());
            addPostProcess(new CalculateAbundanceMetrics());
            addPostProcess(new NormalizeRetentionTimeMetrics());
            addPostProcess(new DeriveImplicitDigestOptions());
            addPostProcess(new BuildSearchEngineProteinGroups());
            addPostProcess(new BuildTELVOTROProteinGroups());
            addPostProcess(new EvidenceCounter());
            addPostProcess(new EnrichWorkflowDependentFragmentGroups());
            addPostProcess(new CalculateBasicRunSummaryStatistics());
            addPostProcess(new HomegenizePrecursorFragments());
            addPostProcess(new NormalizedRelativeFragmentAbundanceCalculator());
            addPostProcess(new ObjectSorting());
            addPostProcess(new GenerateSoftwareInfo());
            addPostProcess(new FinalizePipelineMessages());
            // Without batch mode, no export, finalization or cleanup step is registered.
            if (batchMode)
            {
                // A null exportParams or a null schemaList drops the whole export chain but keeps
                // the final cleanup.
                if ((exportParams != null) && (schemaList != null))
                {
                    addPostProcess(new GenerateRunSummaryInfo());
                    addPostProcess(new ReportExportProcess(exportParams, schemaList, exp.FromSNPreparePerspective));
                    addPostProcess(new CleanUpProcess(typeof(LcRun)));
                    // A null finalOutputPath passes null folder and name. Otherwise "out/lib.kit"
                    // becomes "out" and "lib".
                    addPostProcess(new FinalizeKitFile(fullSoftwareVersion, LibraryGenerationType.SpectraLibrary, null, (finalOutputPath != null) ? Path.GetDirectoryName(finalOutputPath) : null, (finalOutputPath != null) ? Path.GetFileNameWithoutExtension(finalOutputPath) : null));
                }
                addPostProcess(new CleanUpProcess());
            }
        }
    }
}
