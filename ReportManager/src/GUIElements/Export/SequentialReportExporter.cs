/*
 * Exports a report by walking the reportable object tree depth first from the root. It builds one
 * value dictionary per level and turns each path that reaches a leaf or the depth limit into a
 * queued row. The constructor settles columns, filters, initializers and both depth limits, and
 * only then builds the filter validator, the initializer handler and the per-level row stacks
 * sized by those limits. doExport writes the header, runs exportReport, which seeds level 0 and
 * starts recursivelyExportReport, and then writes a summary. Queued rows leave through tryExport,
 * either to the writer or, when there is no writer, into the master queue under a lock.
 */
namespace ReportManager.GUIElements.Export {
    using MessageLoggerNS;
    using ReportManager.GUIElements.ReportView;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using ReportableInterface;

    class SequentialReportExporter : AbstractExport {
        /// <summary>
        /// Row values for the current path, indexed by depth with the root at 0. Slots are
        /// overwritten as the walk moves on to later siblings, which is why leaves queue a copy of
        /// the array rather than the array itself.
        /// </summary>
        private Dictionary<Object, Object>[] currExportDepthRowStackArry;
        /// <summary>
        /// The same per-depth path stack, limited to filterDepth levels. Its snapshots feed
        /// filterDataQueue and the advanced filter pipeline.
        /// </summary>
        private Dictionary<Object, Object>[] currFilterDepthRowStackArry;
        /// <summary>
        /// Path snapshots waiting for tryExport. The list is cleared after every flush, whether or
        /// not anything was written.
        /// </summary>
        private List<Dictionary<Object,Object>[]> writeQueue = new List<Dictionary<Object, Object>[]>();
        private List<Dictionary<Object, Object>[]> filterDataQueue = new List<Dictionary<Object, Object>[]>();
        /// <summary>
        /// The first object processed when the recursion depth equals filterDepth. Its type is
        /// passed to every active pipeline filter, and while it is null the pipeline does not run.
        /// </summary>
        private Object reportTypeObject = null;
        private bool isGuiBased = false;
        private int rowCount = 0;
        /// <summary>
        /// Set once the current export path has been queued, so further leaves below the export
        /// depth do not queue the same path again before the next flush.
        /// </summary>
        private bool currRowProcessed = false;
        /// <summary>
        /// Set when tryExport writes or saves rows. At levels at or beyond exportDepth it ends the
        /// loop over the remaining siblings.
        /// </summary>
        private bool currRowPrinted = false;
        /// <summary>
        /// Cleared when a child fails the visibility, version or filter checks. The next recursive
        /// call then skips that child's subtree and sets the flag back to true.
        /// </summary>
        private bool doPrint = true;
        
