using System;
using System.Collections.Generic;
using CustomDataStructures;
using ReportableInterface;

namespace ReportManager.GUIElements.Export
{
    /// <summary>
    /// Where exported rows go: a flat file, a kit file or a stream for the database.
    /// </summary>
    public interface IWriteStrategy
    {
        Boolean Valid { get; }

        void setNumTotalRows(Int32 n);

        void writeHeader(Dictionary<String, UserSelectedColumn> userSelectedColumns, Dictionary<String, Int32> enumDictionary);

        void writeRow(Dictionary<String, UserSelectedColumn> userSelectedColumns, Dictionary<String, Int32> enumDictionary, List<Dictionary<Object, Object>[]> currentRowStack);

        Boolean supportsSummary();

        void writeSummary(Dictionary<String, UserSelectedFilter> userSelectedFilters, List<IReportableProcess> advancedFilters);

        Int32 getRowsWritten();

        void closeDataFile();

        void closeSummaryFile();

        /// <summary>
        /// Deletes what was written, after a cancelled export.
        /// </summary>
        void clean();

        ReadWriteObjectStream<Dictionary<Int32, String>> getStreamObject();
    }
}
