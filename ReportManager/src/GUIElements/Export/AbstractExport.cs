/*
 * Provides the shared base for report exports that gather reportable attributes from a root object
 * and feed rows to a pluggable writer. After initReportableDictionary fills reportableDictionary,
 * a subclass builds user selections of columns, filters and initializers, either from defaults or
 * from a supplied list, and then binds attribute metadata to them. It also derives export and
 * filter depths from the positions of types in that dictionary. Queued rows sit in masterQueue as
 * stacks of dictionaries, and getExport flattens them once into bindable rows. Events relay
 * progress, and abortExport sets a flag and asks the writer to close and delete its files.
 */
using ReportableInterface;
using ReportableInterface.Export;
using ReportManager.ReportAttributes;
using ReportManager.Reporting;
using CustomDataStructures;
using ReportManager.GUIElements.ReportView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using MessageLoggerNS;

namespace ReportManager.GUIElements.Export
{
    public abstract class AbstractExport : IExport
    {
        /// <summary>
        /// Keyed by the grid column's FieldName when built by processUserSelectedColumns, or by
        /// reportable id when built by initDefaultColumnSelection or initializeAllColumns; writers
        /// receive this map for headers and rows.
        /// </summary>
        protected Dictionary<string, UserSelectedColumn> userSelectedColumns = new Dictionary<string, UserSelectedColumn>();
        protected Dictionary<string, UserSelectedFilter> userSelectedFilters = new Dictionary<string, UserSelectedFilter>();
        protected Dictionary<string, UserSelectedInitializer> userSelectedInitializers = new Dictionary<string, UserSelectedInitializer>();
        /// <summary>
        /// Reportable ids of selected columns grouped by value type; only values whose format is
        /// Both or AdvancedOnly are recorded here.
        /// </summary>
        protected Dictionary<ReportValueType, HashSet<string>> columnMapByValueType = new Dictionary<ReportValueType, HashSet<string>>();
        protected HashSet<string> columnMap = new HashSet<string>();
        /// <summary>
        /// Each entry is one output row held as an array of dictionaries, one per level of the
        /// object walk; getExport merges them in array order, so later levels overwrite equal keys
        /// from earlier ones.
        /// </summary>
        protected List<Dictionary<object, object>[]> masterQueue = new List<Dictionary<object, object>[]>();
        /// <summary>
        /// Enumeration order of this map defines the 1-based positions used for exportDepth and
        /// filterDepth.
        /// </summary>
        protected Dictionary<Type, IReportableAttributeHandler> reportableDictionary = new Dictionary<Type, IReportableAttributeHandler>();
        protected Dictionary<string, int> enumDictionary = new Dictionary<string, int>();
        protected Dictionary<int, string> pivotMap = new Dictionary<int, string>();
        /// <summary>
        /// Static, so every export instance shares this lock when masterQueue is snapshotted.
        /// </summary>
        protected static object EXPORTLOCK = new object();

        /// <summary>
        /// A rowLimit of -1 disables the limit in validateNumRowConstraint.
        /// </summary>
        protected int maxRows, rowsProcessed, exportDepth, filterDepth, rowLimit;
        private bool abort;

        protected object rootObject;

        protected int softwareVersion;

        protected IWriteStrategy writer;

        protected bool doPrintHeader;

        protected List<IReportableProcess> advancedFilterPipeline;

        protected ValidateReportableFilters filterValidator;

        protected ReportableInitializerHandler reportableInitializerHandler;

        /// <summary>
        /// Cache of flattened rows; getExport fills it only while it is empty, so later calls
        /// return the same list.
        /// </summary>
        private List<BindableDictionary> rows = new List<BindableDictionary>();

        public abstract void doExport(BackgroundWorker worker = null);
        public abstract Int32 getWorkLoad();

        protected abstract int countReportableRows(Int32 depth, Object currObject);
        public abstract Boolean isPivotExport();

        public event ExportProcessedHandler ExportProcessed;
        public event EntryProcessHandler EntryProcessed;
        public event EntryProcessHandler EntryProcessing;

        public event EntryProcessHandler BeginInitializeEntry;
        public event EntryProcessHandler EndInitializeEntry;

