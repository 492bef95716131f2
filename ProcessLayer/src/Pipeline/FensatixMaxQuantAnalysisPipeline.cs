/*
 * Assembles the step order used to build a library from MaxQuant search results on top of the
 * shotgun data-loading pipeline. The constructor first queues per-run preprocessing, then
 * experiment-wide post-processes in the order they must run, because later steps read values
 * earlier ones set. For example, normalization divides the MS1 quantities produced by the elution
 * step, and evidence counting follows protein group building. The raw file type switches between
 * DDA and DIA-specific steps. Batch mode appends export, cleanup and kit finalization.
 */
using System.Runtime;

using System.IO;
using System.Collections.Generic;
using System.Linq;
using Genesis.TransferObjects;
using Genesis.FileAccess;
using DataLayer;
using Genesis.FileAccess.BGS_Serialization;

using System.Xml.Serialization;

using PelbeRex;

using BGSRaw.Tasks;
using BGSRaw.MathBase;
using Genesis.TransferObjects.NetTrainingSet;
using Genesis.FileAccess.Data;
using ProteomicsTools.TransferObjects.Processes;
using ProcessLayer.Pipeline.ExperimentProcesses;
using ProcessLayer.Pipeline.RunProcesses;
using ProteomicsTools.Modifications;

namespace ProcessLayer.Pipeline
{
  public class FensatixMaxQuantAnalysisPipeline : ShotgunDataLoadingPipeline
  {
    /// <summary>
    /// Genesis AnalysisPipeline constructor.
    /// </summary>
    public FensatixMaxQuantAnalysisPipeline(Experiment exp, SearchEngineResultsInfo resultsInfo,
       string fullSoftwareVersion = null,
       string targetFile = null,
       bool batchMode = false,
       List<ReportableInterface.Export.IFlatFileExportParameters> exportParams = null,
       List<ReportManager.Schema.SimpleReportSchema> schemaList = null,
       string finalOutputPath = null
   )
     : base(exp, resultsInfo, exp.IsQcExperiment)
    {
      // This usage event is reported every time the pipeline is constructed.
      SmartAssembly.ReportUsage.UsageCounter.ReportUsage("[Genesis] Generate Library from MaxQuant");

      /// preprocessing runprocesses
      this.addRunProcess(new Pipeline.RunProcesses.ResetTargetProteins());
      this.addRunProcess(new LoadRunMetaData());
      this.addRunProcess(new LoadTIC());
      this.addRunProcess(new GenetrateCanonicalMoleculeID());
      this.addRunProcess(new CalculatePrecursorMz());
      this.addRunProcess(new SsrcalcCalculator());
      // These branches are alternatives: native DDA data gets fragment ion identification, and all
      // other types get performance parameter initialization instead.
      if (exp.RawFileType == EnvironmentVariables.EnumMassSpecFileTypes.NativeDDA)
      {
        this.addRunProcess(new ProcessLayer.Pipeline.RunProcesses.IdentifyFragmentIons());  // depends on: SsrcalcCalculator
      }
      else
      {
        this.addRunProcess(new InitializePerformanceParameters());
      }

      /// postprocessing experimentprocesses
      this.addPostProcess(new UpdateRecentlyUsedModifications());
      // Peptides are ranked with Peptide.ProbabilisticScoreComparer when q-values are generated.
      this.addPostProcess(new ProcessLayer.Pipeline.ExperimentProcesses.MaxQuantPeptideQvalueGenerator(Peptide.ProbabilisticScoreComparer));
      this.addPostProcess(new ProcessLayer.Pipeline.ExperimentProcesses.IdentifySignificantPeptideGroups());

      /// ms1 calculation for XIC based identification
      this.addPostProcess(new CalculateMS1ElutionProperties());

      /// generic quantitation experimentprocesses
      this.addPostProcess(new IdentifyReferencePeptides(!GenesisEnvironmentUtil.Util.IS_NATIVE_GENESIS_PIPELINE));
      this.addPostProcess(new ProcessLayer.Pipeline.ExperimentProcesses.Calibration());// depends on IdentifyReferencePeptides
      // CalculateiRT skips any run whose Regression is still null when it runs, so it is queued
      // after Calibration.
      this.addPostProcess(new CalculateiRT());
      this.addPostProcess(new FetchScanMetaInfo());
      // This divides the MS1Quantity that CalculateMS1ElutionProperties writes, so it must stay
      // after that step.
      this.addPostProcess(new CalculateNormalizedMS1Quantity());
      this.addPostProcess(new CalculateAbundanceMetrics());
      this.addPostProcess(new NormalizeRetentionTimeMetrics());

      // implicit digestion options experimentprocesses
      this.addPostProcess(new DeriveImplicitDigestOptions()); // depends on SearchLauncher.ImplicitDigestOptions

      // BGS ProteinGroups Builder must be run before LfqCalculator in libraryGeneration
      this.addPostProcess(new BuildSearchEngineProteinGroups());
      this.addPostProcess(new BuildBGSProteinGroups());

      // Counts only significant, valid precursors, so it follows peptide significance and protein
      // group building.
      this.addPostProcess(new EvidenceCounter()); // depends on BuildBGSProteinGroups

      /// DIA specific experimentprocesses
      if (exp.RawFileType != EnvironmentVariables.EnumMassSpecFileTypes.NativeDDA)
      {
        // These steps are added only for non-native-DDA data, the counterpart of the run-process
        // branch above.
        this.addPostProcess(new DetectFragmentCharge());
        this.addPostProcess(new GetTheoreticalFragmentMz(doSmooth: true));
      }

      this.addPostProcess(new CalculatePeakCapacity());

      this.addPostProcess(new RelativeFragmentIonCalculator()); // depend on ProteinToRefMap in DIA
      this.addPostProcess(new EnrichWorkflowDependentFragmentGroups());

      this.addPostProcess(new CalculateRunSummaryStatistics());

      //// libraryGeneration:
      //// to combine/eliminate unqualified source raw MS2 spectra and get consensus feature spectrum

      this.addPostProcess(new HomegenizePrecursorFragments());
      this.addPostProcess(new NormalizedRelativeFragmentAbundanceCalculator());

      this.addPostProcess(new ObjectSorting());

      this.addPostProcess(new GenerateSoftwareInfo());

      this.addPostProcess(new SaveValidatedQcData());

      this.addPostProcess(new GenerateRunSummaryInfo());
      this.addPostProcess(new FinalizePipelineMessages());

      // In batch mode, export and kit finalization are added only when both export parameters and
      // schemas are supplied. The final full cleanup is added either way.
      if(batchMode) {
        if (exportParams!=null  &&  schemaList != null) {// deal with PrSCommendLine
          this.addPostProcess(new ReportExportProcess(exportParams, schemaList, exp.FromSNPreparePerspective));
          // Clears each run's data after export while keeping the experiment itself for
          // FinalizeKitFile.
          this.addPostProcess(new CleanUpProcess(typeof(LcRun))); // eg: lcruns reference LcPeaks
          // A null finalOutputPath passes null for both directory and name. Otherwise a path such
          // as C:\out\lib.xyz becomes C:\out and lib.
          this.addPostProcess(new FinalizeKitFile(fullSoftwareVersion, default(KitFilePackageManagement.LibraryGenerationType), null,
            finalOutputPath != null ? Path.GetDirectoryName(finalOutputPath) : null,
            finalOutputPath != null ? Path.GetFileNameWithoutExtension(finalOutputPath) : null));
        }
        // A null level clears the whole experiment and resets the static invalid counters, so this
        // must remain the last step queued.
        this.addPostProcess(new CleanUpProcess());
      }
    }
  }
}
