/*
 * Exports an object tree as a pivot table in two passes over the child lists from
 * ReportableInterfaceHandler. First, initExport calls generatePivotRows, which applies
 * initializers and filters, caches value signatures per type, and groups the objects at export
 * depth by id into PivotRow entries with one slot per pivot item. Then doExport builds per-pivot
 * column keys, writes the header and walks the tree again. That walk moves each row it reaches
 * into a bucket, and processPivotBucket turns the bucket into stacks of per-level value
 * dictionaries. Finished rows pass through writeQueue either to the writer or, with no writer, to
 * masterQueue under EXPORTLOCK. The depth, validity and pivot-position fields are shared by the
 * recursive calls, and doExport relies on pivotMap, pivotRows and the signature caches filled by
 * initExport.
 */
using MessageLoggerNS;
using ReportableInterface;
using ReportManager.GUIElements.ReportView;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ReportManager.GUIElements.Export
{  
    public class PivotReportExporter : AbstractExport
    {
        /// <summary>
        /// One row dictionary per tree level along the path being exported, with the root at index
        /// 0; processPivotBucket puts each leaf's row in the last slot.
        /// </summary>
        private Dictionary<object, object>[] currExportDepthRowStackArry;
        /// <summary>
        /// Parallel stack sized by filterDepth; only its root slot is ever filled here.
        /// </summary>
        private Dictionary<object, object>[] currFilterDepthRowStackArry;
        /// <summary>
        /// Set to the first object reached at the matching depth, and only while it is still null.
        /// </summary>
        private object reportTypeObject = null;
        private bool isGuiBased;
        /// <summary>
        /// Rows built in processPivotBucket, each a copied stack array; tryExport drains it.
        /// </summary>
        private List<Dictionary<object, object>[]> writeQueue = new List<Dictionary<object, object>[]>();
        private List<Dictionary<object, object>[]> filterDataQueue = new List<Dictionary<object, object>[]>();
        private Type pivotType = null;
        /// <summary>
        /// Concrete-filter result per level for the current path. It is overwritten as each child
        /// is visited, and each PivotLeaf takes its own copy.
        /// </summary>
        private bool[] validCellList;
        /// <summary>
        /// Rows reached in the second pass. They are processed once more than 100 collect, or when
        /// a node's children are done.
        /// </summary>
        private List<PivotRow> pivotRowBucket = new List<PivotRow>();
        /// <summary>
        /// Metadata and concrete value signatures, cached per type the first time the first pass
        /// meets that type.
        /// </summary>
        private Dictionary<Type, List<DataSignature>> pivotMetaDataSignatures = new Dictionary<Type, List<DataSignature>>();
        private Dictionary<Type, List<DataSignature>> pivotConcreteDataSignatures = new Dictionary<Type, List<DataSignature>>();
        /// <summary>
        /// Rows keyed by the id of the object at export depth. The first pass fills it, and the
        /// second pass empties it by moving rows into pivotRowBucket.
        /// </summary>
        private Dictionary<string, PivotRow> pivotRows = new Dictionary<string, PivotRow>();
        /// <summary>
        /// Header columns: the metadata columns unchanged, plus one copy of each concrete column
        /// per pivot item.
        /// </summary>
        private Dictionary<string, UserSelectedColumn> pivotedUserSelectedColumns = new Dictionary<string, UserSelectedColumn>();
        /// <summary>
        /// Cleared when a row's lead leaf is itself of the pivot type; once cleared it stays false
        /// for the rest of the export.
        /// </summary>
        private bool doPivot = true;
        /// <summary>
        /// Cleared when a child fails showInReport, version visibility or the metadata filter.
        /// Nothing below that child is visited until the call for it returns and resets the flag.
        /// </summary>
        private bool validRow = true;
        private bool validCell = true;
        /// <summary>
        /// Grows only in saveCurrentRow as rows go to masterQueue; it is the count checked by
        /// validateNumRowConstraint in the second pass.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Length of each new PivotRow's slot array: the size of the child list holding the last
        /// pivot-type object seen.
        /// </summary>
        private int numPivotObjects;
        /// <summary>
        /// Position of the current pivot item in its parent's child list, and so the PivotRow slot
        /// a leaf goes into.
        /// </summary>
        private int currPivotIndex;
        /// <summary>
        /// Id and object last reached at export depth. Levels walked below it, down to filterDepth,
        /// add leaves for this same object.
        /// </summary>
        private Tuple<string, object> leafObject;
        public PivotReportExporter(int softwareVersion, object rootObject, Type pivotType, List<ReportColumn> columnStateInfo, IWriteStrategy writer, Dictionary<string, UserSelectedFilter> filterInfo, Dictionary<string, UserSelectedInitializer> initializerInfo, bool selectAllColumns = false, bool doPrintHeader = true, int rowLimit = -1, int exportDepth = -1, int filterDepth = -1, bool isGuiBased = false)
        {
            this.softwareVersion = softwareVersion;
            this.rootObject = rootObject;
            this.doPrintHeader = doPrintHeader;
            this.writer = writer;
            this.rowLimit = rowLimit;
            this.exportDepth = exportDepth;
            this.filterDepth = filterDepth;
            this.pivotType = pivotType;
            this.isGuiBased = isGuiBased;
            initReportableDictionary();
            
            if(columnStateInfo != null && columnStateInfo.Count > 0)
            {
                processUserSelectedColumns(columnStateInfo);
            }
          
            if (filterInfo != null && filterInfo.Count > 0)
            {
                userSelectedFilters = filterInfo;
                initFilterReportableAttributes();
            }

            if (initializerInfo != null && initializerInfo.Count > 0)
            {
                userSelectedInitializers = initializerInfo;
                initInitializerReportableAttributes();
            }
            populateEnumDictionary();

            // Defaults apply only when no column list was passed at all; an empty non-null list
            // leaves the selection empty.
            if (userSelectedColumns.Count == 0 && columnStateInfo == null)
            {
                initDefaultColumnSelection(ReportFormat.Columnized);
            }
            // selectAllColumns also suppresses the default filters and initializers.
            if (userSelectedFilters.Count == 0 && filterInfo == null && !selectAllColumns)
            {
                initDefaultFilterSelection();
            }
            if (userSelectedInitializers.Count == 0 && initializerInfo == null && !selectAllColumns)
            {
                initDefaultInitializerSelection();
            }
            if (selectAllColumns)
            {
                initializeAllColumns();
            }
            // -1 means derive the depth here; both depths must be settled before the stacks below
            // are sized from them.
            if (exportDepth == -1)
            {
                initExportDepth();
            }
            if (filterDepth == -1)
            {
                initFilterDepth();
            }

            //intialize the current depth staack
            currExportDepthRowStackArry = new Dictionary<object, object>[this.exportDepth];
            currFilterDepthRowStackArry = new Dictionary<object, object>[this.filterDepth];

            // One validity flag per level below the root that the walk reaches. With the deeper
            // of the two depths 4, depths 1 to 3 map to indices 0 to 2.
            validCellList = new bool[Math.Max(this.exportDepth, this.filterDepth) - 1];

            // Created after all the selection setup above, so they receive the filter and
            // initializer dictionaries as that setup left them.
            filterValidator = new ValidateReportableFilters(userSelectedFilters, reportableDictionary);
            reportableInitializerHandler = new ReportableInitializerHandler(userSelectedInitializers, reportableDictionary);
        }
        /// <summary>
        /// The pivot rows are built before the base initialization runs; countReportableRows
        /// answers from them.
        /// </summary>
        public override void initExport(BackgroundWorker worker = null)
        {
            generatePivotRows(worker);
            base.initExport(null);
        }

        /// <summary>
        /// Ignores depth and object: the count is the number of grouped pivot rows, not of tree
        /// nodes.
        /// </summary>
        protected override int countReportableRows(int depth, object currObject)
        {
            return pivotRows.Count;
        }

        public override void doExport(BackgroundWorker worker = null)
        {

            if (!doAbort(worker))
            {
                // pivotMap is filled by the first pass, so the per-pivot columns can only be built
                // at this point.
                initializePivotedColumns();
                if (doPrintHeader && writer != null)
                {
                    writer.writeHeader(pivotedUserSelectedColumns, enumDictionary);
                }

                //start the recursion on the root
                exportReport(worker);
                // The summary is skipped when the writer lacks support for it or the export was
                // aborted.
                if (writer != null && writer.supportsSummary() && !doAbort(worker))
                {
                    writer.writeSummary(userSelectedFilters, advancedFilterPipeline);
                }
            }
        }

        private void initializePivotedColumns()
        {
            // Sorted so each concrete column's per-pivot copies are created in pivot-index order.
            List<int> pivotIndices = pivotMap.Keys.ToList();
            pivotIndices.Sort();

            foreach (KeyValuePair<string, UserSelectedColumn> pair in userSelectedColumns)
            {
                if (pair.Value != null && pair.Value.Attribute.ValueType == ReportValueType.Metadata)
                {
                    try
                    {
                        pivotedUserSelectedColumns[pair.Key] = pair.Value;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("'" + pair.Key + "'");
                        throw e;
                    }
                }
            }

            // Each concrete column becomes one column per pivot item: with pivot ids A and B and
            // column key X, the keys are A.X and B.X, with headers prefixed the same way.
            foreach (KeyValuePair<string, UserSelectedColumn> pair in userSelectedColumns)
            {
                if (pair.Value != null && pair.Value.Attribute.ValueType == ReportValueType.Concrete)
                {
                    foreach (int pivotIndex in pivotIndices)
                    {
                        string formattedHeader = pivotMap[pivotIndex] + "." + pair.Value.Header;
                        string columnKey = pivotMap[pivotIndex] + "." + pair.Key;
                        UserSelectedColumn uCol = new UserSelectedColumn(pair.Value.Attribute, formattedHeader);
                        pivotedUserSelectedColumns[columnKey] = uCol;
                    }
                }
            }
        }

        private void exportReport(BackgroundWorker worker)
        {
            int depth = 0;
            // Same entry checks as generatePivotRows. With no columns or an export depth of 0
            // nothing is walked, but the data file is still closed unless the export was aborted.
            if (rootObject != null && depth < exportDepth && !doAbort(worker) && userSelectedColumns.Count > 0)
            {
                //initialize a row for the current node
                Dictionary<object, object> currentRowStack = new Dictionary<object, object>();
                IReportableAttributeHandler reportableSelect;
                if (reportableDictionary.TryGetValue(rootObject.GetType(), out reportableSelect) && reportableSelect != null)
                {
                    // The first pass caches the signatures of the root's descendants only.
                    HashSet<string> columns;
                    if (columnMapByValueType.TryGetValue(ReportValueType.Metadata, out columns))
                    {
                        currentRowStack = reportableSelect.getCurrentObjectReportableValuesFromSignatures(rootObject, reportableSelect.getCurrentObjectsReportableValueSignatures(columns));
                    }
                }

                // The root's row sits at index 0 of both stacks; deeper levels are filled during
                // the walk.
                currExportDepthRowStackArry[depth] = currentRowStack;
                if (depth < filterDepth)
                {
                    currFilterDepthRowStackArry[depth] = currentRowStack;
                }
                recursivelyExportReport(depth, rootObject, worker);
            }

            if (!doAbort(worker) && writer != null)
            {
                writer.closeDataFile();
            }
        }

        private void recursivelyExportReport(int depth, object currObject, BackgroundWorker worker)
        {
            IReportableAttributeHandler reportableSelect = null;
            //recursively writeRow the row for the lead report.
            //Process the children (if any are reportable using depth as the
            //indicating parameter to which to report on.
            while (currObject != null && !doAbort(worker) && validateNumRowConstraint(rowCount))
            {
                // The loop body runs once per call, since currObject is nulled at its end; the
                // root sees depth 1.
                depth++;
                string id = ReportableInterfaceHandler.getId(currObject, ReportableConsumer.Reportable);
                object childObject = ReportableInterfaceHandler.getChildObjects(currObject, ReportableConsumer.Reportable);

                // This pass takes the object at filterDepth, and only if the first pass left the
                // field null.
                if (reportTypeObject == null && depth == filterDepth)
                {
                    reportTypeObject = currObject;
                }

                List<object> reportableChildren = childObject as List<object>;
                // Above export depth the children are walked; at export depth this node's pivot
                // row is taken instead.
                if (depth < exportDepth)
                {
                    Dictionary<object, object> currRowStack = new Dictionary<object, object>();
                    Dictionary<object, object> currRowChildStack = new Dictionary<object, object>();

                    for (int i = 0; i < reportableChildren.Count; i++)
                    {
                        object child = reportableChildren[i];
                        if (!validateNumRowConstraint(rowCount))
                        {
                            break;
                        }

                        if (reportableDictionary.TryGetValue(child.GetType(), out reportableSelect) && reportableSelect != null)
                        {

                            if (child.GetType() == pivotType)
                            {
                                currPivotIndex = i;
                            }

                            List<DataSignature> metadataSignature;
                            if (pivotMetaDataSignatures.TryGetValue(child.GetType(), out metadataSignature))
                            {
                                // The child's metadata values fill its level of the stack before
                                // the recursion, so rows processed beneath it see them.
                                currRowStack = reportableSelect.getCurrentObjectReportableValuesFromSignatures(child, metadataSignature);
                            }

                            currExportDepthRowStackArry[depth] = currRowStack;
                            recursivelyExportReport(depth, child, worker);
                            // Flushes only once more than 100 rows wait, while this child's values
                            // are still in its stack level.
                            tryProcessingPivotRows(false, worker);
                        }
                    }
                    // if the last row stoppped at an excluded odd node, export it. 
                    tryProcessingPivotRows(true, worker);
                }
                else
                {
                    PivotRow currPivotRow;
                    // Removing the row once taken means that the same id, met again under another
                    // pivot item, is not emitted twice.
                    if(pivotRows.TryGetValue(id, out currPivotRow))
                    {
                        pivotRowBucket.Add(currPivotRow);
                        pivotRows.Remove(id);
                    }

                }
                currObject = null;
            }
        }

        private void tryProcessingPivotRows(bool forceProcess, BackgroundWorker worker)
        {
            List<object> bucketObjects = new List<object>();
            // Example: with 101 rows waiting, a non-forced call processes them; with 100 it waits.
            if (pivotRowBucket.Count > 100 || forceProcess)
            {
                for (int i = 0; i < pivotRowBucket.Count; i++)
                {
                    for(int j=0; j< pivotRowBucket[i].leaves.Length; j++)
                    {
                        PivotLeaf leaf = pivotRowBucket[i].leaves[j];
                        if (leaf != null)
                        {
                            // The leaf object of every filled slot in every waiting row goes to
                            // the processing events; the event fired before processing also
                            // carries the filter validator.
                            bucketObjects.Add(pivotRowBucket[i].leaves[j].Leaf);
                        }
                    }
                }
                if (!doAbort(worker))
                {
                    OnEntryProcessing(this, new EntryProcessEventArgs(bucketObjects, isGuiBased, filterValidator));                    
                    processPivotBucket(worker);
                    OnEntryProcessed(this, new EntryProcessEventArgs(bucketObjects, isGuiBased, null));
                }

            }
        }

        private void processPivotBucket(BackgroundWorker worker)
        {
            // Each valid row becomes one output row. Each leaf's ancestors get their concrete
            // values written into their stack levels, the leaf's own values go in the last slot,
            // and the stack array is then copied and queued.
            for (int i = 0; i < pivotRowBucket.Count && !doAbort(worker); i++)
            {
                PivotRow row = pivotRowBucket[i];
                // A row is skipped unless at least one of its leaves passed every filter level.
                if (row.isValid())
                {
                    PivotLeaf[] leaves = row.leaves;
                    string pivotId = null;
                    bool setMetadata = true;
                    Dictionary<object, object> metaRowObj = new Dictionary<object, object>();
                    IReportableAttributeHandler reportableSelect;
                    //write all non metadata values into the corresponding rows.
                    if (!reportableDictionary.TryGetValue(row.LeadNonNullLeaf.Leaf.GetType(), out reportableSelect) || reportableSelect != null)
                    {
                        List<DataSignature> metadataSignature;
                        Dictionary<object, object> rowObj = new Dictionary<object, object>();
                        Dictionary<object, object> currMetaRowObj = new Dictionary<object, object>();
                        // A null leaf is a pivot item that holds no object of this id.
                        for (int j = 0; j < leaves.Length; j++)
                        {
                            // j is the pivot index, so pivotMap[j] names the pivot item this
                            // slot's values belong to. When the lead leaf is itself of the pivot
                            // type, there is nothing to spread across pivot items, so pivotId
                            // stays null and doPivot is cleared.
                            if(row.LeadNonNullLeaf.Leaf.GetType() != pivotType)
                            {
                                try
                                {
                                    pivotId = pivotMap[j];
                                }
                                catch(Exception e)
                                {
                                    Console.WriteLine("pivotMap missing id for " + leaves[j].ToString());
                                    throw e;
                                }
                            }
                            else
                            {
                                doPivot = false;
                            }
                            PivotLeaf leaf = leaves[j];
                            if (leaf != null)
                            {
                                object pleaf = leaves[j].Leaf;
                                if (pleaf != null)
                                {
                                    // Only the first non-null leaf supplies the metadata columns;
                                    // setMetadata is cleared after it.
                                    if (setMetadata && pivotMetaDataSignatures.TryGetValue(pleaf.GetType(), out metadataSignature))
                                    {
                                        currMetaRowObj = reportableSelect.getCurrentObjectReportableValuesFromSignatures(
                                            pleaf, metadataSignature);
                                        //add the metadata to the current row if not already set.
                                        for (int ind = 0; ind < currMetaRowObj.Keys.Count; ind++)
                                        {
                                            object key = currMetaRowObj.Keys.ElementAt(ind);
                                            // Dictionary.Add throws on a repeated key, which is
                                            // why metadata keys are added only for the first leaf.
                                            metaRowObj.Add(key, currMetaRowObj[key]);
                                        }
                                    }
                                    object parent = ReportableInterfaceHandler.getParent(pleaf);
                                    // height counts parents upward from the leaf. With exportDepth
                                    // and filterDepth both 4, the stack has 4 slots and the
                                    // profile 3 flags: height 1 writes slot 2 and reads flag 1,
                                    // and height 2 writes slot 1 and reads flag 0.
                                    int height = 1;
                                    //update all summary rows to reflect the current non-validity state
                                    while (parent != null)
                                    {
                                        if (pivotConcreteDataSignatures.TryGetValue(parent.GetType(), out metadataSignature))
                                        {
                                            rowObj = reportableSelect.getCurrentObjectReportableValuesFromSignatures(parent, metadataSignature, pivotId);
                                            for (int ind = 0; ind < rowObj.Keys.Count; ind++)
                                            {
                                                object key = rowObj.Keys.ElementAt(ind);
                                                // An ancestor's concrete values read "Filtered" when
                                                // that level failed the concrete filter on this
                                                // leaf's path.
                                                currExportDepthRowStackArry[currExportDepthRowStackArry.Length - (1 + height)][key]
                                                    = leaf.isValid(height) ?  rowObj[key] : "Filtered";
                                            }
                                        }
                                        parent = ReportableInterfaceHandler.getParent(parent);
                                        height++;
                                    }

                                    //the last item
                                    if (doPivot || setMetadata)
                                    {
                                        // When pivoting, every leaf adds its own concrete values;
                                        // otherwise only the first leaf does.
                                        if (pivotConcreteDataSignatures.TryGetValue(pleaf.GetType(), out metadataSignature))
                                        {
                                            rowObj = reportableSelect.getCurrentObjectReportableValuesFromSignatures(pleaf, metadataSignature, pivotId);
                                            for (int ind = 0; ind < rowObj.Keys.Count; ind++)
                                            {
                                                object key = rowObj.Keys.ElementAt(ind);
                                                // Any failed level, an ancestor's included, marks
                                                // the leaf's own values as "Filtered".
                                                if (leaf.isValid())
                                                {
                                                    metaRowObj.Add(key, rowObj[key]);
                                                }
                                                else
                                                {
                                                    metaRowObj.Add(key, "Filtered");
                                                }

                                            }
                                        }
                                    }

                                    setMetadata = false;
                                }
                            }                           
                            else  if(doPivot)
                            {
                                // With no leaf in this slot, the lead leaf's parents stand in for
                                // this pivot item's ancestors, and their concrete values for this
                                // pivot id are written as the text of double.NaN.
                                object parent = ReportableInterfaceHandler.getParent(row.LeadNonNullLeaf.Leaf);
                                int height = 1;
                                //update all summary rows to reflect the current non-validity state
                                while (parent != null)
                                {
                                    if (pivotConcreteDataSignatures.TryGetValue(parent.GetType(), out metadataSignature))
                                    {
                                        rowObj = reportableSelect.getCurrentObjectReportableValuesFromSignatures(parent, metadataSignature, pivotId);
                                        for (int ind = 0; ind < rowObj.Keys.Count; ind++)
                                        {
                                            object key = rowObj.Keys.ElementAt(ind);
                                            currExportDepthRowStackArry[currExportDepthRowStackArry.Length - (1 + height)][key]
                                                    = double.NaN.ToString();
                                        }
                                    }
                                    parent = ReportableInterfaceHandler.getParent(parent);
                                    height++;
                                }

                                //need t also add the concrete rows.
                                // They stay empty: this pivot item holds no object of the row's id.
                                if (pivotConcreteDataSignatures.TryGetValue(row.LeadNonNullLeaf.Leaf.GetType(), out metadataSignature))
                                {
                                    rowObj = reportableSelect.getCurrentObjectReportableValuesFromSignatures(row.LeadNonNullLeaf.Leaf, metadataSignature, pivotId);
                                    for (int ind = 0; ind < rowObj.Keys.Count; ind++)
                                    {
                                        object key = rowObj.Keys.ElementAt(ind);
                                        metaRowObj.Add(key, string.Empty);
                                    }
                                }
                            }
                        }
                        // The row's own values occupy the last slot, which is the export-depth
                        // level.
                        currExportDepthRowStackArry[currExportDepthRowStackArry.Length - 1] = metaRowObj;
                        // Array.Copy copies the dictionary references, which fixes the dictionary
                        // held at each level before later rows reassign the slots.
                        Dictionary<object, object>[] currExportDepthCopy = new Dictionary<object, object>[currExportDepthRowStackArry.Length];
                        Array.Copy(currExportDepthRowStackArry, currExportDepthCopy, currExportDepthRowStackArry.Length);
                        writeQueue.Add(currExportDepthCopy);
                        // Called after every single row, so writeQueue holds exactly one row
                        // whenever tryExport runs from here.
                        tryExport();
                    }
                    
                }
            }
            // Cleared even when the loop stopped on abort, so any rows not yet reached are
            // dropped.
            pivotRowBucket.Clear();
        }


        private void tryExport()
        {
            if (writeQueuePending())
            {
                if (writer != null)
                {
                    rowsProcessed += writeQueue.Count;
                    printUserSelectedRow();
                    // Progress fires about every 1% of maxRows: with maxRows 250 the factor is 2,
                    // so it fires every second row; below 100 the factor is 0 and no progress
                    // event fires.
                    int factor = maxRows / 100;
                    if (factor > 0 && rowsProcessed % factor == 0)
                    {
                        //Does not use the master queue for file export.
                        OnExportProcessed(this, new ExportProcessedEventArgs(rowsProcessed, maxRows, writer.getRowsWritten()));
                    }
                }
                else
                {
                    // With no writer, rows go to masterQueue and progress is reported on every
                    // call, counted by rowCount.
                    saveCurrentRow();
                    OnExportProcessed(this, new ExportProcessedEventArgs(rowsProcessed, maxRows, rowCount));
                }
                writeQueue.Clear();
            }
        }

        private bool writeQueuePending()
        {
            return this.writeQueue.Count > 0;
        }

        private void saveCurrentRow()
        {
            try
            {
                if (writeQueue != null)
                {
                    // The queue append and the rowCount update both happen under EXPORTLOCK, so
                    // other holders of the lock see them change together.
                    lock (EXPORTLOCK)
                    {
                        masterQueue.AddRange(this.writeQueue);
                        rowCount += this.writeQueue.Count;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown; tryExport then clears the queue
                // regardless.
                MessageLoggerNS.MessageLogger.getInstance().logLine(e.Message, ErrorLevel.SEVERE, MessageType.Exception, e, -1);
            }
        }

        /// <summary>
        /// Writes with the pivoted column set rather than userSelectedColumns, so each pivot item's
        /// copy of a concrete column is written.
        /// </summary>
        private void printUserSelectedRow()
        {
            writer.writeRow(pivotedUserSelectedColumns, enumDictionary, this.writeQueue);
        }

        private void generatePivotRows(BackgroundWorker worker)
        {
            int depth = 0;
            // The root's initializer and filter pre-application run here; the recursion does the
            // same for each child before visiting it.
            if (rootObject != null && depth < exportDepth && !doAbort(worker) && userSelectedColumns.Count > 0)
            {
                reportableInitializerHandler.initialize(rootObject);
                ReportableInterfaceHandler.preApplyFilters(rootObject, filterValidator);
                //initialize a row for the current node
                Dictionary<object, object> currentRowStack = new Dictionary<object, object>();

                bool allowGrouping = ReportableInterfaceHandler.allowGrouping(rootObject, ReportableConsumer.Reportable);

                recursivelyGeneratePivotRows(rootObject, depth, allowGrouping, worker);
            }
        }

        private void recursivelyGeneratePivotRows(object currObject, int depth, bool allowGrouping, BackgroundWorker worker)
        {
            IReportableAttributeHandler reportableSelect = null;
            //recursively writeRow the row for the lead report.
            //Process the children (if any are reportable using depth as the
            //indicating parameter to which to report on.
            object topObject = currObject;
            // The begin and end events bracket the whole subtree under topObject.
            OnBeginInitializeEntry(this, new EntryProcessEventArgs(topObject, isGuiBased, null));
            // Runs once per call, since currObject is nulled at the end; the root sees depth 1, so
            // an object at tree level L sees depth L + 1.
            while (currObject != null && !doAbort(worker))
            {
                depth++;

                object childObject = ReportableInterfaceHandler.getChildObjects(currObject, ReportableConsumer.Reportable);
                string id = ReportableInterfaceHandler.getId(currObject, ReportableConsumer.Reportable);

                if (reportTypeObject == null && depth == exportDepth)
                {
                    reportTypeObject = currObject;
                }

                // The object at export depth becomes the row key for everything walked beneath it.
                if (depth == exportDepth)
                {

                    leafObject = new Tuple<string, object>(id, currObject);
                }
                List<object> reportableChildren = childObject as List<object>;

                // Walks down to the deeper of the two depths, so filters below export depth still
                // shape each leaf's validity.
                if (reportableChildren != null && depth < Math.Max(exportDepth, filterDepth))
                {

                    for (int i = 0; i < reportableChildren.Count; i++)
                    {

                        object child = reportableChildren[i];


                        // While validRow is false, no children of the current node are visited, so
                        // its whole subtree is pruned.
                        if (reportableDictionary.TryGetValue(child.GetType(), out reportableSelect) && reportableSelect != null && validRow)
                        {
                            ////Load the Reportable Initializer
                            reportableInitializerHandler.initialize(child);
                            ////Load the Filter Propeties
                            ReportableInterfaceHandler.preApplyFilters(child, filterValidator);


                            if (child.GetType() == pivotType)
                            {
                                // Each pivot-type child sets the slot count to its list's full
                                // length and maps its index to its id in pivotMap.
                                numPivotObjects = reportableChildren.Count;
                                pivotMap[i] = ReportableInterfaceHandler.getId(child, ReportableConsumer.Reportable);
                                currPivotIndex = i;
                            }

                            bool showInReport = ReportableInterfaceHandler.showInReport(child, ReportableConsumer.Reportable);
                            bool isVisibleInCurrentVersion = ReportableInterfaceHandler.isVisibleInCurrentVersion(child, softwareVersion, ReportableConsumer.Reportable);
                            // Once one child allows grouping, the flag stays true for the later
                            // siblings and all their descendants.
                            allowGrouping = allowGrouping || ReportableInterfaceHandler.allowGrouping(child, ReportableConsumer.Reportable);

                            if (!showInReport || !isVisibleInCurrentVersion || !filterValidator.validate(child, ReportValueType.Metadata))
                            {
                                validRow = false;
                            }

                            try
                            {

                                if (!filterValidator.validate(child, ReportValueType.Concrete))
                                {
                                    // This is the child's own level flag; it is overwritten for
                                    // each sibling, so it describes the path currently being
                                    // walked.
                                    validCellList[depth - 1] = false;
                                }
                                else
                                {
                                    validCellList[depth - 1] = true;
                                }


                                HashSet<string> columns;
                                // Signatures are resolved once per type, and the second pass
                                // reuses them.
                                if (!pivotMetaDataSignatures.ContainsKey(child.GetType()) && columnMapByValueType.TryGetValue(ReportValueType.Metadata, out columns))
                                {
                                    List<DataSignature> metadataSignature = reportableSelect.getCurrentObjectsReportableValueSignatures(columns);
                                    pivotMetaDataSignatures[child.GetType()] = metadataSignature;                                    
                                }

                                if (!pivotConcreteDataSignatures.ContainsKey(child.GetType()) && columnMapByValueType.TryGetValue(ReportValueType.Concrete, out columns))
                                {
                                    List<DataSignature> concreteSignature = reportableSelect.getCurrentObjectsReportableValueSignatures(columns);
                                    pivotConcreteDataSignatures[child.GetType()] = concreteSignature;
                                }

                                recursivelyGeneratePivotRows(child, depth, allowGrouping, worker);
                            }
                            catch (Exception e)
                            {
                                throw e;
                            }
                        }
                    }
                }

                else
                {
                    // At the bottom of the walk, the current export-depth object is added under
                    // its id, and its PivotRow is created the first time that id is seen.
                    if (validRow && leafObject != null)
                    {
                        PivotRow currPivotRow;
                        if (!pivotRows.TryGetValue(leafObject.Item1, out currPivotRow))
                        {
                            currPivotRow = new PivotRow(leafObject.Item1, numPivotObjects);
                            pivotRows[leafObject.Item1] = currPivotRow;
                        }
                        // The leaf takes a snapshot of validCellList now. Another visit to the
                        // same slot ORs its flags into the stored leaf through
                        // PivotRow.addLeafObject.
                        PivotLeaf leaf = new PivotLeaf(leafObject.Item2, validCellList);
                        currPivotRow.addLeafObject(leaf, currPivotIndex);

                    }
                }
                // Resetting here lets the next sibling start as valid after a failed sibling's
                // subtree was skipped.
                validRow = true;
                validCell = true;
                currObject = null;
            }
            OnEndInitializeEntry(this, new EntryProcessEventArgs(topObject, isGuiBased, null));
            topObject = null;
        }

        /// <summary>
        /// The workload is maxRows, the same total tryExport uses for progress.
        /// </summary>
        public override int getWorkLoad()
        {
            return maxRows;
        }

        /// <summary>
        /// doPivot changes only in processPivotBucket, so this reads true until rows have been
        /// processed.
        /// </summary>
        public override bool isPivotExport()
        {
            return doPivot;
        }
    }
}