        /// <summary>
        /// Construct report by using current Memory Report object and user selected column heading labels.
        /// </summary>
        /// <param name="softwareVersion">Software version to export as</param>
        /// <param name="columnStateInfo">Column labels user selected</param>
        public SequentialReportExporter(
            int softwareVersion, 
            Object rootObject, 
            List<IReportableProcess> pipeline, 
            List<ReportColumn> columnStateInfo,
            IWriteStrategy writer,
            Dictionary<String, UserSelectedFilter> filterInfo, 
            Dictionary<String, UserSelectedInitializer> initializerInfo, 
            bool selectAllColumns = false, 
            bool doPrintHeader = true, 
            int rowLimit = -1, 
            int exportDepth = -1, 
            int filterDepth = -1,
            bool isGuiBased = false) {

            this.softwareVersion = softwareVersion;
            this.rootObject = rootObject;
            advancedFilterPipeline = pipeline;
            this.doPrintHeader = doPrintHeader;
            this.writer = writer;
            this.rowLimit = rowLimit;
            this.exportDepth = exportDepth;
            this.filterDepth = filterDepth;
            // Fills reportableDictionary, which the filter validator and initializer handler built
            // at the end of the constructor are given.
            initReportableDictionary();
            this.isGuiBased = isGuiBased;

            // Overrides default behavior
            if (columnStateInfo != null && columnStateInfo.Count > 0 && !selectAllColumns) {
                processUserSelectedColumns(columnStateInfo);
            }

            if (filterInfo != null && filterInfo.Count > 0) {
                userSelectedFilters = filterInfo;
            }

            if(initializerInfo != null && initializerInfo.Count > 0) {
                userSelectedInitializers = initializerInfo;
            }
            populateEnumDictionary();

            // Handles default behavior
            if (userSelectedColumns.Count == 0 && columnStateInfo == null && !selectAllColumns) {
                initDefaultColumnSelection(ReportFormat.Normal);
            }

            // When all columns are selected, the user column list was already ignored above, and
            // this step runs after the default-column check.
            if (selectAllColumns) {
                initializeAllColumns();
            }
            // As with columns, defaults come only from a null filterInfo. An empty non-null
            // dictionary skips the defaults and goes to initFilterReportableAttributes.
            if(userSelectedFilters.Count == 0 && filterInfo == null) {
                initDefaultFilterSelection();
            } else {
                initFilterReportableAttributes();
            }

            if(userSelectedInitializers.Count == 0 && initializerInfo == null) {
                initDefaultInitializerSelection();
            } else {
                initInitializerReportableAttributes();
            }

            // A value of -1 asks for the depth to be derived. The row stacks below are sized from
            // this.exportDepth and this.filterDepth after this step, and a negative array length
            // would throw.
            if (exportDepth == -1) {
                initExportDepth();
            }

            if(filterDepth == -1) {
                initFilterDepth();
            }

            // Both helpers are created only after the filter and initializer selections are final,
            // because they keep the dictionaries passed in here.
            filterValidator = new ValidateReportableFilters(userSelectedFilters, reportableDictionary);
            reportableInitializerHandler = new ReportableInitializerHandler(userSelectedInitializers, reportableDictionary);
            
            currExportDepthRowStackArry = new Dictionary<Object, Object>[this.exportDepth];
            currFilterDepthRowStackArry = new Dictionary<Object, Object>[this.filterDepth];
        }

        /// <summary>
        /// Finds number of rows report.
        /// </summary>
        /// <param name="depth">Depth of tree</param>
        /// <param name="currObject">Current node in tree</param>
        /// <returns>Number of rows</returns>
        protected override int countReportableRows(int depth, Object currObject) {
            int totalCount = 0;
            if(currObject != null) {
                // Counts the leaves of the filtered tree. A node counts as one row when it has no
                // child list or when its children would lie at exportDepth or deeper. Example with
                // exportDepth 2: the root call raises depth to 1 and visits its children. Each
                // child call raises depth to 2, stops descending and returns 1, so three
                // qualifying children give 3.
                depth++;
                Object childObject = ReportableInterfaceHandler.getChildObjects(currObject, ReportableInterface.ReportableConsumer.REPORT_MANAGER);
                List<Object> childObjectList = childObject as List<Object>;
                if (childObjectList != null && depth < exportDepth) {
                    foreach (Object obj in childObjectList) {
                        IReportableAttributeHandler reportableClassInstance = null;
                        if(reportableDictionary.TryGetValue(obj.GetType(), out reportableClassInstance) && reportableClassInstance != null) {
                            bool versionViz = ReportableInterfaceHandler.isVisibleInCurrentVersion(obj, softwareVersion, ReportableConsumer.REPORT_MANAGER);
                            bool showInReport = ReportableInterfaceHandler.showInReport(obj, ReportableConsumer.REPORT_MANAGER);
                            bool filterRet = filterValidator.validate(obj);
                            // Children of unregistered types, hidden children and children failing
                            // the filter add nothing. A node whose children are all rejected
                            // therefore counts as zero rather than one.
                            if (versionViz && showInReport) {
                                if (filterRet) {
                                    try {
                                        OnEntryProcessing(this, new EntryProcessEventArgs(obj, isGuiBased: isGuiBased, filterValidator: filterValidator));

                                        totalCount += countReportableRows(depth, obj);

                                        OnEntryProcessed(this, new EntryProcessEventArgs(obj, isGuiBased: isGuiBased));
                                    } catch (Exception e) {
                                        Console.Write(e);
                                    }
                                }
                            }
                        }
                    }
                } else {
                    totalCount = totalCount + 1;
                }
            }
            return totalCount;
        }

