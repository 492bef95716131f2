using EnvironmentVariables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DataLayer.UtilityClasses
{
    /// <summary>
    /// Reads a delimited table into rows of strings, keyed by lower-cased column names; "stripped"
    /// names also have spaces removed.
    /// </summary>
    public class LoadDelimitedFile
    {
        private StreamReader file;
        private List<string[]> dataRows = new List<string[]>();
        private Dictionary<string, int> strippedColumnNames = new Dictionary<string, int>();
        private Dictionary<string, int> rawColumnNames = new Dictionary<string, int>();
        private Dictionary<string, int> keyColumns = new Dictionary<string, int>();
        private Boolean header = false;
        private char delimiter;
        private Boolean transpose = false;

        /// <summary>
        /// This constructor will automatically load all columns from the file provided in the StreamReader
        /// </summary>
        /// <param name="file"></param>
        /// <param name="header"></param>
        /// <param name="transpose"></param>
        /// <param name="loadHeaderOnly"></param>
        public LoadDelimitedFile(StreamReader file, char delimiter, Boolean header, Boolean transpose = false, Boolean loadHeaderOnly = false)
        {
            if (file != null)
            {
                this.file = file;
                this.header = header;
                this.transpose = transpose;
                this.delimiter = delimiter;
                // Only readData closes the stream. With loadHeaderOnly set, the caller's reader
                // stays open on the first data line.
                if (!loadHeaderOnly)
                {
                    readData();
                }
                else
                {
                    readHeader();
                }
            }
        }
        /// <summary>
        /// This constructor will load data elements under column names that match those in the userColumnNames parameter. Column names not found are not loaded.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="delimiter"></param>
        /// <param name="userColumnNames"></param>
        /// <param name="loadHeaderOnly"></param>
        public LoadDelimitedFile(StreamReader file, char delimiter, string[] userColumnNames, Boolean loadHeaderOnly = false)
        {
            // This constructor never null-checks file, unlike the one above, so a null reader
            // throws in readHeader.
            this.file = file;
            this.header = true;
            this.transpose = false;
            this.delimiter = delimiter;


            var rawHeaderIndex = readHeader(); //Dictionary<stripped string>, index>

            var userColIdxDict = new Dictionary<string, int>(); //Dictionary<user column name>, index>
            var userColIdxList = new List<int>();

            foreach (var userCol in userColumnNames)
            {
                // A column that is not found maps to index -1 and its cells are left null.
                // Duplicate user names throw in Add.
                userColIdxDict.Add(userCol, Util.findKeyIndex(rawHeaderIndex, userCol));
                userColIdxList.Add(Util.findKeyIndex(rawHeaderIndex, userCol));
            }

            var strippedCnt = 0;
            // The header map is replaced by the user's column order: the first requested name maps
            // to 0 and so on, which matches the positions in each dataRow.
            strippedColumnNames.Clear();
            foreach (var keyValuePair in userColIdxDict)
            {
                strippedColumnNames.Add(keyValuePair.Key.ToLower().Replace(" ", ""), strippedCnt);
                strippedCnt++;
            }

            if (!loadHeaderOnly)
            {
                readData(userColIdxList);
            }
        }

        public void clear()
        {
            dataRows.Clear();
            strippedColumnNames.Clear();
            EnvironmentVariables.Util.FlushFullGC(false, false);
        }

        /// <summary>
        /// Duplicate header names keep the last index. An empty first line leaves both maps empty,
        /// and the line is consumed either way.
        /// </summary>
        private Dictionary<string, int> readHeader()
        {
            var line = file.ReadLine();
            if (line != null && !line.Equals(string.Empty))
            {
                var info = line.Split(delimiter);
                for (var x = 0; x < info.Length; x++)
                    try
                    {
                        strippedColumnNames[info[x].ToLower().Replace(" ", "")] = x;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }

                for (var x = 0; x < info.Length; x++)
                {
                    rawColumnNames[info[x].ToLower()] = x;
                }
            }

            return strippedColumnNames;
        }

        /// <summary>
        /// Every row must have at least as many fields as the largest selected index, or
        /// IndexOutOfRange is thrown. Cells are interned so that repeated values share one string.
        /// </summary>
        private void readData(List<int> columnIndxList)
        {
            while (file.ReadLine() is string line)
            {
                var columnData = line.Split(delimiter);
                var dataRow = new string[columnIndxList.Count];
                var colcnt = 0;
                foreach (var columnIndx in columnIndxList)
                {
                    dataRow[colcnt] = columnIndx < 0 ? null : string.Intern(columnData[columnIndx]);
                    colcnt++;
                }

                dataRows.Add(dataRow);
            }
        }
        /// <summary>
        /// The first line read becomes the header when header is set and the table is not
        /// transposed; header is then cleared so every later line becomes a data row.
        /// </summary>
        private void grabDataRow(string line, ref List<string[]> dataRows)
        {
            if (header && !transpose)
            {
                var info = line.Split(delimiter);
                for (var x = 0; x < info.Length; x++)
                {
                    rawColumnNames[info[x].ToLower()] = x;
                }
                for (var x = 0; x < info.Length; x++)
                {
                    Util.getStrippedString(ref info[x]);
                    strippedColumnNames[info[x]] = x;
                }
                header = false;
            }
            else
            {
                string[] columnData = line.Split(delimiter);
                dataRows.Add(columnData);
            }
        }

        private void readData()
        {
            // Discards any earlier map. Stripped names come from the header line, or from column 0
            // when transposing.
            strippedColumnNames = new Dictionary<string, int>();
            String line;
            while ((line = file.ReadLine()) != null)
            {
                grabDataRow(line, ref dataRows);
            }
            if (transpose)
            {
                transposeData();
            }
            file.Close();
        }

        /// <summary>
        /// Turns each column into a row. With a header, column 0 holds the names: row index y maps
        /// each name and the column is dropped. Example: 3 rows by 4 fields become 3 rows of 3
        /// values. This needs at least one row and rows of equal length.
        /// </summary>
        private void transposeData()
        {
            var transposed = new List<string[]>();
            for (var x = 0; x < dataRows[0].Length; x++)
            {
                var transposedColumn = new string[dataRows.Count()];
                for (var y = 0; y < dataRows.Count; y++)
                {
                    var r = dataRows[y];
                    if (header && x == 0)
                    {
                        Util.getStrippedString(ref r[x]);
                        strippedColumnNames[r[x]] = y;
                    }
                    else
                    {

                        transposedColumn[y] = dataRows[y][x];
                    }
                }
                if ((x > 0 || !header))
                {
                    transposed.Add(transposedColumn);
                }

            }
            dataRows.Clear();
            dataRows.AddRange(transposed);
        }


        public Dictionary<string, int> getStrippedColumnNames()
        {
            return strippedColumnNames;
        }

        public Dictionary<string, int> getColumnNames()
        {
            return rawColumnNames;
        }

        public List<string[]> getRowData()
        {
            return dataRows;
        }

    }

    public static class Util
    {

        /// <summary>
        /// This function will attempt to retrieve the column index value from a Dictionary of header names to indices.
        /// The header string will be stripped of whitespace and turned to lower case for a more concrete search.
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int findKeyIndex(Dictionary<string, int> dict, string key)
        {
            int xx = -1;
            // A missing key returns -1.
            if (!dict.TryGetValue(key.ToLower().Replace(" ", ""), out xx))
                xx = -1;
            return (xx);
        }

        /// <summary>
        /// This function will attempt to retrieve the column index value from a Dictionary of header names to indices.
        /// The header string will be stripped of whitespace and turned to lower case for a more concrete search.
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="keys"></param>
        /// <param name="removeWhiteSpace"></param>
        /// <returns></returns>
        public static int findKeyIndex(Dictionary<string, int> dict, string[] keys, Boolean removeWhiteSpace = true)
        {
            int xx = -1;
            foreach (var k in keys)
            {
                var key = k;
                if (removeWhiteSpace)
                {
                    key = key.Replace(" ", "");
                }
                if (dict != null && (dict.TryGetValue(key.ToLower(),out xx)))
                {
                    return xx;
                }
            }
            return -1;
        }

        /// <summary>
        /// This function will attempt to retrieve the column index value from a Dictionary of header names to indices.
        /// The header string will be trimmed and turned to lower case for a more concrete search.
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="keys"></param>
        /// <param name="removeWhiteSpace"></param>
        /// <returns></returns>
        public static int findPpilotKeyIndex(Dictionary<string, int> dict, string[] keys, Boolean removeWhiteSpace = true)
        {
            int xx = -1;
            foreach (var k in keys)
            {
                var key = k;
                if (removeWhiteSpace)
                {
                    key = key.Trim();
                }
                if (dict != null && (dict.TryGetValue(key.ToLower(), out xx)))
                {
                    return xx;
                }
            }
            return -1;
        }

        /// <summary>
        /// This function will retrieve the column index value from a Dictionary of header names to indices where the header string contains the partialKey provided.
        /// The header string will be stripped of whitespace and turned to lower case for a more concrete search.
        /// 
        /// NOTE: This function will only work if the separator between the column name and the partialKey is a single character.
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="partialKey"></param>
        /// <returns></returns>
        public static Dictionary<string, int> findPartialKeyIndices(Dictionary<string, int> dict, string partialKey)
        {
            // Maps the prefix of each matching name to its position in key enumeration order, not
            // to its stored column index. Example: "intensity_a" with key "a" gives "intensity". A
            // match shorter than key plus one character throws.
            var useKeys = dict.Keys.ToArray();
            partialKey = partialKey.ToLower();
            var partialKeys = new Dictionary<string, int>();
            for (var x = 0; x < useKeys.Length; x++)
            {
                if (useKeys[x].Contains(partialKey))
                {
                    partialKeys[useKeys[x].Substring(0, useKeys[x].Length - (partialKey.Length + 1))] = x;
                }
            }
            return partialKeys;
        }

        public static void getStrippedString(ref string rawString)
        {
            if (rawString != null)
                rawString = rawString.ToLower().Replace(" ", "");
        }

    }

}
