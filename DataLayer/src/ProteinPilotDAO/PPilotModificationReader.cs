/*
 * Reads a spreadsheet of modification definitions and turns its catalog sheet into
 * ModificationObject entries keyed by name and position. loadModifications streams the rows of the
 * sheet named "Modification Catalog Table" with the OpenXML reader. It maps each cell to a header
 * column by its column letters and picks the name, site, position, composition and neutral-loss
 * columns out of the header. Rows that share a name and position collapse into one
 * ModificationObject that collects every site, and parseComposition splits composition text into
 * an added and a subtracted formula. Results accumulate in modDictionary, which is never cleared,
 * so a second call on the same instance adds sites to the objects from the first call.
 */
using DataLayer.UtilityClasses;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;
using System.Collections.Generic;

using System.Linq;
using System.Text.RegularExpressions;

namespace DataLayer.ProteinPilotDAO {
    public class PPilotModificationReader {

        private string modPath;
        /// <summary>
        /// Keyed by "name@position"; lives for the whole instance and is handed back as a list at
        /// the end of loadModifications.
        /// </summary>
        private Dictionary<String, ModificationObject> modDictionary = new Dictionary<string, ModificationObject>();
        /// <summary>
        /// Takes the first run of letters, so a cell reference such as "AB12" yields "AB"; used to
        /// line up data cells with header cells by column.
        /// </summary>
        private Regex regex = new Regex(@"[A-Za-z]+", RegexOptions.Compiled);
        /// <summary>
        /// Only stores the path; the file is first opened in loadModifications.
        /// </summary>
        public PPilotModificationReader(string modFilePath) {
            modPath = modFilePath;
        }

        /// <summary>
        /// Returns an empty string when the reference contains no letters.
        /// </summary>
        private string getColumnReferenceLetter(string referenceString) {

            var match = regex.Match(referenceString);
            return match.Value;


        }