        /// <summary>
        /// Exports user selected columns
        /// </summary>
        /// <param name="worker">Worker used to check for task abort</param>
        public override void doExport(BackgroundWorker worker = null) {
            // The header is written before any rows. The summary is written only when the writer
            // supports one and the worker was not cancelled.
            if(doPrintHeader && writer != null) {
                writer.writeHeader(userSelectedColumns, enumDictionary);
            }
            exportReport(worker);
            if(writer != null && writer.supportsSummary() && !doAbort(worker)) {
                writer.writeSummary(userSelectedFilters, advancedFilterPipeline);
            }
        }

        /// <summary>
        /// Reports maxRows as the amount of work, the same figure tryExport uses to scale progress
        /// events.
        /// </summary>
        public override int getWorkLoad() {
            return maxRows;
        }
        
        /// <summary>
        /// Populates the user columns using an in order pre-order tree traversal.
        /// Recursively.
        /// </summary>
        /// <param name="worker">Worker used to check for task abort</param>
        private void exportReport(BackgroundWorker worker) {
            int depth = 0;
            if(rootObject != null && depth < exportDepth && !doAbort(worker) && userSelectedColumns.Count > 0) {
                ReportableInterfaceHandler.preApplyFilters(rootObject, filterValidator);

                // An unregistered root type leaves level 0 as an empty row, so every exported path
                // still has a slot for it.
                Dictionary<Object, Object> parentRow = new Dictionary<Object, Object>();

                IReportableAttributeHandler reportableClassInstance = null;
                if (reportableDictionary.TryGetValue(rootObject.GetType(), out reportableClassInstance) && reportableClassInstance != null) {
                    parentRow = reportableClassInstance.getCurrentObjectsReportableValues(rootObject, ref columnMap);
                }

                // Level 0 fits in the export stack because the guard above requires exportDepth to
                // be greater than 0. The filter stack is written only when filterDepth also allows
                // it.
                currExportDepthRowStackArry[depth] = parentRow;
                if (depth < filterDepth) {
                    currFilterDepthRowStackArry[depth] = parentRow;
                }

                bool allowGrouping = ReportableInterfaceHandler.allowGrouping(rootObject, ReportableConsumer.REPORT_MANAGER);
                recursivelyExportReport(depth, rootObject, allowGrouping, worker);
                // A final flush with grouping turned off, so rows held back while grouping was
                // allowed are written as one batch.
                tryExport(false);
             }

            // The data file is closed even when nothing was exported, unless the worker was
            // cancelled.
            if (!doAbort(worker) && writer != null) {
                writer.closeDataFile();
            }
        }

