using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using EnvironmentVariables;
using GuiTemplates;
using ProteomicsTools.Parser.Fasta;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Parsing;
using ProteomicssGuiTemplate.RuleEditor;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace ProteomicsTools.GUIElements
{
    /// <summary>
    /// The managed protein databases (the .bgsfasta files of the managed FASTA folder): lists
    /// them, imports a FASTA text file with a header parsing rule and removes one. The rules are
    /// kept by name in the rule database, an XML file written with the default rules on first
    /// use. A rule is a '$'-separated row of keywords ([ProteinId], ...) and the text that stands
    /// between them in the header, e.g. "|$[ProteinId]$|$[ProteinName]$ $..."; a keyword's value
    /// runs from the text before it to the text after it (or to the end of the header). Rules are
    /// edited with the parsing rule editor; [ProteinId] groups the proteins for inference.
    /// </summary>
    public class FASTADBManagementPanel : BorderlessPanel
    {
        private const char DELIMITER = '$';
        private static readonly string INFERENCE_KEYWORD = "[" + KeywordMightyEnumMap.PROTEINID + "]";
        private static readonly Regex KEYWORD_TOKEN = new Regex(@"^\[(\w+)\]$");

        private static readonly string[][] DEFAULT_RULES = new string[][]
        {
            new string[] { "UniProt", "|$[ProteinId]$|$[ProteinName]$ $[ProteinDescription]$ OS=$[Organism]$ GN=$[GeneId]$ $" },
            new string[] { "First word", "[ProteinId]$ $" }
        };

        private readonly string managedFastaPath;
        private readonly string fastaRuleDBPath;

        private RadListControl databaseList = new RadListControl();
        private RadDropDownList ruleList = new RadDropDownList();
        private LinkLabelTemplate editRuleLink = new LinkLabelTemplate("Edit Rule...");
        private LinkLabelTemplate importLink = new LinkLabelTemplate("Import FASTA...");
        private LinkLabelTemplate removeLink = new LinkLabelTemplate("Remove");

        /// <summary>
        /// The temp folder and the edition are taken as the settings page passes them; the import
        /// needs neither (the managed file is written through its own temporary file).
        /// </summary>
        public FASTADBManagementPanel(string managedFastaPath, string tempDir, string fastaRuleDBPath, SoftwareVersionType softwareVersion)
        {
            this.managedFastaPath = managedFastaPath;
            this.fastaRuleDBPath = fastaRuleDBPath;
            Directory.CreateDirectory(managedFastaPath);
            this.Padding = new Padding(10, 5, 10, 5);

            RadLabel title = new RadLabel();
            title.Text = "Protein Databases";
            title.AutoSize = false;
            title.Height = 23;
            title.Dock = DockStyle.Top;
            title.TextAlignment = ContentAlignment.MiddleLeft;
            title.Font = new Font(title.Font, FontStyle.Bold);

            RadLabel ruleLabel = new RadLabel();
            ruleLabel.Text = "Header parsing rule:";
            ruleList.Width = 200;
            editRuleLink.Click += editRuleLink_Click;
            FlowLayoutPanel rulePanel = buildLinkPanel(DockStyle.Top, ruleLabel, ruleList, editRuleLink);

            importLink.Click += importLink_Click;
            removeLink.Click += removeLink_Click;
            FlowLayoutPanel databaseLinks = buildLinkPanel(DockStyle.Bottom, importLink, removeLink);

            databaseList.Dock = DockStyle.Fill;

            // Docked controls are laid out from the last added, so the fill comes first.
            this.Controls.Add(databaseList);
            this.Controls.Add(databaseLinks);
            this.Controls.Add(rulePanel);
            this.Controls.Add(title);

            buildRuleList(null);
            buildDatabaseList();
        }

        /// <summary>
        /// Imports and rule edits are written at once, so the page may always be left.
        /// </summary>
        public bool loosingFocus()
        {
            return true;
        }

        /// <summary>
        /// Reads the FASTA text file with the chosen header parsing rule and saves it into the
        /// managed folder as "date_time_name.bgsfasta", named after the file.
        /// </summary>
        public void importFASTA(string fastaPath)
        {
            string template;
            if (!loadRules().TryGetValue(ruleList.Text, out template))
            {
                RadMessageBox.Show(this.FindForm(), "Choose a header parsing rule first.", "Import FASTA", MessageBoxButtons.OK, RadMessageIcon.Info);
                return;
            }
            string name = Path.GetFileNameWithoutExtension(fastaPath);
            ManagedFASTAFile fasta = ManagedFASTAFile.fromTextFile(fastaPath);
            fasta.ParsingRule = toParsingRule(template);
            fasta.Name = name;
            fasta.saveAs(Path.Combine(managedFastaPath, DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + name));
            buildDatabaseList();
        }

        private void buildDatabaseList()
        {
            databaseList.Items.Clear();
            foreach (string path in Directory.GetFiles(managedFastaPath, "*" + ManagedFASTAFile.FASTAFILEEXTENSION).OrderBy(x => x))
            {
                ManagedFASTAFile fasta = new ManagedFASTAFile(path);
                string created = fasta.DateCreated.HasValue ? ", " + fasta.DateCreated.Value.ToString("yyyy-MM-dd HH:mm") : "";
                databaseList.Items.Add(new RadListDataItem(fasta.Name + " (" + fasta.OriginalFileName + ", " + fasta.NrOfEntries + " entries" + created + ")", path));
            }
        }

        private void buildRuleList(string selectName)
        {
            Dictionary<string, string> rules = loadRules();
            ruleList.Items.Clear();
            foreach (string name in rules.Keys)
            {
                ruleList.Items.Add(new RadListDataItem(name, name));
            }
            ruleList.SelectedIndex = Math.Max(0, rules.Keys.ToList().IndexOf(selectName ?? ""));
        }

        /// <summary>
        /// The rules by name, in file order; a missing rule database is written with the defaults.
        /// </summary>
        private Dictionary<string, string> loadRules()
        {
            Dictionary<string, string> rules = new Dictionary<string, string>();
            if (!File.Exists(fastaRuleDBPath))
            {
                foreach (string[] rule in DEFAULT_RULES)
                {
                    rules[rule[0]] = rule[1];
                }
                saveRules(rules);
                return rules;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(fastaRuleDBPath);
            foreach (XmlElement rule in doc.DocumentElement.GetElementsByTagName("Rule"))
            {
                rules[rule.GetAttribute("Name")] = rule.GetAttribute("Template");
            }
            return rules;
        }

        private void saveRules(Dictionary<string, string> rules)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("FASTAParsingRules");
            doc.AppendChild(root);
            foreach (KeyValuePair<string, string> rule in rules)
            {
                XmlElement element = doc.CreateElement("Rule");
                element.SetAttribute("Name", rule.Key);
                element.SetAttribute("Template", rule.Value);
                root.AppendChild(element);
            }
            doc.Save(fastaRuleDBPath);
        }

        /// <summary>
        /// One expression per keyword: the text before it in the rule (other keywords matching
        /// anything), the value, then the text after it or the end of the header. A rule starting
        /// with a keyword starts at the beginning of the header ('>' aside).
        /// </summary>
        private static FASTAParsingRule toParsingRule(string template)
        {
            string[] tokens = template.Split(DELIMITER).Where(x => x.Length > 0).ToArray();
            Dictionary<string, string> patterns = new Dictionary<string, string>();
            StringBuilder before = new StringBuilder(tokens.Length > 0 && KEYWORD_TOKEN.IsMatch(tokens[0]) ? "^>?" : "");
            for (int i = 0; i < tokens.Length; i++)
            {
                Match keyword = KEYWORD_TOKEN.Match(tokens[i]);
                if (!keyword.Success)
                {
                    before.Append(Regex.Escape(tokens[i]));
                    continue;
                }
                string after = i + 1 < tokens.Length && !KEYWORD_TOKEN.IsMatch(tokens[i + 1]) ? Regex.Escape(tokens[i + 1]) + "|" : "";
                patterns[keyword.Groups[1].Value] = before + "(.*?)(?:" + after + "$)";
                before.Append(".*?");
            }
            return new FASTAParsingRule(KeywordMightyEnumMap.PROTEINID, patterns);
        }

        private void importLink_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Import FASTA";
            dialog.Filter = "FASTA (*.fasta;*.fas;*.fa;*.txt)|*.fasta;*.fas;*.fa;*.txt|All files (*.*)|*.*";
            if (dialog.ShowDialog(this.FindForm()) == DialogResult.OK)
            {
                importFASTA(dialog.FileName);
            }
            dialog.Dispose();
        }

        private void removeLink_Click(object sender, EventArgs e)
        {
            RadListDataItem item = databaseList.SelectedItem;
            if (item != null && RadMessageBox.Show(this.FindForm(), "Do you want to remove the protein database '" + item.Text + "'?", "Remove protein database", MessageBoxButtons.YesNo, RadMessageIcon.Question) == DialogResult.Yes)
            {
                File.Delete((string)item.Value);
                buildDatabaseList();
            }
        }

        /// <summary>
        /// Edits the rule named in the rule box; a name not in the rule database makes a new rule.
        /// </summary>
        private void editRuleLink_Click(object sender, EventArgs e)
        {
            string name = ruleList.Text.Trim();
            if (name.Length == 0)
            {
                return;
            }
            Dictionary<string, string> rules = loadRules();
            HashSet<string> keywords = new HashSet<string>(new string[] { KeywordMightyEnumMap.PROTEINID, KeywordMightyEnumMap.UNIPROTID, KeywordMightyEnumMap.GENEID,
                KeywordMightyEnumMap.PROTEINNAME, KeywordMightyEnumMap.PROTEINDESCRIPTION, KeywordMightyEnumMap.ORGANISM }.Select(x => "[" + x + "]"));
            ParsingRuleEditorForm dialog = new ParsingRuleEditorForm(keywords, null, true);
            dialog.Text = "Header Parsing Rule: " + name;
            dialog.StartPosition = FormStartPosition.CenterParent;
            string template;
            dialog.ParsingRuleString = rules.TryGetValue(name, out template) ? template : "";
            if (dialog.ShowDialog(this.FindForm()) == DialogResult.OK)
            {
                if (!dialog.ParsingRuleString.Split(DELIMITER).Contains(INFERENCE_KEYWORD))
                {
                    RadMessageBox.Show(this.FindForm(), "A header parsing rule needs the keyword " + INFERENCE_KEYWORD + ".", "Header parsing rule", MessageBoxButtons.OK, RadMessageIcon.Error);
                }
                else
                {
                    rules[name] = dialog.ParsingRuleString;
                    saveRules(rules);
                    buildRuleList(name);
                }
            }
            dialog.Dispose();
        }

        private static FlowLayoutPanel buildLinkPanel(DockStyle dock, params Control[] controls)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Dock = dock;
            panel.Height = 28;
            panel.Padding = new Padding(0, 3, 0, 0);
            panel.Controls.AddRange(controls);
            return panel;
        }
    }
}
