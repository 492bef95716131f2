/*
 * Exports an experiment through report schemas loaded at construction, with one batch export per
 * schema. Each schema is paired by index with an export parameter object for the same output
 * destination. During export, event handlers load a super run's PSMs when the exporter starts
 * processing that run and clear them when it has finished. This way PSMs are loaded and released
 * run by run.
 */
using ReportableInterface.Export;
using ReportManager.GUIElements.Export;
using ReportManager.GUIElements.ReportView;
using ReportManager.ReportAttributes;
using ReportManager.Schema;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer.Caching;
using SearchEngine_TransferObjects;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SearchEngineProcessLayer.Reporting
{
    public class ReportManagerReportGenerator : IReportGenerator
    {
        List<SimpleReportSchema> reportSchemas;
        List<IFlatFileExportParameters> exportParams;

        /// <summary>
        /// reportSchemas and exportParams grow together, so index i of one always belongs with
        /// index i of the other.
        /// </summary>
        public ReportManagerReportGenerator(List<string> reportSchemaPaths, string outputDestination)
        {
            reportSchemas = new List<SimpleReportSchema>();
            exportParams = new List<IFlatFileExportParameters>();

            foreach (string reportSchemaPath in reportSchemaPaths)
            {
                reportSchemas.Add(ReportSchemaHandler.getSimpleSchema(reportSchemaPath, true));
                exportParams.Add(new ExportFormatStrategy(outputDestination));
            }

        }

        /// <summary>
        /// Single-run reports are not supported; only the experiment overload exports.
        /// </summary>
        public void generate(string outDirectory, SuperRun run)
        {
            throw new System.NotSupportedException();
        }


        public void generate(string outDirectory, Experiment exp)
        {
            if (reportSchemas != null)
            {
                for (int i = 0; i < reportSchemas.Count; i++)
                {
                   
                    // A new controller is created for each schema, and it receives the export
                    // parameters at the same index.
                    BatchExportController reportExporter = new BatchExportController(exp, Util.getReportSchemaDirPath(), exportParams[i], Util.SOFTWAREVERSION, null);

                    // Removing each handler before adding it keeps it attached once, even if the
                    // same handler is added again.
                    reportExporter.EntryProcessed -= Exporter_EntryProcessed;
                    reportExporter.EntryProcessed += new EntryProcessHandler(Exporter_EntryProcessed);

                    reportExporter.EntryProcessing -= Exporter_EntryProcessing;
                    reportExporter.EntryProcessing += new EntryProcessHandler(Exporter_EntryProcessing);

                    reportExporter.exportReport(reportSchemas[i], typeof(SuperRun), exp.IsBenchmark);
                }
            }
        }

        /// <summary>
        /// Entries that are not SuperRun objects are ignored here and in Exporter_EntryProcessed.
        /// </summary>
        void Exporter_EntryProcessing(object sender, EntryProcessEventArgs e)
        {
            if (e.ProcessedObject is SuperRun)
            {
                var run = (SuperRun)e.ProcessedObject;
                StoreManager.LoadPSMs(run);
            }
        }

        void Exporter_EntryProcessed(object sender, EntryProcessEventArgs e)
        {
            if (e.ProcessedObject is SuperRun)
            {
                var run = (SuperRun)e.ProcessedObject;
                StoreManager.ClearPSMsFromRAM(run);
            }
        }

        public string GetName()
        {
            return "ReportManagerReportGenerator";
        }
    }
}
