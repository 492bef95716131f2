/*
 * Builds a kit file from a delimited text file and its column mapping. setFile stores the path,
 * suggests an ID from the file name, detects the separator and loads a preview into the import
 * grid. The separator combo reloads that preview whenever its selection changes. generateKit
 * checks the mapped columns against the required and recommended lists, asks the user about gaps,
 * raises FinalizingPanelData with the metadata, then re-reads the whole file and streams the
 * mapped columns to a kit writer. It also adds per-run and overall summary counts to the metadata.
 */
using ReaderInterface;
using System;
using System.Text.RegularExpressions;
using DataImportGridNS;
using System.Collections.Generic;
using ProteomicsTools.Data.TransitionMeasurement;
using ProteomicsTools.Data;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using GuiTemplates;
using KitFilePackageManagement.FileFormatVersions;
using EnvironmentVariables;

namespace KitFilePackageManagement
{
    public partial class KitImportPanel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Backing delegate for FinalizingPanelData; OnFinalizingKit invokes it.
        /// </summary>
        private FinalizePanelData d;
        public event FinalizePanelData FinalizingPanelData
        {
            // Lock-free subscribe: it retries the combine until no other thread has replaced d
            // between the read and the compare-exchange.
            add
            {
                FinalizePanelData d_old;
                FinalizePanelData d_tmp = this.d;
                do
                {
                    d_old = d_tmp;
                    FinalizePanelData d_new = (FinalizePanelData)Delegate.Combine(d_old, value);
                    d_tmp = System.Threading.Interlocked.CompareExchange(ref this.d, d_new, d_old);
                } while (d_tmp != d_old);
            }
            // Lock-free unsubscribe using the same compare-exchange retry loop as add.
            remove
            {
                FinalizePanelData d_old;
                FinalizePanelData d_tmp = this.d;
                do
                {
                    d_old = d_tmp;
                    FinalizePanelData d_new = (FinalizePanelData)Delegate.Remove(d_old, value);
                    d_tmp = System.Threading.Interlocked.CompareExchange(ref this.d, d_new, d_old);
                } while (d_tmp != d_old);
            }
        }

        /// <summary>
        /// Preview and column-mapping grid; its key indices decide which source columns are checked
        /// and exported.
        /// </summary>
        DataImportGrid_MKII dataGrid = new DataImportGrid_MKII(50);

        /// <summary>
        /// Columns that should be present; if any are unmapped, generateKit asks the user whether
        /// to proceed.
        /// </summary>
        protected EnumMTFKeys[] recommendatColumns = new EnumMTFKeys[] { EnumMTFKeys.FRAGMENT_ION, EnumMTFKeys.SRM_ION_RATIO, EnumMTFKeys.TR_FRAGMENT_ION_AREA, EnumMTFKeys.TR_ORIGINAL_INTEGRATED_PARENT_INTENSITY, EnumMTFKeys.TR_ORIGINAL_INTEGRATED_PRODUCT_INTENSITY, EnumMTFKeys.PRECURSOR_MZ, EnumMTFKeys.REPLICATE_ID, EnumMTFKeys.LIBRARY_SRM_ID };
        /// <summary>
        /// Columns that must be present; if any are unmapped, generateKit refuses to write a kit.
        /// </summary>
        protected EnumMTFKeys[] requiredColumns = new EnumMTFKeys[] { EnumMTFKeys.GENE_ID, EnumMTFKeys.PEPTIDE_SEQUENCE, EnumMTFKeys.MODIFIED_PEPTIDE_SEQUENCE, EnumMTFKeys.PROTEIN_ID, EnumMTFKeys.PRECURSOR_CHARGE, EnumMTFKeys.TYPE_OF_RUN, EnumMTFKeys.PRODUCT_MZ, EnumMTFKeys.TR_FRAGMENT_ION_INTENSITY, EnumMTFKeys.TR_FRAGMENT_ION_RETENTION_TIME, EnumMTFKeys.TR_PARENT_ION_RETENTION_TIME, EnumMTFKeys.TR_LABEL, EnumMTFKeys.TR_ISOTYPE_PROBABILITY, EnumMTFKeys.PRODUCT_CHARGE };