        /// <summary>
        /// Populates the user columns using an in order pre-order tree traversal.
        /// Recursively.
        /// </summary>
        /// <param name="depth">Depth of the graph</param>
        /// <param name="currObject">Current node of graph</param>
        private void recursivelyExportReport(int depth, Object currObject, bool allowGrouping, BackgroundWorker worker) {
            IReportableAttributeHandler reportableClassInstance = null;
            // currObject is cleared before the children are visited and again after each child, so
            // the body runs once per call. The loop condition works as a guard for cancellation
            // and the row limit.
            while (currObject != null && !doAbort(worker) && validateNumRowConstraint(rowCount)) {
                depth++;
                Object childObject = ReportableInterfaceHandler.getChildObjects(currObject, ReportableConsumer.REPORT_MANAGER);
                // At this point depth is the level of currObject's children. For example, with
                // filterDepth 1 the root itself is recorded.
                if (reportTypeObject == null && depth == filterDepth) {
                    reportTypeObject = currObject;
                }
                List<Object> childObjectList = childObject as List<Object>;
                currObject = null;
                // Descends while a child list exists, the children lie within the larger of the
                // two depth limits and the previous child was not rejected. Otherwise this node
                // ends a path.
                if (childObjectList != null && depth <= Math.Max(exportDepth, filterDepth) && doPrint) {
                    foreach (Object obj in childObjectList) {
                        Dictionary<Object, Object> childRow = new Dictionary<Object, object>();
                        // Above exportDepth each sibling starts a new row, so the printed flag is
                        // reset. At or below it, the first written row ends the sibling loop
                        // through the check that follows.
                        if (depth < exportDepth) {
                            currRowPrinted = false;
                        }
                        if (!validateNumRowConstraint(rowCount) || currRowPrinted) {
                            break;
                        }
                        // Children whose exact type has no handler are skipped entirely and get no
                        // stack slot written.
                        if (reportableDictionary.TryGetValue(obj.GetType(), out reportableClassInstance) && reportableClassInstance != null) {
                            currObject = obj;

                            // Initialize reportable object
                            reportableInitializerHandler.initialize(currObject);

                            // Get reportable attributes
                            ReportableInterfaceHandler.preApplyFilters(currObject, filterValidator);
                            bool showInReport = ReportableInterfaceHandler.showInReport(currObject, ReportableConsumer.REPORT_MANAGER);
                            bool versionViz = ReportableInterfaceHandler.isVisibleInCurrentVersion(currObject, softwareVersion, ReportableConsumer.REPORT_MANAGER);
                            // Once a child allows grouping, grouping stays allowed for its later
                            // siblings and all their subtrees, because the parameter itself is
                            // updated.
                            allowGrouping = allowGrouping || ReportableInterfaceHandler.allowGrouping(currObject, ReportableConsumer.REPORT_MANAGER);


                            // Filter objects
                            Dictionary<String, bool> currObjectsFilters = reportableClassInstance.getCurrentObjectsReportableFilters(currObject, userSelectedFilters);
                            bool filterRet = reportableClassInstance.validateFilter(currObjectsFilters, userSelectedFilters, ReportValueType.EXPORT);
                            // A rejected child leaves childRow empty and clears doPrint. The
                            // recursive call below then takes the leaf branch, queues nothing and
                            // resets doPrint.
                            if(!showInReport || !versionViz || !filterRet) {
                                doPrint = false;
                            }
                            if(doPrint) {
                                childRow = reportableClassInstance.getCurrentObjectsReportableValues(currObject, ref columnMap);
                            }

                            // The slot at this depth is overwritten for each sibling, which is why
                            // only snapshots are queued.
                            if (depth < exportDepth) {
                                currExportDepthRowStackArry[depth] = childRow;
                            }
                            if(depth < filterDepth) {
                                currFilterDepthRowStackArry[depth] = childRow;
                            }

                            OnEntryProcessing(this, new EntryProcessEventArgs(currObject, isGuiBased, filterValidator: filterValidator));
                            recursivelyExportReport(depth, currObject, allowGrouping, worker);
                            OnEntryProcessed(this, new EntryProcessEventArgs(currObject, isGuiBased: isGuiBased));

                            currObject = null;
                            // With grouping off, this flushes after each child and sets
                            // currRowPrinted when rows were written.
                            tryExport(allowGrouping);
                        } 
                    }
                } else {
                    // Leaf branch: copy the current path stacks into the queues. Array.Copy copies
                    // the dictionary references, so queued paths share the row dictionaries but
                    // are not affected when stack slots are later overwritten.
                    if (doPrint) {
                        if (!currRowProcessed) {
                            Dictionary<Object, Object>[] tmp = new Dictionary<Object, Object>[currExportDepthRowStackArry.Length];
                            Array.Copy(currExportDepthRowStackArry, tmp, currExportDepthRowStackArry.Length);
                            writeQueue.Add(tmp);
                            currRowProcessed = true;
                        }
                        // Unlike the export snapshot, a filter snapshot is queued for every leaf
                        // reached, not just once per flush.
                        if (filterDepth > 0) {
                            Dictionary<Object, Object>[] tmp = new Dictionary<Object, Object>[currFilterDepthRowStackArry.Length];
                            Array.Copy(currFilterDepthRowStackArry, tmp, currFilterDepthRowStackArry.Length);

                            try {
                                filterDataQueue.Add(tmp);
                            } catch (Exception e) {
                                Console.WriteLine(e.Message.ToString());
                            }
                        }
                    }
                    doPrint = true;
                }

                tryExport(allowGrouping);
            }
        }


