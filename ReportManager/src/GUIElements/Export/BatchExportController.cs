/*
 * Runs batch exports of a root object into kit files or flat CSV and pivot reports, driven by a
 * report schema. Each export method gathers columns, filters, initializers and a list of active
 * advanced processes, either straight from a ReportSchema or by reading a SimpleReportSchema
 * through loadSchema. It then builds an exporter paired with a write strategy, subscribes to the
 * exporter's progress events and starts it. Advanced processes are rebuilt from the template
 * pipeline given to the constructor, using the parameters saved for them in the schema. The
 * controller re-raises the exporter's events, so callers subscribe here and never see the exporter
 * itself.
 */
using EnvironmentVariables;
using MessageLoggerNS;
using ReportableInterface;
using ReportableInterface.Export;
using ReportManager.GUIElements.ReportView;
using ReportManager.ReportAttributes;
using ReportManager.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ReportManager.GUIElements.Export
{
    public class BatchExportController
    {
        /// <summary>
        /// The object whose data is exported; it goes to every exporter and, for kits, to
        /// ReportableInterfaceHandler.getMetaInfo for the kit's metadata.
        /// </summary>
        private object rootObject;
        private IFlatFileExportParameters exportParams;
        private string schemaDirPath;
        private SoftwareVersionType softwareVersion;
        /// <summary>
        /// Template processes; a new instance of each active one is built per export, so these are
        /// never handed to an exporter themselves. May be null, which means no advanced processes.
        /// </summary>
        private AReportableProcessPipeline advancedFilterPipeline;

        /// <summary>
        /// Re-raised with the controller as sender, not the exporter (see OnEntryProcessed).
        /// </summary>
        public event EntryProcessHandler EntryProcessed;

        public event EntryProcessHandler EntryProcessing;

        // adding event handler for proper handling of kit progress bars. 
        public event EntryProcessHandler BeginInitializeEntry;

        /// <summary>
        /// Unlike EntryProcessed and EntryProcessing, the two initialize events pass the exporter's
        /// own sender through unchanged.
        /// </summary>
        public event EntryProcessHandler EndInitializeEntry;

        /// <summary>
        /// Only stores its arguments; nothing is checked or loaded until an export method runs.
        /// </summary>
        public BatchExportController(object rootObject, string schemaPath, IFlatFileExportParameters exportParams, SoftwareVersionType softwareVersion, AReportableProcessPipeline pipeline)
        {
            this.rootObject = rootObject;
            this.schemaDirPath = schemaPath;
            this.softwareVersion = softwareVersion;
            this.exportParams = exportParams;
            this.advancedFilterPipeline = pipeline;
        }

        /// <summary>
        /// Lists kit-format schemas from the schema directory, passing an empty string as the
        /// second argument and, as the last argument, whether the software version is Proto.
        /// </summary>
        public List<ReportSchema> getSchemaNames()
        {
            return ReportSchemaHandler.getSchemas(schemaDirPath, "", ReportFormat.Kit, softwareVersion.Equals(SoftwareVersionType.Proto));;
            
        }

        /// <summary>
        /// Uses the schema's own Processes, Columns, Filters and Initializers without reading any
        /// file, unlike the SimpleReportSchema overload.
        /// </summary>
        public void exportKit(KitAttribute kitInfo, ReportSchema schema)
        {
            List<IReportableProcess> reportableProcessList = new List<IReportableProcess>();

            Dictionary<string, UserSelectedFilter> selectedProcesses = schema.Processes;

            loadAdvancedFilterPipeline(selectedProcesses, ref reportableProcessList);

            // The same process list goes to the exporter, to run, and to the KitWriteStrategy,
            // which records the active ones in the kit metadata summary.
            IExport exporter = new SequentialReportExporter((int)softwareVersion, rootObject, reportableProcessList, schema.Columns, new KitWriteStrategy(exportParams, kitInfo, ReportableInterfaceHandler.getMetaInfo(rootObject), schema.Filters, schema.Initializers, reportableProcessList), schema.Filters, schema.Initializers);

            exporter.EntryProcessed += new EntryProcessHandler(export_EntryProcessed);
            exporter.EntryProcessing += new EntryProcessHandler(export_EntryProcessing);
            exporter.BeginInitializeEntry += Export_BeginInitializeEntry;
            exporter.EndInitializeEntry += Export_EndInitializeEntry;

            // This overload calls doExport without initExport first, unlike the SimpleReportSchema
            // overload.
            exporter.doExport(null);
        }

        private void Export_EndInitializeEntry(object sender, EntryProcessEventArgs e)
        {
            if (EndInitializeEntry != null)
            {
                EndInitializeEntry(sender, e);
            }        
        }

        private void Export_BeginInitializeEntry(object sender, EntryProcessEventArgs e)
        {
            if (BeginInitializeEntry != null)
            {
                BeginInitializeEntry(sender, e);
            }
        }

        /// <summary>
        /// Reads columns, filters and initializers from the schema file through loadSchema, so for
        /// the Default schema they stay null.
        /// </summary>
        public void exportKit(KitAttribute kitInfo, SimpleReportSchema schema)
        {
            List<ReportColumn> column_headers = null;
            Dictionary<string,UserSelectedFilter> selectedFilters = null;
            Dictionary<string, UserSelectedInitializer> selectedInitializers = null;

            List<IReportableProcess> reportableProcessList = new List<IReportableProcess>();

            // sets the properties above
            loadSchema(schema, ref column_headers, ref selectedFilters, ref selectedInitializers, ref reportableProcessList);

            IExport exporter = new SequentialReportExporter((int)softwareVersion, rootObject, reportableProcessList, column_headers, new KitWriteStrategy(exportParams, kitInfo, ReportableInterfaceHandler.getMetaInfo(rootObject), selectedFilters, selectedInitializers, reportableProcessList), selectedFilters, selectedInitializers);

            exporter.EntryProcessed += new EntryProcessHandler(export_EntryProcessed);
            exporter.EntryProcessing += new EntryProcessHandler(export_EntryProcessing);
            exporter.BeginInitializeEntry += Export_BeginInitializeEntry;
            exporter.EndInitializeEntry += Export_EndInitializeEntry;

            // we need to call this method to initialize the entries before we can look at which AssayTypes are contained in the survey
            exporter.initExport(null);

            // Runs after initExport, so the entries are already initialized when rows are written.
            exporter.doExport(null);
        }

        /// <summary>
        /// Only CSV and Pivot formats export; for any other format no exporter is built and the
        /// method returns without writing anything or raising events. doAppend is handed to
        /// FlatFileWriteStrategy for the output file.
        /// </summary>
        public void exportReport(SimpleReportSchema schema, Type pivotType, bool doAppend = false)
        {
            List<ReportColumn> column_headers = null;
            Dictionary<string, UserSelectedFilter> selectedFilters = null;
            Dictionary<string, UserSelectedInitializer> selectedInitializers = null;

            List<IReportableProcess> reportableProcessList = new List<IReportableProcess>();

            // sets the properties above
            loadSchema(schema, ref column_headers, ref selectedFilters, ref selectedInitializers, ref reportableProcessList);

            IExport exporter = null;
            // CSV runs the advanced processes; the pivot exporter is given pivotType instead and
            // receives no process list.
            if (schema.Format == ReportFormat.CSV)
            {
                exporter = new SequentialReportExporter((int)softwareVersion, rootObject, reportableProcessList, column_headers, new FlatFileWriteStrategy(exportParams, doAppend), selectedFilters, selectedInitializers);
            }else if (schema.Format == ReportFormat.Pivot)
            {
                exporter = new PivotReportExporter((int)softwareVersion, rootObject, pivotType, column_headers, new FlatFileWriteStrategy(exportParams, doAppend), selectedFilters, selectedInitializers);
            }

            if (exporter != null)
            {
                exporter.EntryProcessed += new EntryProcessHandler(export_EntryProcessed);
                exporter.EntryProcessing += new EntryProcessHandler(export_EntryProcessing);

                // Only the pivot path needs initExport before doExport; the initialize events are
                // not forwarded from either report path.
                if (exporter is PivotReportExporter)
                {
                    // we need to call this method to initialize the entries before we can look at which AssayTypes are contained in the survey
                    ((PivotReportExporter)exporter).initExport(null);
                }

                exporter.doExport(null);
            }
        }

        /// <summary>
        /// Fills the ref arguments from the schema file, then adds the active advanced processes to
        /// reportableProcessList.
        /// </summary>
        private void loadSchema(SimpleReportSchema schema, ref List<ReportColumn> selectedColumns, ref Dictionary<string, UserSelectedFilter> selectedFilters, ref Dictionary<string, UserSelectedInitializer> selectedInitializers, ref List<IReportableProcess> reportableProcessList)
        {
            // temporary Dictionary used to keep information on the processes currently executing
            Dictionary<string, UserSelectedFilter> selectedProcesses = null;

            // isKit, reportFormat and the descriptor are filled by readSchema but not used
            // afterwards.
            bool isKit = false;
            ReportFormat reportFormat = ReportFormat.CSV;
            // For the Default schema nothing is read: the columns, filters and initializers stay
            // as the caller passed them (null from the export methods), and since
            // selectedProcesses stays null no advanced process is added.
            if (!schema.Label.Equals(EnumPropertyDisplayName.GetDisplayName(ReportSchemaType.Default)))
            {
                selectedColumns = new List<ReportColumn>();
                selectedFilters = new Dictionary<string, UserSelectedFilter>();
                selectedFilters = new Dictionary<string, UserSelectedFilter>();

                string temp_descriptor = null;

                // the list of selected columns and the list of selected analytes is populated via this method call
                ReportSchemaHandler.readSchema(schema.Destination, ref selectedColumns, ref selectedFilters, ref selectedInitializers, ref selectedProcesses, ref isKit, ref reportFormat, ref temp_descriptor);
            }

            // all other filter processes have been initialized, now we need to run the active advanced filters
            loadAdvancedFilterPipeline(selectedProcesses, ref reportableProcessList);       
        }

        /// <summary>
        /// Appends to reportableProcessList one new instance of each template process that the
        /// schema marks active. Does nothing if the pipeline is null.
        /// </summary>
        private void loadAdvancedFilterPipeline(Dictionary<string, UserSelectedFilter> selectedProcesses, ref List<IReportableProcess> reportableProcessList)
        {
            if (advancedFilterPipeline != null)
            {
                foreach (IReportableProcess rP in advancedFilterPipeline.ToList())
                {
                    UserSelectedFilter selProcess;
                    // Processes are matched by getProcessId; one missing from the schema or
                    // inactive is skipped.
                    if (selectedProcesses != null && selectedProcesses.TryGetValue(rP.getProcessId(),out selProcess) && selProcess.Active)
                    {
                        List<object> procArgs = new List<object>();

                        List<object> procInstanceParams = (List<object>)rP.getParameters();

                        int paramInd = 0;

                        // because of the way the filter selection process works, all of the parameters will be saved in the "uiSelectedParametersMap", 
                        // in the order that they are displayed in the FiltersSelectionDlg.
                        // Or, there might be 0 if no filters are required
                        bool filterValid = true;
                        // Saved parameters are positional: the nth saved value is converted to the
                        // type of the template's nth parameter. For a template with parameters
                        // (int 5, double 0.1) and saved values "3" and "0.5", procArgs becomes 3
                        // and 0.5. With no saved values the constructor is called with no
                        // arguments.
                        foreach (object param in (List<object>)selProcess.Parameters)
                        {
                            // Each value is turned to text and converted back by
                            // Util.validateType; a null result drops the whole process, not just
                            // that parameter.
                            object validatedParam = Util.validateType(procInstanceParams[paramInd].GetType(), param.ToString());
                            if (validatedParam != null)
                            {
                                procArgs.Add(validatedParam);
                            }
                            else
                            {
                                filterValid = false;
                                break;
                            }
                            paramInd++;
                        }

                        if (filterValid)
                        {
                            // we need to create a new process based on the constructor of the passed in process
                            // all parameters for the constructor should be primitive datatypes. 
                            ConstructorInfo procConstructor = rP.getProcessType().GetConstructors()[0];

                            // create a new instance of the process type
                            // then create the actual process with the user entered arguments. 
                            object activeProc = procConstructor.Invoke(procArgs.ToArray());
                            ((IReportableProcess)activeProc).Active = true;
                            // Only instances that implement IReportableProcess are added to the
                            // list.
                            if (activeProc != null && activeProc is IReportableProcess)
                            {
                                reportableProcessList.Add((IReportableProcess)activeProc);
                            }
                        }
                    }
                }
            }
        }

        // this method simply passes through the events from the exporter to the parent event handler
        private void export_EntryProcessed(object sender, EntryProcessEventArgs e)
        {
            OnEntryProcessed(sender, e);
        }

        private void export_EntryProcessing(object sender, EntryProcessEventArgs e)
        {
            OnEntryProcessing(sender, e);
        }

        /// <summary>
        /// Re-raises with this controller as the sender, so subscribers see the controller rather
        /// than the exporter; the incoming sender is ignored.
        /// </summary>
        protected void OnEntryProcessed(object sender, EntryProcessEventArgs data)
        {
            if (EntryProcessed != null)
            {
                EntryProcessed(this, data);
            }
        }

        protected void OnEntryProcessing(object sender, EntryProcessEventArgs data)
        {
            if (EntryProcessing != null)
            {
                EntryProcessing(this, data);
            }
        }
    }
}