        // load modifications from the ProteinPilot Modification D
        public List<ModificationObject> loadModifications() {

            // Opened read-only; the using block disposes the package even when the inner catch
            // swallows an error.
            using (var spreadsheetDocument = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(modPath, false)) {

                // Column positions stay -1 until the header row is read, and each field read below
                // is skipped while its index is negative.
                int nameIndex = -1;
                int siteIndex = -1;
                int positionIndex = -1;
                int neutralLossIndex = -1;
                int ptmIndex = -1;

                try {
                    // Retrieve the relevant sheet by its name
                    DocumentFormat.OpenXml.Packaging.WorkbookPart workbookPart = spreadsheetDocument.WorkbookPart;
                    var sheets = workbookPart.Workbook.Sheets;
                    var sheetList = workbookPart.Workbook.Sheets.Elements<DocumentFormat.OpenXml.Spreadsheet.Sheet>().ToList();

                    var catalogString = "Modification Catalog Table";
                    // The Sheet entry is found by name, and its relationship id is then matched
                    // against each worksheet part below, since the parts themselves carry no sheet
                    // name.
                    var catalogSheet = Excel.ExcelDocumentDao.getSpecificSheet(sheetList, catalogString);

                    var worksheetParts = workbookPart.WorksheetParts.ToList();
                    worksheetParts.Reverse();   // the worksheets are out of order in the workbook. This seems to work, but I'm not happy about it
                    foreach (var worksheetPart in worksheetParts) {

                        var worksheetId = workbookPart.GetIdOfPart(worksheetPart);

                        if (worksheetId.Equals(catalogSheet.RelationshitpId)) {

                            var reader = DocumentFormat.OpenXml.OpenXmlReader.Create(worksheetPart);
                            // Cells of shared-string type hold an index into this list rather than
                            // their text.
                            var sharedStringItems = workbookPart.SharedStringTablePart.SharedStringTable.Elements<DocumentFormat.OpenXml.Spreadsheet.SharedStringItem>().ToList();

                            // Both the first and second rows fill headerIndices and
                            // indexColumnName, the second overwriting equal keys, but only the
                            // second triggers the column lookup; every later row is data.
                            bool isHeader = true;
                            bool firstLine = true;
                            var headerIndices = new Dictionary<String, int>(); // Maintains the order from the first row.
                            // Maps a column letter such as "C" to the header position of that
                            // column, so data rows whose blank cells are left out of the XML still
                            // land in the right slot.
                            var indexColumnName = new Dictionary<string, int>();

                            while (reader.Read()) {

                                if (reader.ElementType == typeof(DocumentFormat.OpenXml.Spreadsheet.Row)) {

                                    var content = new List<string>();

                                    // Data rows start as a list of empty strings, one per header
                                    // key, so columns without a cell read as empty.
                                    if (!isHeader) {
                                        for (int i = 0; i < headerIndices.Keys.Count; i++) {
                                            content.Add(string.Empty);
                                        }
                                    }

                                    var row = (DocumentFormat.OpenXml.Spreadsheet.Row)(reader.LoadCurrentElement());

                                    // Counts cells in the order they appear in the row, so a
                                    // header position is the cell's place among present cells, not
                                    // its column letter.
                                    var columnIndex = 0;
                                    if (row.HasChildren) {

                                        var cells = row.ChildElements;

                                        foreach (var curChild in cells) {
                                            var curCell = (DocumentFormat.OpenXml.Spreadsheet.Cell)curChild;
                                            string curText = null;

                                            // if the column is a string type ...
                                            if (curCell.DataType != null && curCell.DataType == DocumentFormat.OpenXml.Spreadsheet.CellValues.SharedString) {
                                                var curItem = sharedStringItems.ElementAt(int.Parse(curCell.CellValue.InnerText));
                                                // An item with a direct Text child gives that text;
                                                // rich text made of several runs has none and falls
                                                // back to InnerText, which joins the runs.
                                                curText = curItem.Text != null ? curItem.Text.Text : curItem.InnerText;

                                                if (isHeader) {
                                                    // Header names are stored lower-cased.
                                                    headerIndices[curText.ToLower()] = columnIndex;
                                                    indexColumnName[getColumnReferenceLetter(curCell.CellReference)] = columnIndex;
                                                }  else {
                                                    content[indexColumnName[getColumnReferenceLetter(curCell.CellReference)]] = curText;
                                                }

                                            } else if (curCell.CellValue != null && !isHeader) {
                                                // Non-shared cells, such as numbers, keep their raw
                                                // stored value; in header rows they are ignored but
                                                // still advance columnIndex.
                                                curText = curCell.CellValue.InnerText;

                                                content[indexColumnName[getColumnReferenceLetter(curCell.CellReference)]] = curText;
                                            }
                                            columnIndex++;
                                        }


                                    }

                                    if (firstLine) { // skip first line
                                        firstLine = false;
                                        continue;
                                    }

                                    if (isHeader) {
                                        // The code treats a negative result as a missing column,
                                        // and the matching field then keeps its default below.
                                        nameIndex = Util.findPpilotKeyIndex(headerIndices, new String[] { "PSI MS Name    (Standard name, except where in red)" }, true);
                                        siteIndex = Util.findPpilotKeyIndex(headerIndices, new String[] { "Site" }, true);
                                        positionIndex = Util.findPpilotKeyIndex(headerIndices, new String[] { "Position" }, true);
                                        var colSupportTLC = Util.findPpilotKeyIndex(headerIndices, new String[] { "TLC in AB SCIEX Data Dictionary" }, true);
                                        var mgfSupportTLC = Util.findPpilotKeyIndex(headerIndices, new String[] { "TLC in AB SCIEX Data Dictionary" }, true);
                                        ptmIndex = Util.findPpilotKeyIndex(headerIndices, new String[] { @"UniMod: Modification Composition " }, false);
                                        neutralLossIndex = Util.findPpilotKeyIndex(headerIndices, new String[] { @"UniMod: Neutral Loss Composition " }, false);
                                        var diffMWIndex = Util.findPpilotKeyIndex(headerIndices, new String[] { @"AB SCIEX Data Dictionary: Mod name in <Nme> XML element" }, true);
                                        isHeader = false;

                                    } else {
                                        bool emptyRow = true;

                                        for (int i = 0; i < content.Count && emptyRow != false; i++) {
                                            if (!string.IsNullOrWhiteSpace(content[i]))
                                                emptyRow = false;
                                        }
                                        // The first data row whose cells are all blank ends
                                        // reading of the sheet, since break leaves the row loop
                                        // and no later rows are looked at.
                                        if (emptyRow)
                                            break;

                                        String modName = null;
                                        if (nameIndex >= 0)
                                            modName = content[nameIndex];

                                        var site = "";
                                        // Terminal sites "N-term" and "C-term" become "_"; any
                                        // other site text is kept as is.
                                        if (siteIndex >= 0)  site = content[siteIndex].Equals("N-term" )  || content[siteIndex].Equals("C-term" ) ? "_" : content[siteIndex];

                                        var position = "";
                                        if (positionIndex >= 0)  
                                            position = content[positionIndex];

                                        var ptm = "";
                                        if (ptmIndex >= 0)                                        
                                            ptm = content[ptmIndex];

                                        var neutralLoss = "";
                                        if (neutralLossIndex >= 0) {
                                            neutralLoss = content[neutralLossIndex];
                                        }
                                        try {
                                            ModificationObject newMod = null;
                                            // For name "X" and position "Any N-term" the key is
                                            // "X@Any N-term".
                                            var uniqueID = modName + "@" + position;
                                            // The position text is lower-cased and stripped of
                                            // hyphens and spaces before parsing, so "Any N-term"
                                            // becomes "anynterm"; if Enum.Parse rejects it, the
                                            // inner catch skips this row alone, and because this
                                            // runs before the lookup such a row adds no site even
                                            // to an existing mod.
                                            var posType = (ModificationPositionType)Enum.Parse(typeof(ModificationPositionType), position.ToLower().Replace("-", "").Replace(" ", ""));
                                            // A repeated name and position reuses the first
                                            // object, so its composition comes only from the first
                                            // row and later rows only add their site.
                                            if (!modDictionary.TryGetValue(uniqueID, out newMod)) {
                                                String c_AddChemical = String.Empty;
                                                String c_SubtractChemical = String.Empty;
                                                parseComposition(ptm, ref c_AddChemical, ref c_SubtractChemical);
                                                newMod = new ModificationObject(uniqueID, c_AddChemical, c_SubtractChemical , posType, ModificationType.Normal, isStandard: true);
                                                newMod.addSourceInfo(ModificationSource.ProteinPilot, new ModificationSourceInfo(uniqueID, modName, ModificationSource.ProteinPilot));
                                                newMod.ExternalCode = modName;

                                                modDictionary.Add(uniqueID, newMod);
                                            }
                                            // Each row contributes at most one neutral loss,
                                            // attached to this row's site.
                                            List<ModificationNeutralLossType> neutralLosses = new List<ModificationNeutralLossType>();
                                            if (!string.IsNullOrWhiteSpace(neutralLoss)) {
                                                String c_Chemical = String.Empty;
                                                String c_SubtractChemical = String.Empty;
                                                parseComposition(neutralLoss, ref c_Chemical, ref c_SubtractChemical);
                                                ModificationNeutralLossType nl = new ModificationNeutralLossType(neutralLoss, c_Chemical, c_SubtractChemical);

                                                neutralLosses.Add(nl);
                                            }
                                            newMod.addSite(site, neutralLosses);
                                        } catch (Exception ex) {
                                            // A failing row is printed and the loop goes on with
                                            // the next row.
                                            Console.WriteLine(ex.StackTrace);
                                        }
                                    }

                                }
                            }


                        }
                    }

                } catch (Exception ex) {
                    // A failure outside the per-row block ends reading, and whatever was collected
                    // so far is still returned.
                    Console.WriteLine(ex.StackTrace);
                }
            }
            return this.modDictionary.Values.ToList();
        }