        public void doSummaryExport() { }

        /// <summary>
        /// Sets filterDepth to the 1-based position of the last type, in reportableDictionary
        /// order, that has an active user-selected filter counting toward depth. For example, if
        /// types 1 and 2 match and type 3 does not, the result is 2. With no match it stays 0, so
        /// userSelectedFilters must be filled before this runs.
        /// </summary>
        protected void initFilterDepth()
        {
            Boolean depthFound = false;
            Int32 count = 0;
            filterDepth = 0;
            foreach (KeyValuePair<Type, IReportableAttributeHandler> entry in reportableDictionary)
            {
                foreach(ReportableAttribute attrib in entry.Value.getFilterAttributes())
                {
                    ReportableFilter filter = ((ReportableFilter)attrib.getMetaAttribute());
                    if (filter != null && 
                        userSelectedFilters.ContainsKey(filter.getReportableId()) && 
                        userSelectedFilters[filter.getReportableId()].Active && 
                        filter.CountTowardsFilterDepth)
                    {
                        depthFound = true;
                        break;
                    }
                }
                // Counts every type, matched or not, so the depth is a position in the dictionary
                // rather than a count of matches.
                count++;
                if (depthFound)
                {
                    filterDepth = count;
                    // Reset so the next type is judged on its own filters.
                    depthFound = false;
                }
            }
        }