        private void tryExport(bool allowGrouping) {
            // Runs only when grouping is off and at least one export path is queued. Filter
            // snapshots alone never trigger a flush.
            if (!allowGrouping && writeQueuePending()) {
                // When both depths are equal, the filter snapshots are the rows, so those are
                // counted. Otherwise the export snapshots are counted.
                if (useFilterQueue()) {
                    rowsProcessed += filterDataQueue.Count;
                } else {
                    rowsProcessed += writeQueue.Count;
                }

                bool filtered = false;
                // Each active pipeline filter takes the previous filter's output. Rows are gated
                // only when at least one filter ran.
                if (advancedFilterPipeline != null && reportTypeObject != null) {
                    foreach (var filter in advancedFilterPipeline) {
                        if (filter.Active) {
                            filtered = true;
                            filterDataQueue = filter.process(filterDataQueue, reportTypeObject.GetType());
                        }
                    }
                }

                // Example: if the active filters leave filterDataQueue empty, nothing is written.
                // If the depths differ and any filter row survives, the whole writeQueue is
                // written, because printUserSelectedRow then uses writeQueue.
                if (!filtered || filterDataQueue.Count > 0) {
                    if (writer != null) {
                        printUserSelectedRow();
                
                        // Progress fires only when the running total lands exactly on a multiple
                        // of one percent. With maxRows 2500 the step is 25, so totals of 25, 50
                        // and so on report. With maxRows below 100 the step is 0 and no event
                        // fires.
                        int progResolution = maxRows / 100;
                        if (progResolution > 0 && (rowsProcessed % progResolution == 0)) {
                            OnExportProcessed(this, new ExportProcessedEventArgs(rowsProcessed, maxRows, writer.getRowsWritten()));
                        }
                    } else {
                        // Without a writer, rows go to the master queue and progress is reported
                        // after every flush using rowCount.
                        saveCurrentRow();

                        OnExportProcessed(this, new ExportProcessedEventArgs(rowsProcessed, maxRows, rowCount));
                    }

                    currRowPrinted = true;
                }

                // Both queues are cleared even when the pipeline rejected everything, so rejected
                // paths are dropped rather than carried into the next flush.
                writeQueue.Clear();
                filterDataQueue.Clear();
                currRowProcessed = false;
            }
        }

        private bool writeQueuePending() {
            return writeQueue.Count > 0;
        }

        private bool useFilterQueue() {
            return exportDepth == filterDepth;
        }

        private void saveCurrentRow() {
            try {
                if (writeQueue != null) {
                    // The append and the rowCount increase happen together under EXPORTLOCK.
                    // rowCount is the value the traversal passes to validateNumRowConstraint.
                    lock (EXPORTLOCK) {
                        if (useFilterQueue()) {
                            List<Dictionary<Object, Object>[]> tmp = filterDataQueue;
                            masterQueue.AddRange(tmp);
                            rowCount += filterDataQueue.Count;
                        } else {
                            List<Dictionary<Object, Object>[]> tmp = writeQueue;
                            masterQueue.AddRange(tmp);
                            rowCount += writeQueue.Count;
                        }
                    }
                }

            } catch (Exception e) {
                MessageLogger.getInstance().logLine(e.Message, ErrorLevel.FATAL, MessageType.FILE, e);
                Console.WriteLine(e.Message.ToString());
            }
        }

        private void printUserSelectedRow() {
            // Chooses the same queue that tryExport counted: filter snapshots when the depths are
            // equal, export snapshots otherwise.
            if (useFilterQueue()) {
                writer.writeRow(userSelectedColumns, enumDictionary, filterDataQueue);
            } else {
                writer.writeRow(userSelectedColumns, enumDictionary, writeQueue);
            }
        }

        public override bool isPivotExport() {
            return false;
        }
    }
}
