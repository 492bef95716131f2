/*
 * Collects exported rows in memory as maps from column index to cell text and writes each one to a
 * ReadWriteObjectStream, which a consumer obtains through getStreamObject. setNumTotalRows passes
 * the expected row count to the stream, and closeDataFile closes it. Header and summary calls do
 * nothing, and supportsSummary reports false.
 */
using CustomDataStructures;
using EnvironmentVariables;
using MessageLoggerNS;
using ReportableInterface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReportManager.GUIElements.Export
{
    public class DBWriteStrategy : AbstractWriter
    {
        /// <summary>
        /// Counts the row maps written to the stream; getRowsWritten returns it.
        /// </summary>
        private int rowsCommitted;
        private ReadWriteObjectStream<Dictionary<int, string>> streamObject; 

        public DBWriteStrategy() : base()
        {
            Valid = true;
            streamObject = new ReadWriteObjectStream<Dictionary<int, string>>();
        }

        public override ReadWriteObjectStream<Dictionary<int, string>> getStreamObject()
        {
            return streamObject;
        }

        /// <summary>
        /// Stores the count on the stream as expectedTotalItemCount; nothing here checks it against
        /// the rows actually written.
        /// </summary>
        public override void setNumTotalRows(int n)
        {
            streamObject.expectedTotalItemCount = n;
        }

        /// <summary>
        /// Each element of rowStackList is a stack of dictionaries that together make one output
        /// row.
        /// </summary>
        public override void writeRow(Dictionary<string, UserSelectedColumn> userSelectedColumns, Dictionary<string, int> enumDictionary, List<Dictionary<object, object>[]> rowStackList)
        {
            foreach (Dictionary<object, object>[] currentRowStack in rowStackList)
            {
                Dictionary<int, string> currentRow = new Dictionary<int, string>();

                foreach (KeyValuePair<string, UserSelectedColumn> selCol in userSelectedColumns)
                {
                    string cellValue = Double.NaN.ToString();
                    // The stack is searched from its last dictionary back to its first, so a later
                    // layer's value wins over an earlier one's for the same column.
                    foreach (Dictionary<object, object> dict in Enumerable.Reverse(currentRowStack))
                    {
                        if (dict.ContainsKey(selCol.Key) && enumDictionary.ContainsKey(selCol.Key))
                        {
                            cellValue = validateCellValue(dict[selCol.Key].ToString());
                            int colIndex = enumDictionary[selCol.Key];

                            // A negative index leaves the column out of the row; a column found in
                            // no layer is also left out, so a row can have fewer entries than
                            // there are selected columns.
                            if (colIndex < 0)
                            {
                                // if we have bad indices, don't write out the entry here. 
                                break;
                            }

                            // Dictionary.Add throws if two selected columns map to the same index.
                            currentRow.Add(colIndex, cellValue);
                            break;
                        }
                    }                    
                }

                if (currentRow != null)
                {
                    streamObject.Write(currentRow);
                    rowsCommitted++;
                }
            }
        }

        public override void writeHeader(Dictionary<string, UserSelectedColumn> userSelectedColumns, Dictionary<string, int> enumDictionary)
        {
        }

        public override int getRowsWritten()
        {
            return rowsCommitted;
        }

        public override void closeDataFile()
        {
            streamObject.Close();
        }

        public override String validateCellValue(String value)
        {
            return value;
        }

        public override void writeSummary(Dictionary<string, UserSelectedFilter> userSelectedFilters, List<IReportableProcess> advancedFilters)
        {
        }

        public override bool supportsSummary()
        {
            return false;
        }
    }
}