        /// <summary>
        /// Builds a lookup from key to value across all types: collection values go under each of
        /// their collection keys, and plain values go under their reportable id, with later types
        /// overwriting equal keys. Then each visible column that is found by its collection key is
        /// registered; columns without a match are left out.
        /// </summary>
        protected void processUserSelectedColumns(List<ReportColumn> userSelectionList)
        {
            var columnMap = new Dictionary<String, ReportableValue>();
            ReportableValue currReportableValue;
            foreach (KeyValuePair<Type, IReportableAttributeHandler> entry in reportableDictionary)
            {
                foreach (var attrib in entry.Value.getSimpleValuesAttributes())
                {
                    currReportableValue = ((ReportableValue)attrib.getMetaAttribute());
                    if (currReportableValue.isACollection())
                    {
                        foreach (String reportableKey in attrib.getCollectionKeys()) {
                            columnMap[reportableKey] = currReportableValue;
                        }
                        continue;
                    }
                    columnMap[currReportableValue.getReportableId()] = currReportableValue;
                }
            }
            if (userSelectionList != null)
            {
                foreach (var reportColumn in userSelectionList)
                {

                    if (reportColumn.IsVisible)
                    {
                        if (columnMap.TryGetValue(reportColumn.getCollectionKey(), out currReportableValue))
                        {
                            addToColumnMapByValueType(currReportableValue);
                            // Dictionary.Add throws if two visible columns share a FieldName.
                            userSelectedColumns.Add(reportColumn.FieldName, new UserSelectedColumn(currReportableValue, reportColumn.HeaderText));
                            // This is the field-level id set, not the local lookup of the same
                            // name.
                            this.columnMap.Add(currReportableValue.getReportableId());
                        }
                        else
                        {
                            Console.Write("");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the set for a value type the first time it is seen; a HashSet silently ignores a
        /// repeated id.
        /// </summary>
        protected void addToColumnMapByValueType(ReportableValue currReportableValue)
        {
            if (currReportableValue.ReportFormat == ReportFormat.Both || currReportableValue.ReportFormat == ReportFormat.AdvancedOnly)
            {
                HashSet<String> columnMapValue;
                if (!columnMapByValueType.TryGetValue(currReportableValue.ValueType, out columnMapValue))
                {
                    columnMapByValueType[currReportableValue.ValueType] = new HashSet<String>();
                }
                columnMapByValueType[currReportableValue.ValueType].Add(currReportableValue.getReportableId());
            }
        }

        /// <summary>
        /// Selects a value when it reports itself checked for this format and version, its version
        /// number is at most softwareVersion, and its own format is Both or equals the requested
        /// one. For example, with softwareVersion 3, a value of version 4 is skipped.
        /// </summary>
        protected void initDefaultColumnSelection(ReportFormat reportFormat)
        {
            List<ReportableAttribute> attribs;
            ReportableValue currReportableValue;
            foreach (KeyValuePair<Type, IReportableAttributeHandler> entry in reportableDictionary)
            {
                attribs = entry.Value.getSimpleValuesAttributes();
                foreach(ReportableAttribute att in attribs)
                {
                    currReportableValue = ((ReportableValue)att.getMetaAttribute());
                    if (currReportableValue != null
                        && currReportableValue.isChecked(reportFormat,
                        (EnvironmentVariables.SoftwareVersionType)softwareVersion) &&
                        (Int32)currReportableValue.getVersionNumber() <= softwareVersion)
                    {
                        if (currReportableValue.ReportFormat == ReportFormat.Both || currReportableValue.ReportFormat == reportFormat)
                        {
                            try
                            {
                                // The indexer replaces any earlier column stored under the same
                                // id.
                                userSelectedColumns[currReportableValue.getReportableId()] = new UserSelectedColumn(currReportableValue, currReportableValue.getLabel());
                                this.columnMap.Add(currReportableValue.getReportableId());
                                addToColumnMapByValueType(currReportableValue);
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine("'" + currReportableValue.getReportableId() + "' is not a unique reportable id");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects every value with metadata, regardless of format or version, although the
        /// value-type map still keeps only Both and AdvancedOnly values.
        /// </summary>
        protected void initializeAllColumns()
        {
            ReportableValue currReportableValue;
            foreach (KeyValuePair<Type, IReportableAttributeHandler> entry in reportableDictionary)
            {
                foreach (var att in entry.Value.getSimpleValuesAttributes())
                {
                    currReportableValue = ((ReportableValue)att.getMetaAttribute());
                    if (currReportableValue != null)
                    {
                        userSelectedColumns[currReportableValue.getReportableId()] = new UserSelectedColumn(currReportableValue, currReportableValue.getLabel());
                        this.columnMap.Add(currReportableValue.getReportableId());
                        addToColumnMapByValueType(currReportableValue);
                    }
                }
            }
        }

        /// <summary>
        /// Attaches filter metadata to user-selected filters that have none yet, so the first type
        /// in dictionary order that supplies an id wins and existing attributes are kept. Selected
        /// filters with no matching attribute keep a null Attribute.
        /// </summary>
        protected void initFilterReportableAttributes()
        {
            ReportableFilter filter;
            UserSelectedFilter userSelectedFilter;
            foreach (KeyValuePair<Type, IReportableAttributeHandler> entry in reportableDictionary)
            {
                foreach (var attrib in entry.Value.getFilterAttributes())
                {
                    filter = ((ReportableFilter)attrib.getMetaAttribute());
                    if (filter != null && 
                        userSelectedFilters.TryGetValue(filter.getReportableId(), out userSelectedFilter) && 
                        userSelectedFilter.Attribute == null)
                    {
                        userSelectedFilter.Attribute = filter;
                    }
                }
            }
        }

        /// <summary>
        /// Attaches initializer metadata in the same way as the filter binding: only where
        /// Attribute is still null, and the first matching type in order wins.
        /// </summary>
        protected void initInitializerReportableAttributes()
        {
            var initializer = (ReportableInitializer)null;
            var userSelectedInitializer = (UserSelectedInitializer)null;
            foreach (KeyValuePair<Type, IReportableAttributeHandler> entry in reportableDictionary)
            {
                foreach (var attrib in entry.Value.getInitializerAttributes())
                {
                    initializer = ((ReportableInitializer)attrib.getMetaAttribute());
                    if (initializer != null && 
                        userSelectedInitializers.TryGetValue(initializer.getReportableId(), out userSelectedInitializer) && 
                        userSelectedInitializer.Attribute == null)
                    {
                        userSelectedInitializer.Attribute = initializer;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one active filter for each checked filter attribute; Add throws if two types
        /// declare the same reportable id.
        /// </summary>
        protected void initDefaultFilterSelection()
        {
            ReportableFilter currReportableValue;
            UserSelectedFilter userSelectedFilter;
            foreach (KeyValuePair<Type, IReportableAttributeHandler> entry in reportableDictionary)
            {
                foreach (var att in entry.Value.getFilterAttributes())
                {
                    currReportableValue = ((ReportableFilter)att.getMetaAttribute());
                    if (currReportableValue != null && currReportableValue.isChecked())
                    {
                        userSelectedFilter = new UserSelectedFilter(currReportableValue, currReportableValue.isChecked(), currReportableValue.filterType);
                        userSelectedFilters.Add(currReportableValue.getReportableId(), userSelectedFilter);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one active initializer for each checked initializer attribute; a repeated
        /// reportable id makes Add throw.
        /// </summary>
        protected void initDefaultInitializerSelection()
        {
            var currReportableValue = (ReportableInitializer)null;
            var userSelectedInitializer = (UserSelectedInitializer)null;
            foreach (KeyValuePair<Type, IReportableAttributeHandler> entry in reportableDictionary)
            {
                foreach (var att in entry.Value.getInitializerAttributes())
                {
                    currReportableValue = ((ReportableInitializer)att.getMetaAttribute());
                    if (currReportableValue != null && currReportableValue.isChecked())
                    {
                        userSelectedInitializer = new UserSelectedInitializer(currReportableValue, currReportableValue.isChecked());
                        userSelectedInitializers.Add(currReportableValue.getReportableId(), userSelectedInitializer);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the map first so repeated calls rebuild it. A repeated reportable id keeps its
        /// first enum index and only writes a console message.
        /// </summary>
        protected void populateEnumDictionary()
        {
            enumDictionary.Clear();
            ReportableValue currReportableValue;
            foreach (KeyValuePair<Type, IReportableAttributeHandler> entry in reportableDictionary)
            {
                foreach (var att in entry.Value.getSimpleValuesAttributes())
                {
                    currReportableValue = ((ReportableValue)att.getMetaAttribute());
                    try
                    {
                        if (currReportableValue != null)
                            enumDictionary.Add(currReportableValue.getReportableId(), currReportableValue.getEnumIndex());
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("'" + currReportableValue.getReportableId() + "' is not a unique reportable id");
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without a writer or after an abort; otherwise it counts rows from depth 0
        /// (0 when there is no root) and passes the total to the writer.
        /// </summary>
        public virtual void initExport(BackgroundWorker worker = null)
        {
            if (writer != null && !abort)
            {
                Int32 rowCount = 0;
                if (rootObject != null)
                {
                    rowCount = countReportableRows(0, rootObject);
                }
                maxRows = rowCount;
                writer.setNumTotalRows(rowCount);
                
            }
        }

        /// <summary>
        /// Sets exportDepth to the 1-based position of the last type that has any value in
        /// userSelectedColumns, matched by reportable id. Columns keyed by FieldName therefore
        /// match only when FieldName equals that id, and the selection must be built before this
        /// runs.
        /// </summary>
        protected void initExportDepth()
        {
            Boolean depthFound = false;
            Int32 count = 0;
            exportDepth = 0;
            ReportableValue currReportableValue;
            foreach (KeyValuePair<Type, IReportableAttributeHandler> entry in reportableDictionary)
            {
                foreach (var attrib in entry.Value.getSimpleValuesAttributes())
                {
                    currReportableValue = ((ReportableValue)attrib.getMetaAttribute());
                    if (currReportableValue != null && userSelectedColumns.ContainsKey(currReportableValue.getReportableId()))
                    {
                        depthFound = true;
                        break;
                    }
                }
                count++;
                if (depthFound)
                {
                    exportDepth = count;
                    depthFound = false;
                }
            }
        }

        protected void initReportableDictionary() {
            // Replaces the whole map, so the selection and depth methods must run after this call.
            reportableDictionary = ReportAttributeCollector.getReportableObjects(this.rootObject, this.softwareVersion);
        }

        /// <summary>
        /// For example, with rowLimit 100, a count of 99 passes and 100 fails.
        /// </summary>
        protected Boolean validateNumRowConstraint(Int32 rowCount)
        {
            return rowLimit == -1 || rowCount < rowLimit;
        }

        /// <summary>
        /// The sender argument is ignored and listeners receive this export as sender.
        /// </summary>
        protected void OnExportProcessed(Object sender, ExportProcessedEventArgs data)
        {
            if (ExportProcessed != null)
            {
                ExportProcessed(this, data);
            }
        }

        protected void OnEntryProcessed(Object sender, EntryProcessEventArgs data)
        {
            if (EntryProcessed != null)
            {
                EntryProcessed(this, data);
            }
        }

        protected void OnEntryProcessing(Object sender, EntryProcessEventArgs data)
        {
            if (EntryProcessing != null)
            {
                EntryProcessing(this, data);
            }
        }

        /// <summary>
        /// Unlike the processed and processing events, these begin and end initialization events
        /// pass the caller's sender through unchanged.
        /// </summary>
        protected void OnBeginInitializeEntry(Object sender, EntryProcessEventArgs data)
        {
            if (BeginInitializeEntry != null)
            {
                BeginInitializeEntry(sender, data);
            }
        }

        protected void OnEndInitializeEntry(Object sender, EntryProcessEventArgs data)
        {
            if (EndInitializeEntry != null)
            {
                EndInitializeEntry(sender, data);
            }
        }

        /// <summary>
        /// Setting the flag first makes a later initExport a no-op; the writer closes both files,
        /// and clean then deletes them.
        /// </summary>
        public void abortExport()
        {
            abort = true;
            if (writer != null)
            {
                writer.closeDataFile();
                writer.closeSummaryFile();
                writer.clean();
            }
        }

        /// <summary>
        /// Check if the export process has been aborted
        /// </summary>
        /// <param name="worker">Background thread that is used to perform the report export</param>
        /// <returns>True if the export process has been aborted</returns>
        public Boolean doAbort(BackgroundWorker worker)
        {
            // When a worker is given, only its CancellationPending counts and the abort flag is
            // not consulted.
            if (worker != null)
            {
                return worker.CancellationPending;
            }
            return abort;
        }

        public override string ToString()
        {
            // Calls into the subclass's getWorkLoad, so the subclass must be able to answer before
            // an export runs.
            return "Exporting " + getWorkLoad() + " rows";
        }

        public List<BindableDictionary> getExport(int requestedDepth)
        {
            try
            {
                // Rows are built only once; later queue entries are not picked up while the cache
                // holds rows.
                if (rows.Count == 0)
                {
                    Dictionary<object, object>[][] callStackArr = null;
                    lock (EXPORTLOCK)
                    {
                        callStackArr = new Dictionary<Object, Object>[masterQueue.Count][];
                        // Snapshots the queue under the shared lock, so the loop below works on a
                        // fixed array.
                        callStackArr = masterQueue.ToArray();
                    }
                    if (callStackArr != null)
                    {
                        for (Int32 i = 0; i < callStackArr.Length; i++)
                        {
                            var rowCallStack = callStackArr[i];
                            if (rowCallStack != null)
                            {
                                BindableDictionary rowValues = new BindableDictionary();
                                for (Int32 j = 0; j < rowCallStack.Length; j++)
                                {
                                    // Merges each level's dictionary into one row in stack order.
                                    rowValues.copy(rowCallStack[j]);
                                }
                                rows.Add(rowValues);
                            }
                        }
                    }


                    //print dotdotdots if not all rows could be printed out
                    if (!validateNumRowConstraint(rows.Count))
                    {
                        // When the count reaches the limit, the extra row carries "..." under
                        // every key of the first queued row. For example, rowLimit 2 with 2 rows
                        // produces a third row of dots.
                        BindableDictionary summaryRow = new BindableDictionary();

                        for (Int32 j = 0; j < callStackArr[0].Length; j++)
                        {
                            foreach (String key in callStackArr[0][j].Keys)
                            {
                                summaryRow.Add(key, "...");
                            }
                        }
                        rows.Add(summaryRow);
                    }
                }
            }
            catch (IOException e)
            {
                MessageLogger.getInstance().logLine(e.Message, ErrorLevel.Error, MessageType.GUI, e);
                Console.WriteLine(e.Message.ToString());
            }

          
            return rows;
        }


        public Int32 getExportDepth()
        {
            return exportDepth;
        }

        public List<String> getPivotIds()
        {
            // Order follows the map's enumeration.
            return pivotMap.Values.ToList();
        }

    }
}
