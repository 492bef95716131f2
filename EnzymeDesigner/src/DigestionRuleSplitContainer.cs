using System;
using System.Drawing;
using System.Windows.Forms;
using Digestion.Enzyme;
using GuiTemplates;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace EnzymeDesigner
{
    /// <summary>
    /// The digest rules of the data folder (EnzymeManager, DigestRules.txt): the enzymes listed
    /// on the left, the selected one's name and cleavage sites edited on the right. "New" starts
    /// an empty rule, "Save" writes the rule in the editor, "Remove" takes the selected one out.
    /// Unsaved edits are asked about before another enzyme is shown or the page is left.
    /// </summary>
    public class DigestionRuleSplitContainer : SplitContainerTemplate
    {
        private RadTreeView enzymeList = new RadTreeView();
        private RadTextBox nameBox = new RadTextBox();
        private RadTextBox ruleBox = new RadTextBox();
        private LinkLabelTemplate newLink = new LinkLabelTemplate("New");
        private LinkLabelTemplate removeLink = new LinkLabelTemplate("Remove");
        private LinkLabelTemplate saveLink = new LinkLabelTemplate("Save");

        /// <summary>
        /// The saved name of the enzyme in the editor; null for a new one.
        /// </summary>
        private string editedName;
        private bool changed;
        private bool showing;

        public DigestionRuleSplitContainer(string dataDirPath) : base(Orientation.Vertical)
        {
            EnzymeManager.buildInstance(dataDirPath);

            SplitPanelTemplate listPanel = new SplitPanelTemplate();
            listPanel.Padding = new Padding(0, 0, 1, 0);
            listPanel.SizeInfo.RelativeRatio = new SizeF(.25f, 1f);
            listPanel.SizeInfo.MinimumSize = new Size(140, 0);

            enzymeList.Dock = DockStyle.Fill;
            enzymeList.TreeIndent = 0;
            enzymeList.SelectedNodeChanging += enzymeList_SelectedNodeChanging;
            enzymeList.SelectedNodeChanged += enzymeList_SelectedNodeChanged;

            FlowLayoutPanel listLinks = buildLinkPanel(newLink, removeLink);
            newLink.Click += newLink_Click;
            removeLink.Click += removeLink_Click;

            // Docked controls are laid out from the last added, so the fill comes first.
            listPanel.Controls.Add(enzymeList);
            listPanel.Controls.Add(listLinks);
            listPanel.Controls.Add(buildLabel("Digest Rules", FontStyle.Bold));

            SplitPanelTemplate editPanel = new SplitPanelTemplate();
            editPanel.Padding = new Padding(10, 5, 10, 5);

            nameBox.Dock = DockStyle.Top;
            nameBox.NullText = "Name";
            nameBox.TextChanged += editor_TextChanged;
            ruleBox.Dock = DockStyle.Top;
            ruleBox.NullText = "[KR]|[^P]";
            ruleBox.TextChanged += editor_TextChanged;

            RadLabel syntaxLabel = buildLabel("A cleavage site is written as the residue before the cut, '|', the residue after it. "
                + "A side is one residue (K), a set ([KR]), an excluded set ([^P]) or empty for any residue. "
                + "Several sites are separated by commas, e.g. Trypsin is [KR]|[^P].", FontStyle.Regular);
            syntaxLabel.LabelElement.TextWrap = true;
            syntaxLabel.Height = 50;

            saveLink.Click += saveLink_Click;

            editPanel.Controls.Add(buildLinkPanel(saveLink));
            editPanel.Controls.Add(syntaxLabel);
            editPanel.Controls.Add(ruleBox);
            editPanel.Controls.Add(buildLabel("Cleavage sites", FontStyle.Regular));
            editPanel.Controls.Add(nameBox);
            editPanel.Controls.Add(buildLabel("Name", FontStyle.Regular));

            this.SplitPanels.Add(listPanel);
            this.SplitPanels.Add(editPanel);

            buildList(null);
        }

        /// <summary>
        /// Asks about unsaved edits: Yes saves them (and stays when they cannot be saved), No drops
        /// them, Cancel stays. Returns whether the editor may be left.
        /// </summary>
        public bool loosingFocus()
        {
            if (!changed)
            {
                return true;
            }
            string name = editedName ?? (nameBox.Text.Trim().Length > 0 ? nameBox.Text.Trim() : "the new digest rule");
            DialogResult res = RadMessageBox.Show(this.FindForm(), "Do you want to save the changes you made to '" + name + "'?", "Unsaved changes", MessageBoxButtons.YesNoCancel, RadMessageIcon.Question);
            if (res == DialogResult.Yes)
            {
                return save();
            }
            if (res == DialogResult.No)
            {
                show(editedName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lists the enzymes in file order and selects the named one, or the first.
        /// </summary>
        private void buildList(string selectName)
        {
            enzymeList.BeginUpdate();
            enzymeList.Nodes.Clear();
            RadTreeNode first = null;
            RadTreeNode match = null;
            foreach (string name in EnzymeManager.getInstance().getAllEnzymeNames())
            {
                RadTreeNode node = new RadTreeNode(name);
                enzymeList.Nodes.Add(node);
                first = first ?? node;
                if (match == null && string.Equals(name, selectName, StringComparison.OrdinalIgnoreCase))
                {
                    match = node;
                }
            }
            enzymeList.EndUpdate();
            RadTreeNode selected = match ?? first;
            enzymeList.SelectedNode = selected;
            show(selected == null ? null : selected.Text);
        }

        /// <summary>
        /// Shows the named enzyme in the editor; null shows an empty new rule.
        /// </summary>
        private void show(string name)
        {
            IEnzyme enzyme = name == null ? null : EnzymeManager.getInstance().getEnzyme(name);
            showing = true;
            editedName = enzyme == null ? null : enzyme.getName();
            nameBox.Text = enzyme == null ? "" : enzyme.getName();
            ruleBox.Text = enzyme == null ? "" : enzyme.getRule();
            showing = false;
            changed = false;
            removeLink.Enabled = enzyme != null;
        }

        /// <summary>
        /// Writes the rule in the editor; a rule that cannot be read is reported and not saved.
        /// </summary>
        private bool save()
        {
            try
            {
                EnzymeManager.getInstance().saveEnzyme(editedName, nameBox.Text, ruleBox.Text);
            }
            catch (FormatException e)
            {
                RadMessageBox.Show(this.FindForm(), e.Message, "Invalid digest rule", MessageBoxButtons.OK, RadMessageIcon.Error);
                return false;
            }
            changed = false;
            buildList(nameBox.Text.Trim());
            return true;
        }

        private void enzymeList_SelectedNodeChanging(object sender, RadTreeViewCancelEventArgs e)
        {
            e.Cancel = !loosingFocus();
        }

        private void enzymeList_SelectedNodeChanged(object sender, RadTreeViewEventArgs e)
        {
            show(e.Node == null ? null : e.Node.Text);
        }

        private void editor_TextChanged(object sender, EventArgs e)
        {
            if (!showing)
            {
                changed = true;
            }
        }

        private void newLink_Click(object sender, EventArgs e)
        {
            if (loosingFocus())
            {
                enzymeList.SelectedNode = null;
                show(null);
                nameBox.Focus();
            }
        }

        private void saveLink_Click(object sender, EventArgs e)
        {
            save();
        }

        private void removeLink_Click(object sender, EventArgs e)
        {
            if (editedName != null && RadMessageBox.Show(this.FindForm(), "Do you want to remove the digest rule '" + editedName + "'?", "Remove digest rule", MessageBoxButtons.YesNo, RadMessageIcon.Question) == DialogResult.Yes)
            {
                EnzymeManager.getInstance().removeEnzyme(editedName);
                changed = false;
                buildList(null);
            }
        }

        private static RadLabel buildLabel(string text, FontStyle style)
        {
            RadLabel label = new RadLabel();
            label.Text = text;
            label.AutoSize = false;
            label.Height = 23;
            label.Dock = DockStyle.Top;
            label.TextAlignment = ContentAlignment.MiddleLeft;
            label.Font = new Font(label.Font, style);
            return label;
        }

        private static FlowLayoutPanel buildLinkPanel(params LinkLabelTemplate[] links)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Dock = DockStyle.Bottom;
            panel.Height = 26;
            panel.Padding = new Padding(2, 5, 2, 0);
            panel.Controls.AddRange(links);
            return panel;
        }
    }
}
