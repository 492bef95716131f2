/*
 * Writes exported rows into a kit file through a VersionableKitFileWriter opened at the temporary
 * kit destination from the export parameters. The constructor opens the writer with six fixed
 * column keys and stores metadata, including a text summary of the active filters and advanced
 * processes. writeHeader and writeRow then emit separator-joined lines, and closeDataFile flushes
 * and closes the writer. Column positions come from enumDictionary, whose indexes are read as
 * EnumMTFKeys values when the header is built.
 */
using EnvironmentVariables;
using KitFilePackageManagement;
using KitFilePackageManagement.FileFormatVersions;
using ProteomicsTools.Data;
using ProteomicsTools.Data.TransitionMeasurement;
using ReportableInterface;
using ReportableInterface.Export;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ReportManager.GUIElements.Export
{
    public class KitWriteStrategy : AbstractWriter
    {
        /// <summary>
        /// Opened in the constructor and used by every write; writeHeader and writeRow skip their
        /// work if it is null, but closeDataFile does not check.
        /// </summary>
        private VersionableKitFileWriter kitWriter;

        /// <summary>
        /// Constructor for writing out a Spectrum Library
        /// </summary>
        /// <param name="exportParams">Export parameters holding the destination path for the Library</param>
        /// <param name="kitInfo">KitAttribute information that describes the Library</param>
        /// <param name="metaInfo">KitInfo that describes the specific survey used to make the Library</param>
        public KitWriteStrategy(IFlatFileExportParameters exportParams, KitAttribute kitInfo, Dictionary<string, string> metaInfo, Dictionary<string, UserSelectedFilter> userSelectedFilters, Dictionary<string, UserSelectedInitializer> userSelectedInitializers, List<IReportableProcess> advancedFilters)
        {
            this.exportParams = exportParams;
            Valid = true;
            // The kit columns are fixed to these six keys whatever columns the schema selects.
            kitWriter = KitFileManager.getKitFileWriter(exportParams.TemporaryKitFileDestination, new string[] {
                EnumMTFKeys.PEPTIDES.ToString(), EnumMTFKeys.PRECURSORMZ.ToString(), EnumMTFKeys.PRODUCTMZ.ToString(), EnumMTFKeys.LIBRARYINTENSITY.ToString(), EnumMTFKeys.RETENTIONTIMENORMALIZED.ToString(), EnumMTFKeys.PROTEIN.ToString() });

            Dictionary<String, String> tmpDictionary = new Dictionary<string, string>();

            // The kit is marked read-only when kitInfo is not Editable.
            tmpDictionary[KitFileManager.READONLY] = kitInfo.Editable ? "FALSE" : "TRUE";
            tmpDictionary[KitFileManager.NAME] = kitInfo.DisplayName;
            tmpDictionary[KitFileManager.STATUS] = "NEW";
            tmpDictionary[KitFileManager.DATE] = Util.getTimeStampString();
            tmpDictionary[KitFileManager.METHODTYPE] = kitInfo.MethodType;
            tmpDictionary[KitFileManager.TYPE] = kitInfo.AssayType;
            tmpDictionary[KitFileManager.EXPORTVERSION] = kitInfo.ExportVersion.ToString();
            tmpDictionary[SpectralLibraryExtension.GENESISOPTIONS] = getUserSelectedFilterSummaryString(userSelectedFilters, userSelectedInitializers, advancedFilters);
            // Because this assignment comes after the one from kitInfo.AssayType, the stored TYPE
            // is the Kit value.
            tmpDictionary[KitFileManager.TYPE] = AssayTypes.Kit.ToString();

            // Copied last, so any metaInfo key overrides the same key set above.
            foreach (KeyValuePair<String, String> keyValPair in metaInfo)
            {
                tmpDictionary[keyValPair.Key] = keyValPair.Value;
            }

            kitWriter.SetMeta(tmpDictionary);
        }

        /// <summary>
        /// Builds one string from the active filters followed by the active advanced processes.
        /// Each entry is its name plus its parameters, joined by the minor separator, and entries
        /// are joined by the major separator. A filter "F" with parameters 1 and "" followed by a
        /// process labelled "P" with parameter 2 gives F, minor, 1, major, P, minor, 2. Returns an
        /// empty string if nothing is active.
        /// </summary>
        public string getUserSelectedFilterSummaryString(Dictionary<string, UserSelectedFilter> userSelectedFilters, 
            Dictionary<string, UserSelectedInitializer> userSelectedInitializers, List<IReportableProcess> advancedFilters)
        {
            string retStr = "";
            
            foreach(KeyValuePair<string, UserSelectedFilter> procKeyPair in userSelectedFilters)
            {
                if(procKeyPair.Value.Active)
                {
                    string s = procKeyPair.Key;

                    // UserSelectedFilter
                    foreach(object o in (List<object>)(procKeyPair.Value.Parameters))
                    {
                        // Filter parameters skip both null and empty strings; process parameters
                        // further down skip only null.
                        if(o != null && !o.Equals(""))
                        {
                            s += SpectralLibraryExtension.GENESISOPTIONSMINORSEPARATOR + o.ToString();
                        }
                    }

                    // The major separator goes only between entries, never before the first one.
                    if(retStr.Equals(""))
                    {
                        retStr = s;
                    }else
                    {
                        retStr += SpectralLibraryExtension.GENESISOPTIONSMAJORSEPARATOR + s;
                    }
                }                
            }

            foreach (IReportableProcess rP in advancedFilters)
            {
                if (rP.Active)
                {
                    string s = rP.getProcessLabel();

                    foreach (object o in (List<object>)rP.getParameters())
                    {
                        if (o != null)
                        {
                            s += SpectralLibraryExtension.GENESISOPTIONSMINORSEPARATOR + o.ToString();
                        }
                    }

                    if (retStr.Equals(""))
                    {
                        retStr = s;
                    }
                    else
                    {
                        retStr += SpectralLibraryExtension.GENESISOPTIONSMAJORSEPARATOR + s;
                    }
                }
            }

            return retStr;
        }

        /// <summary>
        /// Each element of currentRowStack is a stack of dictionaries making up one line; a column
        /// takes its value from the first layer, front to back, that holds it.
        /// </summary>
        public override void writeRow(Dictionary<string, UserSelectedColumn> userSelectedColumns, Dictionary<string, int> enumDictionary, List<Dictionary<object, object>[]> currentRowStack)
        {
            if (kitWriter != null)
            {                
                foreach (Dictionary<Object, Object>[] rowTList in currentRowStack)
                {
                    string separator = "";
                    StringBuilder rowResult = new StringBuilder();

                    foreach (KeyValuePair<string, UserSelectedColumn> rowCell in userSelectedColumns)
                    {
                        string cellValue = Double.NaN.ToString();
                        // A column found in no layer, or whose index is missing or negative, adds
                        // neither text nor separator, so later cells move left in the line.
                        for (int rowP = 0; rowP < rowTList.Length; rowP++)
                        {
                            Object columnVal = null;
                            if (rowTList[rowP].TryGetValue(rowCell.Key, out columnVal) && enumDictionary.ContainsKey(rowCell.Key) && enumDictionary[rowCell.Key] >= 0)
                            {
                                cellValue = validateCellValue(columnVal.ToString());
                                rowResult.Append(separator + cellValue);
                                // The separator is set only after the first written cell, so a
                                // line never starts with one. Cells "A" and "B" with a comma
                                // separator give "A,B".
                                separator = exportParams.getSeparator();
                                break;
                            }                           
                        }
                    }

                    if (rowResult != null)
                    {
                        // A line is counted and written for every element of the stack, even when
                        // no cell matched and the line is empty.
                        ++linesPrinted;
                        kitWriter.WriteLine(rowResult.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Header names come from the column indexes, not from the selected column keys.
        /// </summary>
        public override void writeHeader(Dictionary<string, UserSelectedColumn> userSelectedColumns, Dictionary<string, int> enumDictionary)
        {
            if (kitWriter != null)
            {
                string headerRow = string.Empty;
                
                foreach(KeyValuePair<string, UserSelectedColumn> header in userSelectedColumns)
                {
                    int colIndex;
                    if (enumDictionary.TryGetValue(header.Key, out colIndex) && colIndex >= 0)
                    {
                        // The index is cast to EnumMTFKeys, so it must line up with that enum's
                        // values for the name to be one of its members.
                        string colName = ((EnumMTFKeys)colIndex).ToString();

                        if (headerRow.Equals(string.Empty))
                        {
                            headerRow = colName;
                        }
                        else
                        {
                            headerRow = headerRow + exportParams.getSeparator() + colName;
                        }
                    }
                }

                // No header line is written when no column has a valid index.
                if (!headerRow.Equals(string.Empty))
                {
                    kitWriter.WriteLine(headerRow);
                }
            }
        }

        public override void writeSummary(Dictionary<string, UserSelectedFilter> userSelectedFilters, List<IReportableProcess> advancedFilters)
        {
            // DO NOT IMPLMENT THIS METHOD
        }

        /// <summary>
        /// Counts written data lines; the header line is not included.
        /// </summary>
        public override int getRowsWritten()
        {
            return linesPrinted;
        }

        public override bool supportsSummary()
        {
            return false;
        }

        public override void closeDataFile()
        {
            // Flushes before closing so buffered lines reach the file.
            kitWriter.Flush();
            kitWriter.Close(); 
        }
    }
}
