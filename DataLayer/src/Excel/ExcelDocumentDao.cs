/*
 * Finds a worksheet entry by name in a list of OpenXml Sheet elements and pairs it with its
 * relationship id in a SpecificSheet.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;
using System;

namespace DataLayer.Excel
{
    public class ExcelDocumentDao
    {
        public ExcelDocumentDao(string fileName)
        {
        }

        /// <summary>
        /// Returns the first sheet whose name equals key exactly (case-sensitive ordinal
        /// comparison) and whose id has a value. Returns null when nothing matches or the list is
        /// empty.
        /// </summary>
        public static SpecificSheet getSpecificSheet(List<Sheet> sheets, String key)
        {
            SpecificSheet result = null;
            foreach (Sheet currSheet in sheets)
            {
                bool result1 = currSheet.Name.Value.Equals(key);
                bool result2 = currSheet.Id.HasValue;               
                if (result1 && result2)
                {
                    result = new SpecificSheet(currSheet.Id.Value, currSheet);
                    break;
                }
            }
            return result;
        }


    }

    public class SpecificSheet
    {
        public SpecificSheet(String id, Sheet sheet)
        {
            RelationshitpId = id;
            MySheet = sheet;
        }

        public String RelationshitpId { get; set; }
        public Sheet MySheet { get; set; }
    }
}