        /// <summary>
        /// Matches items like "13C(6)": group 1 is the leading digits, group 2 the text up to the
        /// bracket, group 3 the signed count inside it.
        /// </summary>
        static Regex siteRegex = new Regex(@"([0-9]*)([^x]*)\((.*)\)", RegexOptions.Compiled);
        static Regex regexWithoutAmount = new Regex(@"([[0-9]*)([^x]*)", RegexOptions.Compiled);
        /// <summary>
        /// Splits the composition on single spaces and appends each item to one of the two ref
        /// strings, which the callers here start as empty; an empty composition splits into one
        /// empty item that adds nothing.
        /// </summary>
        public void parseComposition(String composition, ref String addChemicalFormula, ref String subtractChemicalFormula) {

            String[] parts = composition.Split(' ');

            foreach (var it in parts) {
                Match match = siteRegex.Match(it);
                if (match.Success) {
                    var c_Amount = match.Groups[1].Value;
                    var c_Kana = match.Groups[2].Value;
                    var kana = c_Kana;
                    int amount = 0;
                    if (!String.IsNullOrEmpty(c_Amount))
                        amount = int.Parse(c_Amount);
                    int i;
                    int.TryParse(match.Groups[3].Value, out i);
                    
                    // Worked cases: "H(2)" appends "H2" to the add formula, "13C(6)" appends
                    // "(13)C6", and "O(-1)" appends "O1" to the subtract formula; a count of zero,
                    // or one that does not parse, goes to the subtract side as "0".
                    if (i > 0) {
                        addChemicalFormula += ((amount > 0) ? "(" + amount.ToString() + ")" : "") + kana + i.ToString();
                    } else {
                        subtractChemicalFormula += ((amount > 0) ? "(" + amount.ToString() + ")" : "") + kana + ((i * -1).ToString());
                    }
                } else {
                    // Items without a bracketed count are added once, so "C" appends "C" and "13C"
                    // appends "(13)C"; this pattern can match an empty string, so it always
                    // succeeds, and an empty letter group adds nothing.
                    Match match2 = regexWithoutAmount.Match(it);
                    var c_Amount = match2.Groups[1].Value;
                    var c_Kana = match2.Groups[2].Value;
                    if (c_Kana != "") {
                        var kana = c_Kana;
                        int amount = 0;
                        if (!String.IsNullOrEmpty(c_Amount))
                            int.TryParse(c_Amount, out amount);

                        addChemicalFormula += ((amount > 0) ? "(" + amount.ToString() + ")" : "") + kana;
                    }
                }
            }
        }
    }
}
