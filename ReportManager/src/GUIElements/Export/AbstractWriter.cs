/*
 * Supplies the shared base for writers: subclasses define row, header and summary output, row
 * counting and file closing, and the base deletes output files on clean and applies CSV-style
 * quoting to cells. exportParams supplies file paths and the separator, so it must be set before
 * clean or validateCellValue does useful work.
 */
using CustomDataStructures;
using EnvironmentVariables;
using ReportableInterface;
using ReportableInterface.Export;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReportManager.GUIElements.Export
{
    public abstract class AbstractWriter : IWriteStrategy
    {
        public Boolean Valid { get; set; }
        public IFlatFileExportParameters exportParams;
        public Int32 linesPrinted;

        public abstract void writeRow(Dictionary<String, UserSelectedColumn> userSelectedColumns, Dictionary<String, Int32> enumDictionary, List<Dictionary<Object, Object>[]> currentRowStack);
        public abstract void writeHeader(Dictionary<String, UserSelectedColumn> userSelectedColumns, Dictionary<String, Int32> enumDictionary);
        public abstract void writeSummary(Dictionary<String, UserSelectedFilter> userSelectedFilters, List<IReportableProcess> advancedFilters);
        public abstract Int32 getRowsWritten();
        public abstract Boolean supportsSummary();
        public abstract void closeDataFile();
        public virtual void closeSummaryFile() { }

        /// <summary>
        /// Does nothing without parameters; otherwise it deletes the data and summary files
        /// whenever checkResource reports them present.
        /// </summary>
        public void clean()
        {
            if (exportParams != null) 
            {
                String datFilePath = exportParams.getDatFileDestination();
                String summaryFilePath = exportParams.getSummaryFileDestination();

                if (FileUtil.checkResource(datFilePath, false)) FileUtil.Delete(datFilePath);

                if (FileUtil.checkResource(summaryFilePath, false)) FileUtil.Delete(summaryFilePath);
            }
        }

        /// <summary>
        /// Wraps a cell in quotes and doubles inner quotes when it holds a quote or the separator;
        /// with separator ",", a"b becomes "a""b" and a,b becomes "a,b".
        /// </summary>
        public virtual String validateCellValue(String s)
        {
            if (s.Contains("\"") || s.Contains(exportParams.getSeparator()))
            {
                s = '\"' + s.Replace("\"", "\"\"") + '\"';
            }
            return s;
        }

        /// <summary>
        /// Returns null by default, meaning no object stream.
        /// </summary>
        public virtual ReadWriteObjectStream<Dictionary<Int32, String>> getStreamObject() { return null; }

        /// <summary>
        /// Default ignores the row total; writers that report progress override it.
        /// </summary>
        public virtual void setNumTotalRows(Int32 n) { }

  
    }
}
