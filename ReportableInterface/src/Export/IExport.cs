using System;
using System.Collections.Generic;
using System.ComponentModel;
using CustomDataStructures;

namespace ReportableInterface.Export
{
    /// <summary>
    /// A report export: walks the data tree and hands the rows to a write strategy, or keeps them
    /// for the preview grid when there is none.
    /// </summary>
    public interface IExport
    {
        event ExportProcessedHandler ExportProcessed;
        event EntryProcessHandler EntryProcessed;
        event EntryProcessHandler EntryProcessing;
        event EntryProcessHandler BeginInitializeEntry;
        event EntryProcessHandler EndInitializeEntry;

        void initExport(BackgroundWorker worker = null);

        void doExport(BackgroundWorker worker = null);

        void abortExport();

        Boolean isPivotExport();

        Int32 getExportDepth();

        List<String> getPivotIds();

        List<BindableDictionary> getExport(int requestedDepth);
    }
}
