/*
 * Reads a search-result workbook in two passes. loadExperiment scans the "Single Column Summary"
 * sheet for .wiff and .mgf file names and builds an Experiment with one LcRun per name, numbered
 * from 1 in the order found. loadRunData then streams the "Peptide Summary" sheet row by row and
 * matches each row's spectrum identifier to one of those runs by that number. It attaches
 * precursors, fragment groups and spectrum matches to the run, using header text to decide which
 * column feeds which value. Modification tokens are resolved against the shared modification
 * library through per-reader caches that persist across calls and also sort each resolved entry
 * into label or non-label sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProteomicsTools.Parser.CustomModificationParsing;
using Genesis.TransferObjects;
using MessageLoggerNS;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Text.RegularExpressions;
using ModificationDesigner;
using DataLayer.ProteomeDiscovererDAO;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using DataLayer.UtilityClasses;
using DataLayer.Excel;

namespace DataLayer.ProteinPilotDAO
{
    /// <summary>
    /// Both loaders open the workbook at the path given to the constructor; the fileName argument
    /// of loadExperiment is used only to name the Experiment it returns.
    /// </summary>
    public class PPilotExcelOutputReader : ADAO
    {
        private string expPath;

        public PPilotExcelOutputReader(String expPath)
        {
            this.expPath = expPath;
        }

        /// <summary>
        /// Cache from a modification name, with any trailing parenthesised part cut off, to the
        /// library entry it first resolved to; once a name is here, later tokens with that name
        /// reuse the entry whatever their site, and because it is an instance field it survives
        /// between loadRunData calls.
        /// </summary>
        Dictionary<String, ModificationObject> allModLookUp = new Dictionary<string, ModificationObject>();
        /// <summary>
        /// Resolved entries that CMIDToPICMIDConverter.isLabel rejects, keyed by Title; membership
        /// here sends a modification to the protein-level position map passed to
        /// GenerateCanonicalMoleculeID.generate.
        /// </summary>
        Dictionary<String, ModificationObject> modNoLabelLookUp = new Dictionary<string, ModificationObject>();
        /// <summary>
        /// Resolved entries that isLabel accepts, keyed by Title; anything not in modNoLabelLookUp,
        /// these included, goes to the peptide-level position map.
        /// </summary>
        Dictionary<String, ModificationObject> labelLookUp = new Dictionary<string, ModificationObject>();
        /// <summary>
        /// Names already reported as missing from the library, so each one is logged once per
        /// reader instance rather than once per row.
        /// </summary>
        HashSet<String> notFoundModLookup = new HashSet<string>();

        /// <summary>
        /// Only the row loop of loadRunData checks the flag, once per XML element; it stays set for
        /// the life of this reader, so a later loadRunData call on it stops at the first element,
        /// and loadExperiment ignores it.
        /// </summary>
        public override void abort()
        {
            isAborted = true;
        }
        private bool isAborted = false;

        /// <summary>
        /// Matches the run of letters in a cell reference, so "AB12" gives "AB"; compiled once
        /// because it runs for every cell of the sheet.
        /// </summary>
        private Regex regex = new Regex("[A-Za-z]+", RegexOptions.Compiled);

        /// <summary>
        /// Parses a dot-separated spectrum identifier that must have exactly five parts, taking the
        /// run number from the first part and the cycle and scan event from the fourth and fifth;
        /// for "1.1.1.2345.3" it returns true with run 1, cycle 2345 and scan event 3. The second
        /// and third parts are not checked. Because the &amp;&amp; chain stops at the first failed
        /// parse, some ref values may already be overwritten when it returns false, so the caller
        /// uses them only on true.
        /// </summary>
        private Boolean getSpectrumInfo(String spectrumIdentifier, ref int runNumber, ref int cycle, ref int scanEvent)
        {
            String[] splitResult = spectrumIdentifier.Split('.');
            return splitResult.Length == 5 &&
                int.TryParse(splitResult[0], out runNumber) &&
                int.TryParse(splitResult[3], out cycle) &&
                int.TryParse(splitResult[4], out scanEvent);
        }


        /// <summary>
        /// Fills the runs of exp, which must already hold runs whose runIndex matches the first
        /// field of each row's spectrum identifier, as loadExperiment numbers them from 1. Rows
        /// whose run number is not among them are skipped silently. An exception inside a row's
        /// processing is written to the console and loses only that row, while one raised elsewhere
        /// ends the whole read.
        /// </summary>
        public override void loadRunData(Experiment exp, bool loadAdditionalQcData)
        {
            //cross check the current settings
            float ppilotPeptideConfidence = PPilotDAOProperties.getInstance().getPpilotPeptideConfidence();
            float ppilotProteinUnusedScore = PPilotDAOProperties.getInstance().getPpilotProtUnusedScore();

            // Dictionary.Add throws if exp holds two runs with the same runIndex, and this happens
            // before the workbook is even opened.
            Dictionary<int, LcRun> runsByRunIndex = new Dictionary<int, LcRun>();
            foreach (LcRun run in exp)
            {
                runsByRunIndex.Add(run.runIndex, run);
            }

            // Opened read-only; the using block disposes the document even when the catch below
            // handles an error.
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(expPath, false))
            {
                try
                {

                    // Each column variable holds a position within the padded row list, or a
                    // negative value when the header lacks that title, and the guards below skip a
                    // missing column so its value keeps its default.
                    int sequenceColumn = -1;
                    int modifiedSequenceColumn = -1;
                    int proteinModifiedSequenceColumn = -1;
                    int observedMZColumn = -1;
                    int spectrumColumn = -1;
                    int apexTimeColumn = -1;
                    int acquisitionTimeColumn = -1;
                    int intensityColumn = -1;
                    int elutionPeakWidthColumn = -1;
                    int confidenceColumn = -1;
                    int unusedColumn = -1;
                    int accessionModifiedColumn = -1;
                    int proteinNamesModifiedColumn = -1;
                    int theorZColumn = -1;
                    int scoreColumn = -1;

                    WorkbookPart bookPart = document.WorkbookPart;
                    Sheets sheets = bookPart.Workbook.Sheets;
                    List<Sheet> theSheetList = sheets.Elements<Sheet>().ToList();
                    String tableName = "Peptide Summary";
                    // Locates the sheet by its tab name; its relationship ID is later compared
                    // with each worksheet part to find the part holding its data.
                    SpecificSheet proteinSheet = ExcelDocumentDao.getSpecificSheet(theSheetList, tableName);

                    List<WorksheetPart> worksheetParts = bookPart.WorksheetParts.ToList();
                    worksheetParts.Reverse();

                    List<ModificationObject> modifications = ModificationManager.getInstance().getAllModifications().ToList();
                    // Case-insensitive index from each modification's PTM_P_SOURCE key to the
                    // modification; when two modifications share a key ignoring case, the later
                    // one in library order replaces the earlier.
                    Dictionary<String, ModificationObject> ptmpModLevelCmIDLookUp = new Dictionary<string, ModificationObject>(StringComparer.OrdinalIgnoreCase);

                    foreach (ModificationObject modification in modifications)
                    {
                        ModificationSourceInfo key = modification.getSourceInfo(ModificationSource.PTM_P_SOURCE);
                        if (key != null)//not all modifications have a protein pilot compatible cmid
                        {
                            ptmpModLevelCmIDLookUp[key.Key] = modification;
                        }
                    }

                    // No break follows a match, so every worksheet part is compared, but only the
                    // one whose relationship ID matches the named sheet is read.
                    foreach (WorksheetPart worksheetPart in worksheetParts)
                    {
                        String relationshipId = bookPart.GetIdOfPart(worksheetPart);
                        if (relationshipId.Equals(proteinSheet.RelationshitpId))
                        {
                            // Streams the sheet with OpenXmlReader so only one row element is
                            // loaded into memory at a time.
                            OpenXmlReader reader = OpenXmlReader.Create(worksheetPart);
                            // Shared strings are materialised into a list once so that each
                            // SharedString cell can fetch its text by the integer index stored in
                            // the cell.
                            List<SharedStringItem> sharedElements = bookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ToList();
                            // The first Row element met is treated as the header; every later row
                            // is data.
                            bool hasToParseHeader = true;

                            // titleIndexs maps lower-cased header text to the header cell's
                            // ordinal position, and referenceIndexs maps that cell's column
                            // letters to the same position; data cells are placed through
                            // referenceIndexs, so a cell lands in the right slot even when empty
                            // cells are omitted from the row XML.
                            Dictionary<String, int> titleIndexs = new Dictionary<string, int>();
                            Dictionary<String, int> referenceIndexs = new Dictionary<string, int>();
                            while (reader.Read())
                            {
                                // Checked per element, so abort stops the read between rows;
                                // precursors already added to runs stay there.
                                if (isAborted) break;
                                if (reader.ElementType == typeof(Row))
                                {

                                    // Data rows are pre-filled with one empty string per header
                                    // title so a column with no cell in this row reads as empty
                                    // rather than out of range. Example: with header cells in A, B
                                    // and D, a data row holding only a D cell puts its text in
                                    // slot 2 and slots 0 and 1 stay empty.
                                    List<String> row = new List<string>();
                                    if (!hasToParseHeader)
                                    {
                                        for (int i = 0; i < titleIndexs.Keys.Count; i++)
                                        {
                                            row.Add(String.Empty);
                                        }
                                    }


                                    Row excelRow = (Row)reader.LoadCurrentElement();
                                    // cellIndex counts cells in XML order and gives header
                                    // positions; for data rows it still increments, but positions
                                    // come from the column letters instead.
                                    int cellIndex = 0;


                                    if (excelRow.HasChildren)
                                    {

                                        foreach (Cell excelCell in excelRow.ChildElements)
                                        {
                                            String cellValue = null;
                                            // Shared-string cells hold an index into the shared
                                            // string table; in the header row only these cells are
                                            // recorded, so a header cell of any other type is not
                                            // mapped.
                                            if (excelCell.DataType != null && excelCell.DataType == CellValues.SharedString)
                                            {
                                                SharedStringItem sharedItem = sharedElements.ElementAt(int.Parse(excelCell.CellValue.InnerText));
                                                // Plain shared strings carry a Text element, while
                                                // rich-text entries are split into runs, so
                                                // InnerText joins those runs instead.
                                                cellValue = sharedItem.Text != null ? sharedItem.Text.Text : sharedItem.InnerText;
                                                if (hasToParseHeader)
                                                {
                                                    // Titles are lower-cased here; a repeated title
                                                    // keeps the position of its last occurrence.
                                                    titleIndexs[cellValue.ToLower()] = cellIndex;
                                                    referenceIndexs[getColumnReferenceLetter(excelCell.CellReference)] = cellIndex;
                                                }
                                                else
                                                {
                                                    // A data cell whose column letters had no
                                                    // shared-string header cell raises
                                                    // KeyNotFoundException, which lies outside the
                                                    // per-row try and so reaches the outer catch, ending
                                                    // the read.
                                                    row[referenceIndexs[getColumnReferenceLetter(excelCell.CellReference)]] = cellValue;
                                                }
                                            }
                                            else if (excelCell.CellValue != null && (!hasToParseHeader))
                                            {
                                                // Non-shared cells give their raw stored text, such
                                                // as a number; cells without a CellValue leave their
                                                // slot empty.
                                                cellValue = excelCell.CellValue.InnerText;
                                                row[referenceIndexs[getColumnReferenceLetter(excelCell.CellReference)]] = cellValue;
                                            }
                                            cellIndex++;

                                        }
                                    }


                                    if (hasToParseHeader)
                                    {
                                        // Looks up each expected title among the lower-cased
                                        // headers; the guards further down treat a negative result
                                        // as an absent column.
                                        sequenceColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Sequence" }, true);
                                        modifiedSequenceColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Modifications" }, true);
                                        proteinModifiedSequenceColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "ProteinModifications" }, true);
                                        observedMZColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Obs m/z" }, true);
                                        spectrumColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Spectrum" }, true);
                                        apexTimeColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Apex Time (Peptide)" }, true);
                                        acquisitionTimeColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Acq Time" }, true);
                                        intensityColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Intensity (Peptide)" }, true);
                                        elutionPeakWidthColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Elution Peak Width (Peptide)" }, true);
                                        confidenceColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Conf" }, true);
                                        unusedColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Unused" }, true);
                                        accessionModifiedColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Accessions" }, true);
                                        proteinNamesModifiedColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Names" }, true);
                                        theorZColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Theor z" }, true);
                                        scoreColumn = Util.findPpilotKeyIndex(titleIndexs, new String[] { "Sc" }, true);
                                        // The header row produces no data, so the loop moves on
                                        // once the column positions are recorded.
                                        hasToParseHeader = false;
                                        continue;
                                    }
                                    else
                                    {

                                        // Float fields start as NaN so a missing column stays
                                        // distinguishable from zero; for confidence and unused
                                        // this also means that, when the column is absent, the
                                        // threshold test below keeps the row, since any comparison
                                        // with NaN is false.
                                        float elutionPeakWidth = float.NaN;
                                        if (elutionPeakWidthColumn >= 0)
                                        {
                                            EnvironmentVariables.Util.TrySafeParse(row[elutionPeakWidthColumn], false, out elutionPeakWidth);
                                        }

                                        float confidence = float.NaN;
                                        if (confidenceColumn >= 0)
                                        {
                                            EnvironmentVariables.Util.TrySafeParse(row[confidenceColumn], false, out confidence);
                                        }

                                        float unused = float.NaN;
                                        if (unusedColumn >= 0)
                                        {
                                            EnvironmentVariables.Util.TrySafeParse(row[unusedColumn], false, out unused);
                                        }

                                        String proteinNamesModifiedBuilder = "";
                                        if (proteinNamesModifiedColumn >= 0)
                                        {
                                            proteinNamesModifiedBuilder = row[proteinNamesModifiedColumn];
                                        }


                                        String accessionsModified = "";
                                        if (accessionModifiedColumn >= 0)
                                        {
                                            accessionsModified = row[accessionModifiedColumn];
                                        }

                                        // int.TryParse sets the value to 0 when the text is not an
                                        // integer, so an unreadable score or charge becomes 0.
                                        int pot2Score = 0;
                                        if (scoreColumn >= 0)
                                        {
                                            int.TryParse(row[scoreColumn], out pot2Score);
                                        }

                                        // A charge of 0 still builds a precursor ID, which then
                                        // ends in ".0".
                                        int theorZ = 0;
                                        if (theorZColumn >= 0)
                                        {
                                            int.TryParse(row[theorZColumn], out theorZ);
                                        }

                                        float precursorIntensity = float.NaN;
                                        if (intensityColumn >= 0)
                                        {
                                            EnvironmentVariables.Util.TrySafeParse(row[intensityColumn], false, out precursorIntensity);
                                        }

                                        float precursorMZ = float.NaN;
                                        if (observedMZColumn >= 0)
                                        {
                                            EnvironmentVariables.Util.TrySafeParse(row[observedMZColumn], false, out precursorMZ);
                                        }

                                        float apexTime = float.NaN;
                                        // An empty apex cell skips the parse so apexTime stays
                                        // NaN, which later makes the acquisition time be used as
                                        // MS1ApexRT.
                                        if (apexTimeColumn >= 0 && !String.IsNullOrEmpty(row[apexTimeColumn]))
                                        {
                                            EnvironmentVariables.Util.TrySafeParse(row[apexTimeColumn], false, out apexTime);
                                        }


                                        float acquisitionTime = float.NaN;
                                        if (acquisitionTimeColumn >= 0)
                                        {
                                            EnvironmentVariables.Util.TrySafeParse(row[acquisitionTimeColumn], false, out acquisitionTime);
                                        }

                                        // Holds the spectrum column's text, which getSpectrumInfo
                                        // later splits into run, cycle and scan event.
                                        string sequence = "";
                                        if (sequenceColumn > 0)
                                        {
                                            sequence = row[spectrumColumn];
                                        }

                                        // The plain peptide sequence, padded with underscores
                                        // below before the canonical IDs are built.
                                        string strippedSeq = "";
                                        if (sequenceColumn > 0)
                                        {
                                            strippedSeq = row[sequenceColumn];
                                        }

                                        // Peptide-level modification tokens of the form name@site
                                        // separated by semicolons, parsed further down.
                                        string modifiedString = "";
                                        if (modifiedSequenceColumn >= 0)
                                        {
                                            modifiedString = row[modifiedSequenceColumn];
                                        }

                                        string proteinModifiedString = "";
                                        if (proteinModifiedSequenceColumn >= 0)
                                        {
                                            proteinModifiedString = row[proteinModifiedSequenceColumn];
                                        }


                                        // A row passing both thresholds is still skipped below
                                        // when its spectrum identifier does not parse or names no
                                        // known run.
                                        if (confidence < ppilotPeptideConfidence || unused < ppilotProteinUnusedScore)
                                        {
                                            continue;
                                        }

                                        int runNumber = 0;
                                        int cycle = 0;
                                        int scanEvent = 0;
                                        // Everything from here to the precursor update runs under
                                        // a per-row catch, so a failing row is written to the
                                        // console and the loop continues with the next row.
                                        try
                                        {
                                            if (getSpectrumInfo(sequence, ref runNumber, ref cycle, ref scanEvent))
                                            {
                                                LcRun searchExecution;
                                                if (runsByRunIndex.TryGetValue(runNumber, out searchExecution))
                                                {



                                                    // Maps from a position key to the modifications at
                                                    // that site, split into the non-label and other
                                                    // groups that GenerateCanonicalMoleculeID.generate
                                                    // takes separately.
                                                    Dictionary<int, List<ModificationObject>> proteinLevelModificationsByPositionFromEnd = new Dictionary<int, List<ModificationObject>>();
                                                    Dictionary<int, List<ModificationObject>> peptideLevelModificationsByPositionFromEnd = new Dictionary<int, List<ModificationObject>>();

                                                    // One underscore on each side makes N-term position
                                                    // 0 and C-term position length minus one; for
                                                    // "PEPTIDE" the padded "_PEPTIDE_" has length 9, so
                                                    // the C-term key is 8.
                                                    string strippedSequenceSidePaddedSeq = "_" + strippedSeq + "_";

                                                    // Set to false when any token has an unknown site or
                                                    // an unresolved name; the row is still stored, but
                                                    // its precursor is flagged Invalid.
                                                    Boolean goodModifications = true;
                                                    List<ModificationObject> peptideModifications = new List<ModificationObject>();

                                                    if (!String.IsNullOrWhiteSpace(modifiedString))
                                                    {
                                                        // Example: "Oxidation(M)@5; Acetyl@N-term" splits
                                                        // into "Oxidation(M)@5" and " Acetyl@N-term", the
                                                        // second keeping its leading space.
                                                        String[] modificationSiteTokens = modifiedString.Split(';');
                                                        foreach (String modificationSiteToken in modificationSiteTokens)
                                                        {
                                                            String[] siteSplit = modificationSiteToken.Split('@');
                                                            // Tokens without exactly one '@' are skipped without
                                                            // affecting goodModifications.
                                                            if (siteSplit.Length == 2)
                                                            {
                                                                String modificationName = siteSplit[0];
                                                                String modificationNameWniDescription = modificationName;
                                                                String modificationSite = siteSplit[1];

                                                                // Position key for this token: 0 for N-term, the
                                                                // padded length minus one for C-term, or the parsed
                                                                // number for a numeric site.
                                                                int isAtNTerminus = -1;
                                                                // The three level strings are the suffixes tried in
                                                                // the library key lookup: the site text itself, a
                                                                // protein-terminus form and an any-terminus form,
                                                                // all "Anywhere" for numeric sites.
                                                                String positionModLevel = "Anywhere";
                                                                String protModLevel = "Anywhere";
                                                                String ptmpModLevel = "Anywhere";

                                                                // A failed int.TryParse leaves the position at 0, so
                                                                // a site that is neither a number nor a terminus is
                                                                // keyed to 0 but marks the row's modifications as
                                                                // not good.
                                                                if (!int.TryParse(modificationSite, out isAtNTerminus))
                                                                {
                                                                    // N-term
                                                                    if (modificationSite.Equals("N-term", StringComparison.InvariantCultureIgnoreCase))
                                                                    {
                                                                        isAtNTerminus = 0;
                                                                        positionModLevel = modificationSite;
                                                                        protModLevel = "Protein N-term";
                                                                        ptmpModLevel = "Any N-term";
                                                                    }
                                                                    // C-term
                                                                    else if (modificationSite.Equals("C-term", StringComparison.InvariantCultureIgnoreCase))
                                                                    {
                                                                        // The C-term key is the last index of the padded
                                                                        // sequence, which lies after the final residue.
                                                                        isAtNTerminus = strippedSequenceSidePaddedSeq.Length - 1;

                                                                        positionModLevel = modificationSite;
                                                                        protModLevel = "Protein C-term";
                                                                        ptmpModLevel = "Any C-term";

                                                                    }
                                                                    else
                                                                    {
                                                                        goodModifications = false;
                                                                    }
                                                                }
                                                                //separate modifications that are bound to multi molecules and bound to peptide position specifically

                                                                ModificationObject modification = null;
                                                                // Cuts the name at its last '(' when that is not the
                                                                // first character: "Oxidation(M)" becomes
                                                                // "Oxidation", while "(x)" is left whole. The uncut
                                                                // text stays in modificationNameWniDescription for
                                                                // the fallback keys.
                                                                int deltaIndex = modificationName.LastIndexOf('(');
                                                                if (deltaIndex > 0)
                                                                {
                                                                    modificationName = modificationName.Substring(0, deltaIndex);
                                                                }

                                                                // The cache is keyed by the cut name only, so the
                                                                // first site seen for a name decides the library
                                                                // entry for every later token with that name in this
                                                                // reader.
                                                                if (!allModLookUp.TryGetValue(modificationName, out modification))
                                                                {
                                                                    // Tries keys in a fixed order and stops at the first
                                                                    // hit: cut name then full name, each with the site,
                                                                    // protein and any-level suffixes, then the same six
                                                                    // keys trimmed, then the trimmed full name alone.
                                                                    // For token " Acetyl@N-term" the untrimmed keys keep
                                                                    // the leading space and miss, while trimmed keys
                                                                    // such as "Acetyl@N-term" can hit. Keys compare
                                                                    // case-insensitively.
                                                                    if (!ptmpModLevelCmIDLookUp.TryGetValue(modificationName + "@" + positionModLevel, out modification)
                                                                   && !ptmpModLevelCmIDLookUp.TryGetValue(modificationName + "@" + protModLevel, out modification)
                                                                   && !ptmpModLevelCmIDLookUp.TryGetValue(modificationName + "@" + ptmpModLevel, out modification)

                                                                     && !ptmpModLevelCmIDLookUp.TryGetValue(modificationNameWniDescription + "@" + positionModLevel, out modification)
                                                                   && !ptmpModLevelCmIDLookUp.TryGetValue(modificationNameWniDescription + "@" + protModLevel, out modification)
                                                                   && !ptmpModLevelCmIDLookUp.TryGetValue(modificationNameWniDescription + "@" + ptmpModLevel, out modification)

                                                                  && !ptmpModLevelCmIDLookUp.TryGetValue((modificationName + "@" + positionModLevel).Trim(), out modification)
                                                                  && !ptmpModLevelCmIDLookUp.TryGetValue((modificationName + "@" + protModLevel).Trim(), out modification)
                                                                  && !ptmpModLevelCmIDLookUp.TryGetValue((modificationName + "@" + ptmpModLevel).Trim(), out modification)


                                                                   && !ptmpModLevelCmIDLookUp.TryGetValue((modificationNameWniDescription + "@" + positionModLevel).Trim(), out modification)
                                                                   && !ptmpModLevelCmIDLookUp.TryGetValue((modificationNameWniDescription + "@" + protModLevel).Trim(), out modification)
                                                                   && !ptmpModLevelCmIDLookUp.TryGetValue((modificationNameWniDescription + "@" + ptmpModLevel).Trim(), out modification)
                                                                  && !ptmpModLevelCmIDLookUp.TryGetValue((modificationNameWniDescription).Trim(), out modification)
                                                                  )
                                                                    {
                                                                        // When no key matches, the failed TryGetValue leaves
                                                                        // modification null, so nothing is cached and the
                                                                        // name is looked up again on every later row.
                                                                        goodModifications = false;
                                                                        if (!notFoundModLookup.Contains(modificationName))
                                                                        {
                                                                            MessageLogger.getInstance().logLine(
                                                                               modificationName + " not found in the modification library. All peptides with this modification will be skipped.",
                                                                               ErrorLevel.ERROR, MessageType.PLAIN, null, exp.getMessageChannel());
                                                                            notFoundModLookup.Add(modificationName);
                                                                        }
                                                                    }
                                                                    // Only newly resolved entries reach here, so Add
                                                                    // cannot collide: the name was just found missing
                                                                    // from the cache.
                                                                    if (modification != null)
                                                                    {
                                                                        allModLookUp.Add(modificationName, modification);
                                                                        exp.addModification(modification);
                                                                        // Sorts the entry once by isLabel; that choice
                                                                        // decides which position map it goes to below, for
                                                                        // this row and all later ones.
                                                                        if (CMIDToPICMIDConverter.isLabel(modification))
                                                                        {
                                                                            labelLookUp[modification.Title] = modification;
                                                                        }
                                                                        else
                                                                        {
                                                                            modNoLabelLookUp[modification.Title] = modification;
                                                                        }
                                                                    }
                                                                }


                                                                // Runs for both cached and newly resolved entries,
                                                                // so exp.addModification is called on every use of a
                                                                // modification.
                                                                if (modification != null)
                                                                {
                                                                    peptideModifications.Add(modification);
                                                                    exp.addModification(modification);

                                                                    List<ModificationObject> positionLevelModifications;
                                                                    // Non-label modifications go to the protein-level
                                                                    // map and everything else to the peptide-level map,
                                                                    // each list keyed by the token's position so several
                                                                    // modifications at one site share a list.
                                                                    if (modNoLabelLookUp.ContainsKey(modification.Title))
                                                                    {
                                                                        if (!proteinLevelModificationsByPositionFromEnd.TryGetValue(isAtNTerminus, out positionLevelModifications))
                                                                        {
                                                                            positionLevelModifications = new List<ModificationObject>();
                                                                            proteinLevelModificationsByPositionFromEnd[isAtNTerminus] = positionLevelModifications;

                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (!peptideLevelModificationsByPositionFromEnd.TryGetValue(isAtNTerminus, out positionLevelModifications))
                                                                        {
                                                                            positionLevelModifications = new List<ModificationObject>();
                                                                            peptideLevelModificationsByPositionFromEnd[isAtNTerminus] = positionLevelModifications;

                                                                        }
                                                                    }
                                                                    positionLevelModifications.Add(modification);
                                                                }
                                                                else
                                                                {
                                                                    // An unresolved token only marks the row;
                                                                    // modifications resolved from the row's other tokens
                                                                    // stay in place.
                                                                    goodModifications = false;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    string primaryCmolecID = String.Empty;
                                                    string primarycansicID = String.Empty;
                                                    string intPSID = String.Empty;
                                                    string internalPSM = String.Empty;
                                                    string primaryScore = String.Empty;
                                                    string intMid = String.Empty;

                                                    // Builds the canonical IDs from the padded sequence
                                                    // and both position maps, returning six strings
                                                    // through ref parameters; primaryCmolecID keys the
                                                    // precursor, internalPSM keys the fragment group,
                                                    // and the others go into meta fields.
                                                    GenerateCanonicalMoleculeID.generate(strippedSequenceSidePaddedSeq, proteinLevelModificationsByPositionFromEnd, peptideLevelModificationsByPositionFromEnd, ref primaryCmolecID, ref primarycansicID, ref intPSID, ref internalPSM, ref primaryScore, ref intMid);
                                                    // Joins the canonical molecule ID and the charge
                                                    // with a dot, so the same peptide form at charges 2
                                                    // and 3 gives two separate precursors.
                                                    string precuroreID = primaryCmolecID + "." + theorZ;
                                                    Precursor precursorDTO = searchExecution.findPrecursor(precuroreID);
                                                    FragmentGroup fragmentGroup = null;

                                                    MS2Spectra ms2Spectra;
                                                    ms2Spectra = new MS2Spectra();
                                                    // Every stored match gets q-value 0, significant and
                                                    // non-decoy; only rows that passed the thresholds
                                                    // reach this point.
                                                    ms2Spectra.QValue = 0;
                                                    ms2Spectra.Significant = true;
                                                    // Scan number and scan event are stored one less
                                                    // than the parsed values, so cycle 2345 and event 3
                                                    // give 2344 and 2.
                                                    ms2Spectra.Ms2ScanNumber = cycle - 1;
                                                    ms2Spectra.ScanEvent = scanEvent - 1;


                                                    if (!float.IsNaN(apexTime))
                                                    {
                                                        ms2Spectra.MS1ApexRT = apexTime;
                                                    }
                                                    else
                                                    {
                                                        ms2Spectra.MS1ApexRT = acquisitionTime;
                                                    }
                                                    // Intensity is still NaN here when its column is
                                                    // missing.
                                                    ms2Spectra.PrecursorIntensity = precursorIntensity;
                                                    ms2Spectra.ProbabilisticScore = confidence;
                                                    ms2Spectra.DiscreteScore = pot2Score;
                                                    ms2Spectra.isDecoy = false;
                                                    // An existing precursor is reused and only a missing
                                                    // fragment group for internalPSM is created;
                                                    // modifications are attached only when the group is
                                                    // new, so later rows for the same group add matches
                                                    // without repeating them.
                                                    if (precursorDTO != null)
                                                    {
                                                        fragmentGroup = precursorDTO.findChannelFromCMID(internalPSM);

                                                        if (fragmentGroup == null)
                                                        {
                                                            Boolean isActualCMID = false;
                                                            fragmentGroup = new FragmentGroup(precursorDTO.PrecursorMeta.getChannelMetaFromCMID(internalPSM, true, ref isActualCMID));
                                                            precursorDTO.addChannel(fragmentGroup);
                                                            foreach (ModificationObject modification in peptideModifications)
                                                            {
                                                                fragmentGroup.addModification(modification);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A new precursor gets its meta from exp by ID and
                                                        // charge; the (byte) cast keeps only the low 8 bits
                                                        // of the charge.
                                                        PrecursorMetaContainer precursorMeta = exp.getPrecursorMeta(primaryCmolecID, (byte)theorZ, precuroreID);
                                                        precursorDTO = new Precursor(precursorMeta);

                                                        Boolean isActualCMID = false;
                                                        fragmentGroup = new FragmentGroup(precursorDTO.PrecursorMeta.getChannelMetaFromCMID(internalPSM, true, ref isActualCMID));
                                                        // Sequence, IDs, protein accessions and names are
                                                        // written only when the precursor is created, so
                                                        // later rows for it leave these fields as the first
                                                        // row set them.
                                                        precursorDTO.PrecursorMeta.StrippedSequence = strippedSeq;
                                                        precursorDTO.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = primaryCmolecID;
                                                        precursorDTO.PrecursorMeta.IntPMID = intPSID;
                                                        precursorDTO.PrecursorMeta.PrimaryMoleculeId = primarycansicID;
                                                        precursorDTO.PrecursorMeta.SearchEngineModifiedSequence = primaryCmolecID;
                                                        precursorDTO.PrecursorMeta.SEAnnotatedLeadingProteinIds = accessionsModified;
                                                        precursorDTO.PrecursorMeta.SEAnnotatedAllProteinIds = accessionsModified;
                                                        precursorDTO.PrecursorMeta.SEAnnotatedProteinDescription = proteinNamesModifiedBuilder;
                                                        precursorDTO.RetentionLength = elutionPeakWidth;
                                                        precursorDTO.addChannel(fragmentGroup);
                                                        // Registered with the run so findPrecursor returns
                                                        // it for later rows with the same ID.
                                                        searchExecution.addPrecursor(precursorDTO);
                                                        foreach (ModificationObject modification in peptideModifications)
                                                        {
                                                            fragmentGroup.addModification(modification);
                                                        }
                                                    }
                                                    // The match is added and the group's meta IDs are
                                                    // set on every row, so the last row for a group
                                                    // decides those IDs.
                                                    fragmentGroup.addPSM(ms2Spectra);
                                                    fragmentGroup.Meta.CanonicalMoleculeID = internalPSM;
                                                    fragmentGroup.Meta.IntMID = intMid;
                                                    fragmentGroup.Meta.MoleculeId = primaryScore;
                                                    // Invalid reflects the current row only; a later row
                                                    // for the same precursor overwrites it.
                                                    precursorDTO.Invalid = !goodModifications;
                                                }

                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            // Writes only the stack trace, not the exception
                                            // message.
                                            Console.Write(ex.StackTrace);
                                        }
                                    }
                                }
                            }

                        }
                    }




                }
                catch (Exception exc)
                {
                    // Ends the read for any error outside a row's own try; precursors from rows
                    // already processed stay in the runs.
                    Console.WriteLine(exc.StackTrace);

                }
            }
        }

        /// <summary>
        /// Returns the letter part of a cell reference, such as "C" for "C7", used to place data
        /// cells by column; a reference with no letters gives an empty string.
        /// </summary>
        private string getColumnReferenceLetter(string referenceString)
        {

            Match match = regex.Match(referenceString);
            return match.Value;
        }

        /// <summary>
        /// Returns null when the resource check on expPath fails or the file-list sheet is missing;
        /// otherwise returns an Experiment whose Valid flag is true only if at least one file name
        /// was found.
        /// </summary>
        public override Experiment loadExperiment(String fileName)
        {

            if (EnvironmentVariables.FileUtil.checkResource(expPath, false))
            {
                List<String> files = new List<string>();

                using (SpreadsheetDocument document = SpreadsheetDocument.Open(expPath, false))
                {

                    try
                    {
                        WorkbookPart bookPart = document.WorkbookPart;
                        Sheets sheets = bookPart.Workbook.Sheets;
                        List<Sheet> theSheetList = sheets.Elements<Sheet>().ToList();
                        String tableName = "Single Column Summary";
                        SpecificSheet proteinSheet = ExcelDocumentDao.getSpecificSheet(theSheetList, tableName);
                        // The missing sheet is logged as a popup error and null is returned; the
                        // using block still closes the document.
                        if (proteinSheet == null)
                        {
                            MessageLogger.getInstance().logLine("Unexpected search result format encountered. Please contact Fensatix.", ErrorLevel.ERROR, MessageType.POPUP, null, -1);
                            return null;
                        }
                        List<WorksheetPart> worksheetParts = bookPart.WorksheetParts.ToList();
                        worksheetParts.Reverse();
                        // Unlike loadRunData, this loop stops after reading the matching part.
                        foreach (WorksheetPart worksheetPart in worksheetParts)
                        {
                            String relationshipId = bookPart.GetIdOfPart(worksheetPart);
                            if (relationshipId.Equals(proteinSheet.RelationshitpId))
                            {
                                OpenXmlReader reader = OpenXmlReader.Create(worksheetPart);

                                while (reader.Read())
                                {
                                    if (reader.ElementType == typeof(Row))
                                    {
                                        // Walks every child of each row; only Cell elements are
                                        // loaded and inspected.
                                        reader.ReadFirstChild();
                                        do
                                        {
                                            if (reader.ElementType == typeof(Cell))
                                            {
                                                Cell c = (Cell)reader.LoadCurrentElement();
                                                String cellValue = null;
                                                // Checks the raw CellValue text, which for a
                                                // shared-string cell is the table index, so only
                                                // values stored directly in the cell can pass the
                                                // extension test.
                                                if (c.CellValue != null)
                                                {
                                                    cellValue = c.CellValue.InnerText;

                                                    // Extension matching is case-sensitive and by suffix
                                                    // only, so "run1.WIFF" is ignored; every match is
                                                    // kept, repeats included.
                                                    if (cellValue.EndsWith(".wiff") || cellValue.EndsWith(".mgf"))
                                                    {
                                                        files.Add(cellValue);
                                                    }
                                                }
                                            }
                                        } while (reader.ReadNextSibling());
                                       
                                    }
                                    
                                }


                                break;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Errors while scanning are written to the console, and the Experiment is
                        // still built from whatever names were collected before the error.
                        Console.WriteLine(exc.StackTrace);
                    }

                    Experiment exp = new Experiment(fileName);

                            // Keyed by the file name as it appeared in the sheet; a name found
                            // twice makes Add throw, and this code lies outside the try.
                            Dictionary<String, LcRun> runsAbstractById = new Dictionary<string, LcRun>();

                            int runIndex = 0;
                            foreach (String file in files)
                            {
                                // Run indexes start at 1 and follow sheet order; loadRunData
                                // matches them against the first field of each spectrum
                                // identifier.
                                runIndex++;

                                LcRun runInfo = new LcRun();

                                runInfo.runIndex = runIndex;
                                runsAbstractById.Add(file, runInfo);
                                // Search engine name and raw file name are both the file name
                                // without extension; the extension is kept separately.
                                runInfo.SearchEngineFileName = Path.GetFileNameWithoutExtension(file);
                                runInfo.RawFileName = Path.GetFileNameWithoutExtension(file);//rawFileName
                                runInfo.RawFileExtension = Path.GetExtension(file);//rawFileExtension
                                // A configured raw file path, when set, overrides both
                                // directories; otherwise the result directory is the directory
                                // part of the sheet value, which is empty for a bare name, and the
                                // raw directory comes from the raw DAO properties.
                                runInfo.SearchResultDirectoryPath = String.IsNullOrEmpty(GenesisEnvironmentUtil.Util.getGenesisRawFilePath()) ? Path.GetDirectoryName(file) : GenesisEnvironmentUtil.Util.getGenesisRawFilePath();
                                runInfo.RawFileDirectoryPath = !string.IsNullOrEmpty(GenesisEnvironmentUtil.Util.getGenesisRawFilePath()) ? GenesisEnvironmentUtil.Util.getGenesisRawFilePath() : RawDAO.DAOProperties.getInstance().getRawFileDirectory();                                                                                                   
                                runInfo.SearchEngine = ProteomicsTools.Data.SearchEngine.PPS;
                                runInfo.ExpFilePath = expPath;               
                                // Every run shares expPath and an experiment name taken from the
                                // workbook file name.
                                runInfo.SearchExperimentName = Path.GetFileNameWithoutExtension(expPath);
                            }

                            if (runsAbstractById != null && runsAbstractById.Count > 0)
                            {
                                exp.Valid = true;
                                // Runs are added in the order given by the default comparer for
                                // LcRun, and OnRunAdded is raised for each right after it joins
                                // exp.
                                Dictionary<String, LcRun> runs = runsAbstractById.OrderBy(entry => entry.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
                                foreach (KeyValuePair<String, LcRun> entry in runs)
                                {
                                    exp.addRun(entry.Value);
                                    OnRunAdded(entry.Value);
                                }
                            }
                            else
                            {
                                // When no file names were found, exp is still returned but marked
                                // not valid.
                                exp.Valid = false;
                            }

                            return exp;
                       
                    }
            } 
            else
            {
                return null;
            }
    }

        /// <summary>
        /// Returns false for every instance of this reader.
        /// </summary>
        public override bool allowExternaProteinAnnotation()
        {
            return false;
        }
    }
}
