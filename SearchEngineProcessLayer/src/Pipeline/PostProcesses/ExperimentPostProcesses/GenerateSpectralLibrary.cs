using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProcessLayer.AnalysisProperties;
using ProcessLayer.Pipeline;
using ProcessLayer.Reporting;
using ReportableInterface;
using ReportableInterface.Export;
using ReportManager.Schema;
using SearchEngine_TransferObjects;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer.SpectralLibraryCreation;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    /// <summary>
    /// Builds a spectral library (.kit) from the experiment's results, from the precursors within
    /// protein FDR or from all of them: the results become a library experiment with the
    /// experiment's library settings, whose library chain writes the kit
    /// "&lt;experiment&gt;_ProteinFDR.kit" or "&lt;experiment&gt;_NoProteinFDR.kit" into the kit
    /// output folder. The kit's columns are those of the library schema beside the program; the
    /// pipeline report schemas of the settings are exported as reports into the output folder.
    /// </summary>
    public class GenerateSpectralLibrary : AExperimentPostProcess
    {
        /// <summary>
        /// The report schema of the library's columns, a file beside the program.
        /// </summary>
        public const string LIBRARY_SCHEMA_FILE = "SpectralLibrary.rs";

        private bool withinProteinFDR;
        private string benchmarkFolder;
        private BGSSearchEnginePipeline pipeline;

        public GenerateSpectralLibrary(bool withinProteinFDR, string benchmarkFolder)
        {
            this.withinProteinFDR = withinProteinFDR;
            this.benchmarkFolder = benchmarkFolder;
        }

        public override void abort()
        {
            if (pipeline != null)
            {
                pipeline.abort();
            }
        }

        public override string getName()
        {
            return "Generating spectral library...";
        }

        internal override void execute(ref Experiment exp)
        {
            AnalysisPropertiesProfileExternal speclibSettings = (AnalysisPropertiesProfileExternal)exp.speclibProfile;
            Genesis.TransferObjects.Experiment library = new SEResultProcessor(withinProteinFDR).ConvertSEResults(exp, speclibSettings, benchmarkFolder);
            // The library filters of the settings are applied to the library's schema.
            library.FromSNPreparePerspective = true;

            string name = exp.ExperimentName + (withinProteinFDR ? "_ProteinFDR" : "_NoProteinFDR");
            List<SimpleReportSchema> schemas = new List<SimpleReportSchema>() { new SimpleReportSchema(name, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LIBRARY_SCHEMA_FILE), ReportFormat.Kit) };
            List<IFlatFileExportParameters> exportParams = new List<IFlatFileExportParameters>() { new ExportFormatStrategy(Path.Combine(Util.getKitOutputDir(), name + ".kit")) };
            // The default pipeline report schema, "No Report", has no file and writes nothing.
            foreach (SimpleReportSchema report in ReportSchemaProperty.ToReportSchemas(speclibSettings.getSelectedReportSchema().Cast<ReportSchemaProperty>()).Where(s => s.Destination != null))
            {
                schemas.Add(report);
                exportParams.Add(new ExportFormatStrategy(Path.Combine(Util.getOutputDir(exp.ExperimentDateName), name + "_" + report.Label + ".xls")));
            }

            pipeline = new BGSSearchEnginePipeline(library, true, exportParams, schemas, Util.getFullExecuteableVersion(true), Util.getKitOutputDir(), withinProteinFDR);
            pipeline.run(false);
        }
    }
}
