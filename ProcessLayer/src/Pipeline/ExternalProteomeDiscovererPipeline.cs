/*
 * Sets up a shotgun data-loading pipeline for Proteome Discoverer search results. The constructor
 * does all the work by registering run processes and post-processes with the base pipeline.
 * Fragment-ion annotation and precursor m/z come first. Then come modification mapping, elution
 * and calibration steps, quantity and abundance metrics, protein grouping, sorting and message
 * finalization. In batch mode, report export, cleanup and kit-file steps are appended after these,
 * so they see the fully processed experiment.
 */
namespace ProcessLayer.Pipeline
{
	using DataLayer;
	using ProcessLayer.DataPost;
	using ProcessLayer.Pipeline.ExperimentProcesses;
	using ProcessLayer.Pipeline.RunProcesses;
	using ProcessLayer.ProtExtractor;
	using ProcessLayer.QCAnalysis;
	using ProcessLayer.Utils;
	using ReportableInterface.Export;
	using ReportManager.Schema;
	using System.Collections.Generic;
	using System.Linq;

	using Genesis.Interaction;
	using Genesis.TransferObjects;
	using ObserverLib;
	using EnumTypes = Genesis.TransferObjects.EnumTypes;
	using SmartAssembly.ReportUsage;
	using KitFilePackageManagement;
	public class ExternalProteomeDiscovererPipeline : ShotgunDataLoadingPipeline
	{
		#region Constructor(s)
		/// <summary>
		/// The QC flag comes from the experiment itself. Every optional parameter only takes effect
		/// when batchMode is true.
		/// </summary>
		public ExternalProteomeDiscovererPipeline(Experiment exp, SearchEngineResultsInfo resultsInfo, string fullSoftwareVersion, string targetFile = null, bool batchMode = false, List<IFlatFileExportParameters> exportParams = null, List<SimpleReportSchema> schemaList = null, string finalOutputPath = null) :
			base(exp, resultsInfo, exp.IsQcExperiment)
		{
			
			//SmartAssembly Usage Tracking, this logs each instance of selecting this pipeline for a Library Creation Run
			UsageCounter.ReportUsage("[Genesis] Generate Library from Proteome Discoverer");
			// Steps are registered in the order written here. Moving a post-process changes what
			// earlier results it can rely on.
			addRunProcess(new IdentifyFragmentIons());
			addRunProcess(new CalculatePrecursorMz());
			addPostProcess(new MapPDModToTELVOTROMod());
			addPostProcess(new CalculateMS1ElutionProperties());
			addPostProcess(new IdentifyReferencePeptides(true));
			addPostProcess(new Calibration());
			addPostProcess(new CalculateiRT());
			addPostProcess(new CalculateNormalizedMS1Quantity());
			addPostProcess(new CalculateAbundanceMetrics());
			addPostProcess(new NormalizeRetentionTimeMetrics());
			addPostProcess(new DeriveImplicitDigestOptions());
			addPostProcess(new BuildTELVOTROProteinGroups());
			addPostProcess(new EnrichWorkflowDependentFragmentGroups());
			addPostProcess(new CalculateBasicRunSummaryStatistics());
			addPostProcess(new EvidenceCounter());
			addPostProcess(new HomegenizePrecursorFragments());
			addPostProcess(new NormalizedRelativeFragmentAbundanceCalculator());
			addPostProcess(new ObjectSorting());
            addPostProcess(new GenerateSoftwareInfo());
            addPostProcess(new FinalizePipelineMessages());

			// Outside batch mode none of the export or cleanup steps are registered, so processed
			// data stays with the experiment.
			if (batchMode == true)
			{
				// Export needs both exportParams and schemaList. If either is null, batch mode
				// only adds the generic cleanup at the end.
				if(exportParams != null && schemaList !=null)
                {
					addPostProcess(new GenerateRunSummaryInfo());
					addPostProcess(new ReportExportProcess(exportParams, schemaList, exp.FromSNPreparePerspective));
					// Registered after report export, so the reports are produced before this
					// LcRun-typed cleanup step.
					addPostProcess(new CleanUpProcess(typeof(LcRun)));
                    // Splits the output path into folder and base name, e.g. "/out/lib.kit" gives
                    // "/out" and "lib". Without a path both stay null for FinalizeKitFile.
                    string destinationDirectory = finalOutputPath != null ? System.IO.Path.GetDirectoryName(finalOutputPath) : null;
                    string fileBaseName = finalOutputPath != null ? System.IO.Path.GetFileNameWithoutExtension(finalOutputPath) : null;
			        addPostProcess(new FinalizeKitFile(fullSoftwareVersion, LibraryGenerationType.DiaNNContextMS2, directory: destinationDirectory, fileBaseName: fileBaseName));
				}
				// Added in every batch run, whether or not the export steps were registered.
				addPostProcess(new CleanUpProcess(null));
			}
		}
		#endregion
	}
}