        /// <summary>
        /// Supplies the grid's column labels and maps each key name to the name the grid uses, in
        /// checkColumns.
        /// </summary>
        LibraryImportColumnInfo columnInfo = new LibraryImportColumnInfo(true);

        /// <summary>
        /// Written to the kit metadata as the export version.
        /// </summary>
        private EnvironmentVariables.SoftwareVersionType softwareVersion = SoftwareVersionType.NOT_MENTIONED;

        /// <summary>
        /// Key names used to build each row's entry ID and passed to the kit writer; each must
        /// parse as an EnumMTFKeys name, or loadKitData throws.
        /// </summary>
        public string[] idColumns = KitFileManager.getDefaultColumnsForFragmentID();

        /// <summary>
        /// Builds only the designer controls; the public constructors chain here before wiring data
        /// and events.
        /// </summary>
        internal KitImportPanel()
        {
            InitializeComponent();
        }

        public KitImportPanel(AssayTypes[] typeSelection, EnvironmentVariables.SoftwareVersionType softwareVersion = EnvironmentVariables.SoftwareVersionType.NOT_MENTIONED, bool autoRemoveDuplicates = false) : this()
        {
            foreach (AssayTypes t in typeSelection)
            {
                // Each item carries the AssayTypes value itself, which parseKitMeta later reads
                // back as the kit type.
                typeCombo.Items.Add(new RadListDataItem(t.ToString(), t));
            }
            this.autoRemoveDuplicates = autoRemoveDuplicates;
            this.softwareVersion = softwareVersion;

            // Selects the first assay type, so typeSelection is expected to contain at least one
            // entry.
            typeCombo.SelectedIndex = 0;

            // Attached before any file is set; from here on, every separator change re-reads the
            // file into the preview.
            separatorCombo.SelectedIndexChanged += separatorCombo_SelectedIndexChanged;
            dataGrid.Dock = DockStyle.Fill;
            dataGridSplit.Controls.Add(dataGrid);
            dataGrid.addColLabels(columnInfo);

            idTextBox.TextChanging += idTextBox_TextChanging;
            idTextBox.TextChanged += idTextBox_TextChanged;

            iconLabel.Image = Properties.Resources.VERSION_FILE_ICO.ToBitmap();
            iconBrowseLink.Click += browseIcoLink_Click;
        }

        /// <summary>
        /// Runs all the wiring of the other constructor first, so the separator handler is already
        /// active when setFile runs.
        /// </summary>
        public KitImportPanel(string file, AssayTypes[] typeSelection, EnvironmentVariables.SoftwareVersionType softwareVersion = EnvironmentVariables.SoftwareVersionType.NOT_MENTIONED, bool autoRemoveDuplicates=false) : this(typeSelection, softwareVersion, autoRemoveDuplicates)
        {
            setFile(file);
        }

        /// <summary>
        /// Marks an empty ID in warning yellow and copies the ID into the name box. Any ID edit
        /// therefore overwrites a name the user typed.
        /// </summary>
        private void idTextBox_TextChanged(object sender, EventArgs e)
        {
            System.Drawing.Color c = System.Drawing.Color.White;
            if (string.IsNullOrEmpty(idTextBox.Text))
                c = TemplateColors.UI_ELEMENT_WARNING_YELLOW;
            idTextBox.TextBoxElement.TextBoxItem.BackColor = c;
            idTextBox.TextBoxElement.Fill.BackColor = c;
            nameTextBox.Text = idTextBox.Text;
        }

        /// <summary>
        /// Rejects any edit whose result is non-empty and is not 1–20 word characters: "Kit_01"
        /// passes, "Kit 01" or a 21-character ID is refused, and clearing the box is allowed.
        /// </summary>
        private void idTextBox_TextChanging(object sender, TextChangingEventArgs e)
        {
            e.Cancel = !string.IsNullOrEmpty(e.NewValue) && !ruleRegex.IsMatch(e.NewValue);
        }

