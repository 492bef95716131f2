/*
 * Assembles the processing steps for building a library from MaxQuant search results: per-run
 * processes first, then a long chain of post-processes registered in a fixed order. The raw file
 * type chooses how fragment ions are obtained, and exactly one software version adds a retention
 * time calculator. Batch mode appends export, kit finalization and cleanup steps.
 */
using TELVOTRORawAPI;
using DataLayer;
using EnvironmentVariables;
using FragmentationLib;
using KitFilePackageManagement;
using MessageLogger;
using ProcessLayer.Fragmentation;
using ProcessLayer.Pipeline.ExperimentProcesses;
using ProcessLayer.Pipeline.RunProcesses;
using ProteomicsTools.Data.Specifications;
using ProteomicsTools.Globals;
using ProteomicsTools.IO.TransferObjects;
using ReportableInterface.Export;
using ReportManager.Schema;
using Statistics;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Genesis.TransferObjects;
using PropertiesManagerNS;

using FragmentationLib.Enums;
using iRT_Search;
using ModificationDesigner.Modifications;
using EnvironmentVariableList;
using MathHelper;
using ProcessLayer.AdvancedFilters.iRT;
using Digestion;
using ProcessLayer.AnalysisProperties;
using GenesisEnvironmentUtil;
using PropertiesManagerNS.Report;
using ReportableInterface;
using ProteomicsTools.Data.Settings;
using ProteomicsTools.SpeclibCaching;
using ReportableInterface.FlatFileExporters;
using ReportableInterface.Filtering;
using ReportableInterface.ProcessPipeline;
using ReportableInterface.ReportAttributes;
using ReportManager.ReportAttributes;
using Statistics.Associations;
using Genesis.Transform;
using System.IO.Compression;
using ProteomicsTools.PDP;
using ProteomicsComputationalFramework.Utilities;
using SmartAssembly.ReportUsage;


namespace ProcessLayer.Pipeline
{
    public class ExternalMaxQuantAnalysisPipeline : ShotgunDataLoadingPipeline
    {
        /// <summary>
        /// This constructor is for MaxQuant data analysis pipeline
        /// </summary>
        /// <param name="exp"></param>
        /// <param name="resultsInfo"></param>
        /// <param name="fullSoftwareVersion"></param>
        /// <param name="targetFile"></param>
        /// <param name="batchMode"></param>
        /// <param name="exportParams"></param>
        /// <param name="schemaList"></param>
        /// <param name="finalOutputPath"></param>
        public ExternalMaxQuantAnalysisPipeline(Genesis.TransferObjects.Experiment exp, SearchEngineResultsInfo resultsInfo,
                                                string fullSoftwareVersion, string targetFile = null, bool batchMode = false,List<IFlatFileExportParameters> exportParams = null, List<SimpleReportSchema> schemaList = null, string finalOutputPath = null)
            : base(exp, resultsInfo,false)
        {
            UsageCounter.ReportUsage("[Genesis] Generate Library from MaxQuant");
            addRunProcess(new InitializePerformanceParameters());
            addRunProcess(new GenetrateCanonicalMoleculeID());
            addRunProcess(new CalculatePrecursorMz());

            // Equality, not an ordered comparison, so only this exact software version adds the
            // calculator.
            if (GenesisEnvironmentUtil.Util.SOFTWAREVERSION == SoftwareVersionType.EncyclopiaPublish)
            {
                addRunProcess(new SsrcalcCalculator());
            }

            // This check and the one below are complementary. ExternalMaxQuant files get
            // IdentifyFragmentIons as a run process. Any other type gets fragment charge detection
            // and theoretical fragment m/z as post-processes instead, never both.
            if (exp.RawFileType == EnumMassSpecFileTypes.ExternalMaxQuant)
            {
                addRunProcess(new IdentifyFragmentIons());
            }

            // Peptide q-values are generated with the probabilistic score comparer, and this step
            // is registered ahead of the steps that group or calibrate peptides.
            addPostProcess(new MaxQuantPeptideQvalueGenerator(Peptide.ProbabilisticScoreComparer));
            addPostProcess(new IdentifySignificantPeptideGroups());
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

            if (exp.RawFileType != EnumMassSpecFileTypes.ExternalMaxQuant)
            {
                addPostProcess(new DetectFragmentCharge());
                addPostProcess(new GetTheoreticalFragmentMz(true));
            }

            addPostProcess(new ExperimentProcesses.RelativeFragmentIonCalculator());
            addPostProcess(new EnrichWorkflowDependentFragmentGroups());
            addPostProcess(new CalculateBasicRunSummaryStatistics());
            addPostProcess(new HomegenizePrecursorFragments());
            addPostProcess(new NormalizedRelativeFragmentAbundanceCalculator());
            addPostProcess(new ObjectSorting());
            addPostProcess(new GenerateSoftwareInfo());
            addPostProcess(new FinalizePipelineMessages());

            // In batch mode the export steps are added only when both the export parameters and
            // the schema list are present, while the final CleanUpProcess(null) is added in batch
            // mode either way. Outside batch mode none of these steps is added.
            if (batchMode)
            {
                if (exportParams != null && schemaList != null)
                {
                    // Run summary info is registered before the export, and the run-level cleanup
                    // follows it.
                    addPostProcess(new GenerateRunSummaryInfo());
                    // The experiment's FromSNPreparePerspective flag decides whether the export
                    // rewrites schema filters from the analysis profile settings.
                    addPostProcess(new ReportExportProcess(exportParams, schemaList,exp.FromSNPreparePerspective));
                    addPostProcess(new CleanUpProcess(typeof(LcRun)));
                    // The final output path is split into a directory and a name without
                    // extension, so "/data/out/lib.kit" gives "/data/out" and "lib"; a null path
                    // passes null for both.
                    addPostProcess(new FinalizeKitFile(fullSoftwareVersion, LibraryGenerationType.UserGenerated,
                        null,
                        finalOutputPath != null ? Path.GetDirectoryName(finalOutputPath) : null,
                        finalOutputPath != null ? Path.GetFileNameWithoutExtension(finalOutputPath) : null
                    ));
                }
               addPostProcess(new CleanUpProcess(null));   
            }

        }
    }
}
