/*
 * Writes exported rows as delimited text to a data file and a filter summary to a separate file.
 * Both writers are opened in the constructor, and only when both destinations pass the resource
 * check. Callers write the header, then rows in one or more batches, then close the data file.
 * writeSummary reports getRowsWritten, so it belongs after the rows. The inherited linesPrinted
 * counter links writeRow to the summary. IO errors are caught, printed to the console and in most
 * methods also logged, so they never reach the caller.
 */
using EnvironmentVariables;
using MessageLoggerNS;
using ReportableInterface;
using ReportableInterface.Export;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ReportManager.GUIElements.Export
{
    /// <summary>
    /// Writes delimited rows to the data file and, separately, a text summary of the filters used.
    /// </summary>
    public class FlatFileWriteStrategy : AbstractWriter
    {
        /// <summary>
        /// Cleared only when appending to a data file that already exists, so a second header never
        /// lands in the middle of earlier data.
        /// </summary>
        private bool doWriteHeader = true;
        /// <summary>
        /// Null when the destinations failed the check or after closeDataFile; every method tests
        /// for null before use.
        /// </summary>
        private StreamWriter dataFileStream;
        private StreamWriter summaryFileStream;

        /// <summary>
        /// With a null exportParams nothing is opened and both writers stay null. Valid is then
        /// left as the base constructor set it.
        /// </summary>
        public FlatFileWriteStrategy(IFlatFileExportParameters exportParams, bool doAppend)
            : base()
        {
            if (exportParams != null)
            {
                this.exportParams = exportParams;

                string datFile = exportParams.getDatFileDestination();
                string summaryFile = exportParams.getSummaryFileDestination();

                // Stays false, and both writers stay null, unless both destinations pass the
                // resource check; every write then does nothing.
                Valid = false;

                // if we are appending we need to check if the .dat file exists and if so we try to write to it.
                if (doAppend && File.Exists(datFile))
                {
                    // This is decided before the resource check, but it only matters once the
                    // writers are opened below.
                    doWriteHeader = false;
                }

                // Both checks must pass. If the data path passes but the summary path fails,
                // neither file is opened.
                if (FileUtil.checkResource(datFile, false) && FileUtil.checkResource(summaryFile, false))
                {
                    Valid = true;
                    // With doAppend false, an existing data file is truncated rather than
                    // extended.
                    dataFileStream = new StreamWriter(datFile, doAppend);
                    // The summary is always overwritten, even when the data file is appended to.
                    summaryFileStream = new StreamWriter(summaryFile, false);
                }
            }
        }

        public override void writeHeader(Dictionary<string, UserSelectedColumn> userSelectedColumns, Dictionary<string, int> enumDictionary)
        {
            if (dataFileStream != null && doWriteHeader)
            {
                try
                {
                    string headerRow = string.Empty;

                    foreach (KeyValuePair<string, UserSelectedColumn> userSelCol in userSelectedColumns)
                    {
                        // An empty headerRow is taken to mean no column has been added yet. For
                        // example, headers "" and "B" give "B" with no leading separator.
                        if (headerRow.Equals(string.Empty))
                        {
                            headerRow = userSelCol.Value.Header;
                        }
                        else
                        {
                            headerRow = headerRow + exportParams.getSeparator() + userSelCol.Value.Header;
                        }
                    }

                    // With no selected columns no header line is written at all, not even a blank
                    // one.
                    if (!headerRow.Equals(string.Empty))
                    {
                        dataFileStream.WriteLine(headerRow);
                    }
                }
                catch (IOException e)
                {
                    // Header failures are logged at ERROR level, while row and close failures
                    // below use INFO.
                    MessageLogger.getInstance().logLine(e.Message, ErrorLevel.ERROR, MessageType.DEBUG, e, -1);
                    Console.WriteLine(e.Message);
                }    
            }
        }

        public override void writeSummary(Dictionary<string, UserSelectedFilter> userSelectedFilters, List<IReportableProcess> advancedFilters)
        {
            try
            {
                if (summaryFileStream != null)
                {
                    // The row count is the number of lines written by this writer, so in append
                    // mode it leaves out earlier rows.
                    summaryFileStream.WriteLine("Export summary");
                    summaryFileStream.WriteLine();
                    summaryFileStream.WriteLine("Number of rows: " + getRowsWritten());
                    summaryFileStream.WriteLine("Filters used:");

                    // processNum runs on across both lists. For example, two active filters
                    // followed by one active advanced filter are numbered 1, 2 and 3. argNum
                    // restarts at zero for each process.
                    int processNum = 0;
                    int argNum = 0;
                    if (userSelectedFilters != null)
                    {
                        foreach (KeyValuePair<string, UserSelectedFilter> procKeyPair in userSelectedFilters)
                        {
                            // Inactive filters are skipped and use up no number, so the numbering
                            // stays consecutive.
                            if (procKeyPair.Value.Active)
                            {
                                processNum++;
                                summaryFileStream.WriteLine("\t" + processNum + ". " + procKeyPair.Key);
                                argNum = 0;
                                // Null saved parameters are skipped, as are null
                                // advanced-filter parameters below.
                                foreach (object o in (List<object>)procKeyPair.Value.Parameters)
                                {
                                    if (o != null)
                                    {
                                        argNum++;
                                        // argNum counts only non-null parameters. Saved parameters
                                        // a, null, b are therefore listed as parameter 1 and
                                        // parameter 2.
                                        summaryFileStream.WriteLine("\t\tparameter " + argNum + ": " + o.ToString());
                                    }
                                }
                            }
                        }
                    }

                    if (advancedFilters != null)
                    {
                        foreach (IReportableProcess rP in advancedFilters)
                        {
                            if (rP.Active)
                            {
                                processNum++;

                                summaryFileStream.WriteLine("\t" + processNum + ". " + rP.getProcessLabel());
                                argNum = 0;
                                foreach (object o in (List<object>)rP.getParameters())
                                {
                                    if (o == null) continue;
                                    argNum++;
                                    summaryFileStream.WriteLine("\t\tparameter " + argNum + ": " + o.ToString());
                                }
                            }
                        }
                    }

                    // The summary file is closed as soon as it is written, so a second call to
                    // writeSummary writes nothing.
                    summaryFileStream.Flush();
                    summaryFileStream.Close();
                    // Nulling the writer makes any later call and closeSummaryFile do nothing.
                    summaryFileStream = null;
                }
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public override void writeRow(Dictionary<string, UserSelectedColumn> userSelectedColumns, Dictionary<string, int> enumDictionary, List<Dictionary<object, object>[]> rowDictionaryList)
        {
            // data.dat rows
            if (dataFileStream != null)
            {
                try
                {
                    foreach (Dictionary<Object, Object>[] rowDict in rowDictionaryList)
                    {
                        // Reset for each row, so there is no separator before the first field.
                        // With the separator "," the cells a, b, c become "a,b,c".
                        string separator = "";
                        StringBuilder rowResult = new StringBuilder();

                        foreach (KeyValuePair<string, UserSelectedColumn> rowCell in userSelectedColumns)
                        {
                            // A column found in no layer is written as the NaN text, so every row
                            // has the same number of fields as the header.
                            string cellValue = Double.NaN.ToString();
                            // Layers are searched from first to last, so an earlier layer wins;
                            // this is the opposite order from DBWriteStrategy.
                            for (int rowP = 0; rowP < rowDict.Length; rowP++)
                            {
                                // TryGetValue both tests for the column key and fetches its value.
                                // The value is used only when the key is found.
                                Object whoCares = null;
                                
                                if (rowDict[rowP].TryGetValue(rowCell.Key, out whoCares))
                                {                                                        
                                    cellValue = validateCellValue(whoCares.ToString());
                                    break;
                                }
                            }
                                                    
                            rowResult.Append(separator + cellValue);
                            // The separator is fetched again for each cell, so it always matches
                            // the one used in writeHeader.
                            separator = exportParams.getSeparator();
                        }
                        if (rowResult != null && dataFileStream != null)
                        {
                            // The count rises before WriteLine runs, so a line whose write throws
                            // is still counted in the summary.
                            ++linesPrinted;
                            dataFileStream.WriteLine(rowResult.ToString());

                            // Flushes every 1000 lines, for example after lines 1000 and 2000,
                            // limiting how much output is held unwritten in the buffer.
                            if (linesPrinted % 1000 == 0)
                            {
                                dataFileStream.Flush();
                            }
                        }
                    }
                }
                catch (IOException e)
                {
                    // An IOException ends the rest of this batch, but the writer stays open, so
                    // later writeRow calls keep writing.
                    Console.WriteLine(e.Message);
                    MessageLogger.getInstance().logLine(e.Message, ErrorLevel.INFO, MessageType.DEBUG, e, -1);
                }
            }
        }

        public override int getRowsWritten()
        {
            // Counts only rows written through this instance. Rows already in a file that was
            // appended to are not included.
            return linesPrinted;
        }

        public override void closeDataFile()
        {
            try
            {
                if (dataFileStream != null)
                {
                    // Flushing first pushes out any rows written since the last 1000-line flush.
                    // Setting the writer to null makes repeated calls do nothing.
                    dataFileStream.Flush();
                    dataFileStream.Close();
                    dataFileStream = null;
                }
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message);
                MessageLogger.getInstance().logLine(e.Message, ErrorLevel.INFO, MessageType.DEBUG, e, -1);
            }
        }

        /// <summary>
        /// This only has work to do when writeSummary never ran, because writeSummary already
        /// closes the file and sets the writer to null.
        /// </summary>
        public override void closeSummaryFile()
        {
            try
            {
                if (summaryFileStream != null)
                {
                    summaryFileStream.Flush();
                    summaryFileStream.Close();
                    summaryFileStream = null;
                }
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message);
                MessageLogger.getInstance().logLine(e.Message, ErrorLevel.INFO, MessageType.DEBUG, e, -1);
            }
        }

        public override bool supportsSummary()
        {
            // True here, unlike the database and kit writers, because this writer produces a
            // separate summary file.
            return true;
        }
    }
}