        /// <summary>
        /// Lets the user pick an .ico file, scales it to 16×16 and shows it in iconLabel in place
        /// of the default icon. The dialog is disposed whether or not a file was chosen.
        /// </summary>
        private void browseIcoLink_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFolderDialog = SmartFileDialog.getOpenFileDialog("BrowseIcon");
            openFolderDialog.Filter = "Icon (*.ico)|*.ico";
            if (openFolderDialog.ShowDialog() == DialogResult.OK)
            {
                System.Drawing.Image ico = System.Drawing.Image.FromFile(openFolderDialog.FileName);
                ico = EnvironmentVariables.Util.Resize(ico, 16, 16);
                iconLabel.Image = ico;
            }

            openFolderDialog.Dispose();
        }

        /// <summary>
        /// Re-reads the current file with the newly selected separator so the preview matches it.
        /// </summary>
        void separatorCombo_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            doSetFile(file);
        }

        /// <summary>
        /// Source path set by setFile; read again in full by loadKitData at generation time.
        /// </summary>
        private string file;
        /// <summary>
        /// When true, loadKitData writes only the first row for each entry ID.
        /// </summary>
        private bool autoRemoveDuplicates;

        /// <summary>
        /// Replacing this with null disables the recommended-column check, because checkColumns
        /// returns an empty list for null.
        /// </summary>
        public ProteomicsTools.Data.TransitionMeasurement.EnumMTFKeys[] RecommendatColumns
        {
            get { return recommendatColumns; }
            set { recommendatColumns = value; }
        }

        /// <summary>
        /// Replacing this with null disables the required-column check in the same way.
        /// </summary>
        public ProteomicsTools.Data.TransitionMeasurement.EnumMTFKeys[] RequiredColumns
        {
            get { return requiredColumns; }
            set { requiredColumns = value; }
        }

        /// <summary>
        /// Order matters: the path is stored before determineSeparatorSign reads it. A detected
        /// separator can fire the combo handler and reload the preview once before doSetFile loads
        /// it again.
        /// </summary>
        public void setFile(string file)
        {
            this.file = file;
            idTextBox.Text = getIDSuggestionForPanelFile(file);
            determineSeparatorSign();
            doSetFile(file);
        }

        /// <summary>
        /// Loads at most 60 lines, header included, into the grid for preview and mapping, not the
        /// whole file.
        /// </summary>
        private void doSetFile(string file)
        {
            string[,] data = getDataMatrix(file, getSelectedSeparator(), 60);
            dataGrid.setData(data);
            dataGrid.rebuild();
        }

        /// <summary>
        /// Returns a matrix indexed [column, row]. The column count m comes from a plain Split of
        /// the first line, and later rows use ContextSplit. Extra cells are dropped and short rows
        /// leave nulls. Example: header "a,b,c" gives m = 3; a row "1,2" leaves [2, row] null. A
        /// negative maxRows reads every line.
        /// </summary>
        private string[,] getDataMatrix(string file, char separator, int maxRows = -1)
        {
            IReader reader = new FileReader(file);
            List<string> lines = new List<string>();

            // determine size of matrix
            string line = reader.ReadLine();
            int m = (line).Split(separator).Length;
            lines.Add(line);
            // The next line is read before the count check, so once the limit is hit one extra
            // line is read and discarded.
            while ((line = reader.ReadLine()) != null && (maxRows < 0 || lines.Count < maxRows))
            {
                lines.Add(line);
            }
            reader.Close();

            string[,] retVal = new string[m, lines.Count];

            int i = 0;
            foreach (string str in lines)
            {
                string[] arr = str.ContextSplit(separator);
                for (int j = 0; j < m; j++)
                {
                    if (j < retVal.GetLength(0) && i < retVal.GetLength(1) && j < arr.Length)
                        retVal[j, i] = arr[j];
                }
                i++;
            }

            return retVal;
        }

        /// <summary>
        /// Picks the longest run of word characters in the file name, each run capped at 20
        /// characters. "my-panel_v2.csv" yields "my", "panel_v2" and "csv", so the result is
        /// "panel_v2". Ties keep the earlier match, and a name with no word characters gives "".
        /// The result always satisfies ruleRegex.
        /// </summary>
        public static string getIDSuggestionForPanelFile(string file)
        {
            FileInfo fi = new FileInfo(file);
            string suggestion = "";
            foreach (Match match in suggestionRegex.Matches(fi.Name))
            {
                if (match.Success && match.Length > suggestion.Length)
                {
                    suggestion = match.Value;
                }
            }

            return suggestion;
        }

        /// <summary>
        /// suggestionRegex finds candidate runs in file names; ruleRegex is the whole-string rule
        /// the ID box enforces.
        /// </summary>
        private static Regex suggestionRegex = new Regex(@"\w{1,20}", RegexOptions.Compiled);
        private static Regex ruleRegex = new Regex(@"^\w{1,20}$", RegexOptions.Compiled);

        /// <summary>
        /// Returns Retry when required columns are missing or the user declines to proceed, and OK
        /// after a kit is written. Subscribers receive the same metadata dictionary that is written
        /// at the end, after loadKitData has added its summary entries.
        /// </summary>
        public DialogResult generateKit(out KitFileManager kit, string destination)
        {
            DialogResult result = DialogResult.Retry;
            kit = null;
            List<string> requiredList = checkColumns(requiredColumns);
            if (requiredList.Count > 0)
            {
                // The dialog result is ignored here; result stays Retry.
                showMissingColumns(requiredList, false);
            }
            else
            {
                // showMissingColumns returns Yes when nothing is missing, so a complete mapping
                // goes straight to writing.
                result = showMissingColumns(checkColumns(recommendatColumns), true);
                if (result == DialogResult.Yes)
                {
                    dataGrid.checkNew();
                    result = DialogResult.OK;

                    Dictionary<string, string> kitMeta;
                    kitMeta = parseKitMeta();

                    OnFinalizingKit(new FinalizePanelDataArgs(null, kitMeta));

                    VersionableKitFileWriter writer = KitFileManager.getKitFileWriter(destination, idColumns);
                    loadKitData(kitMeta, writer);
                    // Metadata is set after the data rows because loadKitData fills in the summary
                    // keys while it streams.
                    writer.SetMeta(kitMeta);
                    writer.Close();
                }
                else
                    result = DialogResult.Retry;
            }

            return result;
        }

        void OnFinalizingKit(FinalizePanelDataArgs args)
        {
            if (d != null)
                d(this, args);
        }

        /// <summary>
        /// Prefixes the ID with a timestamp and joins them with "_", or returns the timestamp alone
        /// when the ID box is blank.
        /// </summary>
        public string getKitIDString()
        {
            string id = Util.getTimeStampString();
            if (!string.IsNullOrWhiteSpace(idTextBox.Text))
                id += "_" + idTextBox.Text;
            return id;
        }

        /// <summary>
        /// Writes a tab-separated header of every grid key that parses as EnumMTFKeys, in the
        /// dictionary's enumeration order. It then streams each source row, keeping only those
        /// columns in that order, whatever separator the source uses. It also counts distinct
        /// proteins, peptides and precursors overall and per replicate, and stores the summaries in
        /// meta.
        /// </summary>
        private void loadKitData(Dictionary<string, string> meta, VersionableKitFileWriter writer)
        {
            Dictionary<string, int> keyIndices = dataGrid.getKeyIndices();

            Dictionary<EnumMTFKeys, int> keys = new Dictionary<EnumMTFKeys, int>();
            List<EnumMTFKeys> validKeys = new List<EnumMTFKeys>();

            string line = "";
            string tab = "";
            EnumMTFKeys key;
            foreach (KeyValuePair<string, int> kvp in keyIndices)
            {
                if (Enum.TryParse(kvp.Key, out key))
                {
                    keys.Add(key, kvp.Value);
                    validKeys.Add(key);
                    line += tab + key.ToString();
                    tab = "\t";
                }
            }
            writer.WriteLine(line);

            IReader reader = new FileReader(file);
            // The source's first line is treated as the header and not exported.
            reader.ReadLine(); // jump over first line
            char separator = getSelectedSeparator();

            HashSet<string> setProteinGroups = new HashSet<string>();
            HashSet<string> setProteinIds = new HashSet<string>();
            HashSet<string> setPeptides = new HashSet<string>();
            HashSet<string> setModPeptides = new HashSet<string>();
            HashSet<string> missingTargets = new HashSet<string>();
            HashSet<string> setPrecursors = new HashSet<string>();
            int countCompleteLibEntries = 0;
            int countIncompleteLibEntries = 0;
            int rowCount = 0;
            bool missingTargetsAnnotated = false;

            var keyColumns = new EnumMTFKeys[idColumns.Length];
            for (int i = 0; i < idColumns.Length; i++)
            {
                keyColumns[i] = (EnumMTFKeys)Enum.Parse(typeof(EnumMTFKeys), idColumns[i]);
            }

            Dictionary<string, SummaryInfo> runMap = new Dictionary<string, SummaryInfo>();

            HashSet<string> includedEntries = new HashSet<string>();

            while ((line = reader.ReadLine()) != null)
            {
                // Rebuilds line as the projected, tab-joined row; the raw text is no longer needed
                // after the split.
                string idString = "";
                string[] arr = line.ContextSplit(separator);

                line = "";
                tab = "";
                var info = new Dictionary<EnumMTFKeys, object>();
                foreach (EnumMTFKeys k in validKeys)
                {
                    info[k] = arr[keys[k]];
                    line += tab + arr[keys[k]];
                    tab = "\t";
                }

                idString = KitFileManager.getEntryIDString(info, keyColumns);

                // Evaluates as (not seen AND auto) OR (not auto): without autoRemoveDuplicates
                // every row passes; with it, only the first row per ID string does.
                if (!includedEntries.Contains(idString) && autoRemoveDuplicates || !autoRemoveDuplicates)
                {
                    includedEntries.Add(idString);

                    string runId = getIdentifier(info, EnumMTFKeys.REPLICATE_ID);
                    string proteinId = getIdentifier(info, EnumMTFKeys.PROTEIN_ID);
                    string detected = getIdentifier(info, EnumMTFKeys.TR_DETECTEDINA_RUN);
                    bool isDetected = true;
                    // A row is counted incomplete only when its detected value parses as false. An
                    // empty, missing or unparseable value counts as complete.
                    if (!string.IsNullOrEmpty(detected) && bool.TryParse(detected, out isDetected) && !isDetected)
                    {
                        countIncompleteLibEntries++;
                    }
                    else
                        countCompleteLibEntries++;

                    string missing = getIdentifier(info, EnumMTFKeys.TARGET_MISSING_FROM_KIT);
                    bool isMissing = true;
                    // Any non-empty value marks the file as annotated, even one that does not
                    // parse. Only a value that parses true records the peptide as a missing
                    // target.
                    if (!string.IsNullOrEmpty(missing))
                    {
                        missingTargetsAnnotated = true;
                        if (bool.TryParse(missing, out isMissing) && isMissing)
                            missingTargets.Add(getIdentifier(info, EnumMTFKeys.PEPTIDE_SEQUENCE));
                    }

                    // Per-run summaries exist only for rows with a replicate ID. Protein IDs are
                    // split on ';' only inside this block, so rows without one add to protein
                    // groups but not to the protein-ID count.
                    if (!string.IsNullOrEmpty(runId))
                    {
                        SummaryInfo summary;
                        if (!runMap.TryGetValue(runId, out summary))
                        {
                            summary = new SummaryInfo();
                            runMap.Add(runId, summary);
                        }
                        if (!string.IsNullOrEmpty(proteinId))
                        {
                            string[] proteinIds = proteinId.Split(';');
                            foreach (string id in proteinIds)
                            {
                                setProteinIds.Add(id);
                                summary.proteinIds.Add(id);
                            }
                        }
                        // The unsplit protein string counts as one group, so "P1;P2" is one group
                        // and two protein IDs.
                        summary.proteinGroups.Add(proteinId);

                        summary.peptides.Add(getIdentifier(info, EnumMTFKeys.PEPTIDE_SEQUENCE));
                        summary.modifiedPeptides.Add(getIdentifier(info, EnumMTFKeys.MODIFIED_PEPTIDE_SEQUENCE));
                        summary.precursor.Add(getIdentifier(info, EnumMTFKeys.MODIFIED_PEPTIDE_SEQUENCE, EnumMTFKeys.PRECURSOR_CHARGE));
                        summary.fragmentCount++;
                    }

                    setProteinGroups.Add(proteinId);
                    setModPeptides.Add(getIdentifier(info, EnumMTFKeys.MODIFIED_PEPTIDE_SEQUENCE));
                    setPrecursors.Add(getIdentifier(info, EnumMTFKeys.MODIFIED_PEPTIDE_SEQUENCE, EnumMTFKeys.PRECURSOR_CHARGE));
                    setPeptides.Add(getIdentifier(info, EnumMTFKeys.PEPTIDE_SEQUENCE));

                    rowCount++;
                    writer.WriteLine(line);

                    // Flushes the writer every 1000 written rows.
                    if (rowCount == 1000)
                    {
                        rowCount = 0;
                        writer.Flush();
                    }

                }
            }

            reader.Close();

            // NaN marks figures this import cannot supply. The missing-target count is NaN unless
            // at least one row annotated TARGET_MISSING_FROM_KIT.
            string overviewInfo = SpectralLibraryExtension.getGenesisExperimentOverviewString(
                new Tuple<string, string>(double.NaN.ToString(), setProteinGroups.Count.ToString()),
                new Tuple<string, string>(double.NaN.ToString(), setProteinIds.Count.ToString()),
                new Tuple<string, string>(double.NaN.ToString(), double.NaN.ToString()),
                new Tuple<string, string>(setPeptides.Count.ToString(), double.NaN.ToString()),
                new Tuple<string, string>(setModPeptides.Count.ToString(), double.NaN.ToString()),
                new Tuple<string, string>(setPrecursors.Count.ToString(), double.NaN.ToString()),
                new Tuple<string, string>(missingTargetsAnnotated ? missingTargets.Count.ToString() : double.NaN.ToString(), double.NaN.ToString()),
                new Tuple<string, string>(countCompleteLibEntries.ToString(), (countCompleteLibEntries + countIncompleteLibEntries).ToString()), string.Empty, LibraryGenerationType.Imported, false);
            meta[SpectralLibraryExtension.KIT_EXPERIMENT_SUMMARY_INFO_KEY] = overviewInfo;

            // Adds one summary entry per replicate ID, with the ID used for both the run name and
            // the sample name.
            foreach (var runKVP in runMap)
            {
                string summaryRunKey = SpectralLibraryExtension.getGenesisRunSummaryKey(runKVP.Key, "", runKVP.Key);
                meta[summaryRunKey] = SpectralLibraryExtension.getGenesisRunSummaryInfo(new Tuple<string, string>(string.Empty, runKVP.Value.proteinGroups.Count.ToString()),
                    new Tuple<string, string>(string.Empty, runKVP.Value.proteinIds.Count.ToString()),
                    runKVP.Value.peptides.Count, runKVP.Value.modifiedPeptides.Count, runKVP.Value.precursor.Count, runKVP.Value.fragmentCount,
                   "N/A", "N/A", true);
            }
        }

        /// <summary>
        /// Concatenates the values of the given keys that the row holds; unmapped keys add nothing.
        /// Modified sequence "PEPTIDEK" with charge "2" gives precursor key "PEPTIDEK2", and a row
        /// with none of the keys gives "".
        /// </summary>
        private string getIdentifier(Dictionary<EnumMTFKeys, object> line, params EnumMTFKeys[] keys)
        {
            string ret = "";
            foreach (EnumMTFKeys key in keys)
            {
                if (line.ContainsKey(key))
                {
                    ret += line[key].ToString();
                }
            }
            return ret;
        }

        /// <summary>
        /// Name comes from the name box, type from the selected item's AssayTypes value, and the
        /// date is local time in a sortable 24-hour format. Kits created here are marked as not
        /// read-only.
        /// </summary>
        private Dictionary<string, string> parseKitMeta()
        {
            Dictionary<string, string> kitMeta = new Dictionary<string, string>();
            kitMeta[KitFileManager.NAME] = nameTextBox.Text;
            kitMeta[KitFileManager.EXPORTVERSION] = softwareVersion.ToString();
            kitMeta[KitFileManager.TYPE] = typeCombo.SelectedItem.Value.ToString();
            kitMeta[KitFileManager.DATE] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            kitMeta[KitFileManager.READONLY] = "FALSE";

            return kitMeta;
        }


        /// <summary>
        /// Maps each key through columnInfo.parse and returns the mapped names the grid does not
        /// have. Keys that parse to null are skipped rather than reported. A null array gives an
        /// empty list.
        /// </summary>
        private List<string> checkColumns(EnumMTFKeys[] columns)
        {
            List<string> retVal = new List<string>();

            if (columns != null)
            {
                Dictionary<string, int> keyIndices = dataGrid.getKeyIndices();

                foreach (EnumMTFKeys key in columns)
                {
                    var correctedKey = columnInfo.parse(key.ToString());
                    if (correctedKey != null && !keyIndices.ContainsKey(correctedKey))
                    {
                        retVal.Add(correctedKey);
                    }
                }
            }
            return retVal;
        }

        private DialogResult showMissingColumns(List<string> missing, bool allowProceed)
        {
            if (missing.Count > 0)
            {
                // Sets RadMessageBox's non-public static radMessageBoxForm field to null before
                // Show.
                FieldInfo radMessageBoxFormInfo = typeof(RadMessageBox).GetField("radMessageBoxForm", BindingFlags.Static | BindingFlags.NonPublic);
                radMessageBoxFormInfo.SetValue(null, null);

                string message = "<html>The following columns could not be detected, but are ";
                message += allowProceed ? "highly recommendet!" : "required!";
                foreach (string s in missing)
                {
                    message += "<br><b>" + s + "</b>";
                }

                // Recommended columns get Yes/No so the user can continue; required columns get
                // only OK, because generation cannot go on.
                if (allowProceed)
                {
                    message += "<br><br>Do you want to proceed anyway?<br></html>";
                    return RadMessageBox.Show(this.FindForm(), message, "Missing Columns", MessageBoxButtons.YesNo, RadMessageIcon.Exclamation);
                }
                else
                {
                    message += "<br></html>";
                    return RadMessageBox.Show(this.FindForm(), message, "Missing Columns", MessageBoxButtons.OK, RadMessageIcon.Error);
                }
            }

            // Nothing missing counts as consent to proceed.
            return DialogResult.Yes;
        }

        /// <summary>
        /// Falls back to ',' when nothing is selected. The item text "\t" is a backslash and a t,
        /// so it is mapped to a real tab; any other item uses its first character.
        /// </summary>
        private char getSelectedSeparator()
        {
            char separator = ',';
            if (separatorCombo.SelectedItem != null && separatorCombo.SelectedItem.Text.Equals(@"\t"))
                separator = '\t';
            else if (separatorCombo.SelectedItem != null)
                separator = separatorCombo.SelectedItem.Text[0];

            return separator;
        }

        /// <summary>
        /// Guesses the separator from the first line and selects the matching combo entry, writing
        /// tab as the item text "\t". Any read or detection error is swallowed, leaving the current
        /// selection and falling back to the default.
        /// </summary>
        private void determineSeparatorSign()
        {
            IReader reader = null;
            try
            {
                reader = new FileReader(file);
                string firstLine = reader.ReadLine();
                char? sep = FileUtil.getSeparator(firstLine);
                if (sep.HasValue)
                {
                    string val = sep.Value.Equals('\t') ? @"\t" : sep.Value.ToString();
                    separatorCombo.SelectedValue = val;
                }
            }
            catch { }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// The empty area below the main attributes, returned so callers can add their own
        /// attribute controls.
        /// </summary>
        public RadPanel CustomAttributesPanel
        {
            get { return customAttributesPanel; }
        }
    }
}
