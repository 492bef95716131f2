/*
 * Shows the stored modifications as a sorted tree in a left-docked side panel. The panel can
 * import more modifications from MaxQuant, ProteinPilot or Proteome Discoverer files, and provides
 * save, save-as and remove links. Each import or delete goes through the ModificationManager
 * singleton and then buildFileList rebuilds the whole tree. When the user picks another node,
 * SelectedNodeChanging calls losingFocus, which may ask about unsaved edits and cancel the change.
 * SelectedNodeChanged then raises SelectionChanged with the chosen modification. Saved state is
 * tracked jointly by IsSaved here and by the designer panel's modificationInfoChanged flag, which
 * both this panel and the designer read and reset.
 */
using GuiTemplates;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CachingFramework;
using ProteomicsTransferObjects;
using ProteomicsTools.Parser.MaxQuantModificationFile;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using DataLayer.ProteinPilotDAO;
using ProteomeDiscovererResultsParser;
using ProteomeDiscovererResultsParser.SqlLiteDAO;
using Telerik.WinControls;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;

namespace ModificationDesigner
{
    /// <summary>
    /// Docked left with a relative width of 15 percent, kept between 140 and 240 pixels wide by
    /// SizeInfo.
    /// </summary>
    public class ModificationListPanel : SplitPanelTemplate
    {
        /// <summary>
        /// Its contents are swapped: initButtonPanel fills it with the normal import, save-as and
        /// save links, and triggerSaveAsForm replaces them with the name input form.
        /// </summary>
        private FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
        private LinkLabelTemplate saveAsLink = new LinkLabelTemplate("Save As...");
        private LinkLabelTemplate saveLink = new LinkLabelTemplate("Save");
        /// <summary>
        /// Appears in the button panel only while the save-as form is open, and it is enabled only
        /// when the selected modification is editable.
        /// </summary>
        private LinkLabelTemplate removeRuleLink = new LinkLabelTemplate("Remove");
        private RadPanel treePanel = new RadPanel();//panel that holds the list of rules
        private RadTreeView ruleList = new RadTreeView();
        /// <summary>
        /// Initialized with an empty delegate so OnSelectionChanged can raise it without a null
        /// check.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged = delegate { };
        /// <summary>
        /// Holds the name typed in the save-as form. buildFileList also reads it after a rebuild to
        /// select the node with that name again.
        /// </summary>
        private RadTextBox input = new RadTextBox();
        private RadPanel searchBoxPanel = new RadPanel();
        private RadTextBox searchTextBox = new RadTextBox();
        private SplitButtonTemplate importModificationsButton;
        private RadMenuItem importFromMaxQuant = new RadMenuItem("MaxQuant");
        private RadMenuItem importFromProteinPilot = new RadMenuItem("Protein Pilot");
        private RadMenuItem importFromProteomeDiscoverer = new RadMenuItem("Proteome Discoverer");
        /// <summary>
        /// Editor for the selected modification; this panel calls its saveModification,
        /// setModification and buildModification, and reads and resets its modificationInfoChanged
        /// flag.
        /// </summary>
        public ModificationDesignerPanel2 modificationDesignerPanel;
        /// <summary>
        /// Set false by designer edits, and losingFocus only prompts the user while it is false;
        /// buildFileList, saves and completed selection changes set it back to true.
        /// </summary>
        public bool IsSaved { get; set; }
        /// <summary>
        /// Set true when a node change starts and reset to false once the change completes with a
        /// non-null modification.
        /// </summary>
        public bool selIndChanging = false;
        /// <summary>
        /// Builds the layout, subscribes every handler and fills the tree;
        /// modificationDesignerPanel must not be null because its Changed event is subscribed here.
        /// </summary>
        public ModificationListPanel(ModificationDesignerPanel2 modificationDesignerPanel)
        {
            Padding = new Padding(0, 0, 1, 0);

            RadLabel label = new RadLabel();
            VerticalScroll.Enabled = true;
            BackColor = Color.White;

            // The split button shows the three import sources, and MaxQuant is the default item.
            importModificationsButton = new SplitButtonTemplate("Import Modifications from ", "");
            importModificationsButton.Text = "Import Modifications from...";
            importModificationsButton.AddItem(importFromMaxQuant);
            importModificationsButton.AddItem(importFromProteinPilot);
            importModificationsButton.AddItem(importFromProteomeDiscoverer);
            importModificationsButton.DefaultItem = importFromMaxQuant;
            importModificationsButton.Size = new Size(240, 16);

            ((VisualElement)SplitPanelElement.Border).ForeColor = TemplateColors.BORDER_DARK;
            SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Relative;
            SizeInfo.RelativeRatio = new SizeF(.15f, .90f);
            SizeInfo.MaximumSize = new Size(240, 0);
            SizeInfo.MinimumSize = new Size(140, 0);
            SplitPanelElement.BackColor = Color.White;

            searchTextBox.Dock = DockStyle.Fill;
            searchTextBox.Location = new Point(1, 1);
            searchTextBox.AutoSize = false;
            searchTextBox.NullText = "Search...";
            searchTextBox.Size = new Size(233, 19);
            searchTextBox.TabIndex = 0;
            searchBoxPanel.Controls.Add(searchTextBox);
            (searchTextBox.GetChildAt(0).GetChildAt(2) as BorderPrimitive).Width = 0;
            searchTextBox.TextChanged += searchTextBox_TextChanged;

            searchBoxPanel.Controls.Add(searchTextBox);
            searchBoxPanel.Dock = DockStyle.Bottom;
            searchBoxPanel.Location = new Point(1, 479);
            searchBoxPanel.Padding = new Padding(3, 2, 3, 0);
            searchBoxPanel.Size = new Size(235, 21);
            searchBoxPanel.TabIndex = 0;

            (searchBoxPanel.GetChildAt(0) as RadPanelElement).Padding = new Padding(1);
            (searchBoxPanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).BoxStyle = BorderBoxStyle.FourBorders;
            (searchBoxPanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).LeftWidth = 0;
            (searchBoxPanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).RightWidth = 0;
            (searchBoxPanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).BottomWidth = 0;
            (searchBoxPanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).TopWidth = 0;
            (searchBoxPanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;

            // initialize the bottom button panel
            buttonPanel.FlowDirection = FlowDirection.TopDown;
            buttonPanel.Dock = DockStyle.Fill;

            saveAsLink.Padding = new Padding(0, 5, 0, 5);
            saveLink.Padding = new Padding(0, 5, 0, 5);
            removeRuleLink.Padding = new Padding(0, 5, 0, 5);

            // layout of the list of modifications
            ruleList.Padding = new Padding(0);
            ruleList.TreeIndent = 0;
            ruleList.ShowNodeToolTips = true;
            treePanel.Height = 300;

            ruleList.TreeViewElement.BorderBoxStyle = BorderBoxStyle.FourBorders;
            ruleList.TreeViewElement.BorderLeftWidth = 0;
            ruleList.TreeViewElement.BorderBottomWidth = 1;
            ruleList.TreeViewElement.BorderTopWidth = 1;
            ruleList.TreeViewElement.BorderRightWidth = 0;
            ruleList.TreeViewElement.BorderTopColor = TemplateColors.BORDER_LIGHT;
            ruleList.TreeViewElement.BorderBottomColor = TemplateColors.BORDER_LIGHT;
            // The tree sorts nodes by text in ascending order, so the order in which buildFileList
            // adds them does not set the display order.
            ruleList.TreeViewElement.SortOrder = SortOrder.Ascending;

            (treePanel.GetChildAt(0) as RadPanelElement).Padding = new Padding(1);
            (treePanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).BoxStyle = BorderBoxStyle.FourBorders;
            (treePanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).LeftWidth = 0;
            (treePanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).RightWidth = 0;
            (treePanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).BottomWidth = 0;
            (treePanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).TopWidth = 0;
            (treePanel.GetChildAt(0).GetChildAt(1) as BorderPrimitive).SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;

            // delete editable rules with the Delete key
            ruleList.KeyDown += ruleList_KeyDown;

            // Fills the button panel with its normal links before the layout is built.
            initButtonPanel();

            // the Modifications text that appears at the top of this panel
            label.Text = "Modifications";
            label.Dock = DockStyle.Top;
            ((RadControl)label).Padding = new System.Windows.Forms.Padding(4, 1, 1, 1);
            label.AutoSize = false;
            label.TextAlignment = ContentAlignment.MiddleLeft;
            label.Height = 23;
            Dock = System.Windows.Forms.DockStyle.Left;

            // Fills the tree before the window handle exists; ModificationListPanel_HandleCreated
            // later passes the resulting selection to the designer.
            buildFileList();

            // container for control buttons like import, save as, save
            RadPanel buttonPanelRadPanel = new RadPanel();
            buttonPanelRadPanel.PanelElement.PanelBorder.BoxStyle = BorderBoxStyle.FourBorders;
            buttonPanelRadPanel.PanelElement.PanelBorder.LeftWidth = 0;
            buttonPanelRadPanel.PanelElement.PanelBorder.RightWidth = 0;
            buttonPanelRadPanel.PanelElement.PanelBorder.BottomWidth = 0;
            buttonPanelRadPanel.PanelElement.PanelBorder.TopWidth = 1;
            buttonPanelRadPanel.PanelElement.PanelBorder.TopColor = TemplateColors.BORDER_LIGHT;
            ((RadControl)buttonPanelRadPanel).Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            buttonPanelRadPanel.Dock = DockStyle.Bottom;
            buttonPanelRadPanel.Height = 100;

            ((RadControl)buttonPanelRadPanel).Padding = new Padding(1);
            buttonPanelRadPanel.Controls.Add(buttonPanel);

            ruleList.Dock = DockStyle.Fill;
            treePanel.Dock = DockStyle.Fill;

            //add panels to ModificationListPanel panel
            Controls.Add(treePanel);
            // WinForms docks controls in reverse order of addition, so the button panel (added
            // last) takes the bottom edge first, the search box docks above it, and the tree panel
            // fills the remaining space.
            Controls.Add(searchBoxPanel);
            Controls.Add(buttonPanelRadPanel);

            // build little rectangle bordered area for the list of rules
            treePanel.PanelElement.PanelBorder.Width = 0;
            treePanel.Controls.Add(ruleList);
            // The label is added after ruleList, so it is docked to the top first and the tree
            // fills what remains below it.
            treePanel.Controls.Add(label);
            treePanel.Padding = new Padding(0);

            saveAsLink.Click += saveAsButton_Click;
            saveLink.Click += saveButton_Click;
            removeRuleLink.Click += removeRuleButton_Click;

            this.modificationDesignerPanel = modificationDesignerPanel;

            // Runs once: the handler unsubscribes itself after its first call.
            this.HandleCreated += ModificationListPanel_HandleCreated;

            ruleList.SelectedNodeChanging -= ruleList_SelectedNodeChanging;
            // Removing the handler before adding it ensures it is attached only once.
            ruleList.SelectedNodeChanging += ruleList_SelectedNodeChanging;
            ruleList.SelectedNodeChanged += ruleList_SelectedIndexChanged;

            // Stays disabled until the designer reports an edit to an editable modification.
            saveLink.Enabled = false;
            modificationDesignerPanel.Changed += modificationDesignerPanel_Changed;

            importFromMaxQuant.Click += ImportFromMaxQuant_Click;
            importFromProteinPilot.Click += ImportFromProteinPilot_Click;
            importFromProteomeDiscoverer.Click += ImportFromProteomeDiscoverer_Click;
            ruleList.ToolTipTextNeeded += RuleList_ToolTipTextNeeded;
        }

        /// <summary>
        /// Sends the first selected modification to the designer once the control has a handle, and
        /// enables Remove only for an editable selection; it then detaches itself.
        /// </summary>
        private void ModificationListPanel_HandleCreated(object sender, EventArgs e)
        {
            ModificationObject modificationObject = getSelectedModification();
            modificationDesignerPanel.setModification(modificationObject);

            removeRuleLink.Enabled = modificationObject != null && modificationObject.isEditable();

            HandleCreated -= ModificationListPanel_HandleCreated;
        }

        /// <summary>
        /// Gives each tree node's tooltip the shared template styling.
        /// </summary>
        private void RuleList_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
        {
            GuiTemplates.TooltipTemplate.ToTemplateSettings(e.ToolTip);
        }

        /// <summary>
        /// Reads modifications from a ProteinPilot .xlsx file and batch-imports them with source
        /// Protein_Pilot. It then reloads the designer's repositories and rebuilds the tree. The
        /// dialog is disposed whether or not a file was chosen.
        /// </summary>
        private void ImportFromProteinPilot_Click(object sender, EventArgs e)
        {
            OpenFileDialog of = SmartFileDialog.getOpenFileDialog("Import ProteinPilot Modifications");
            of.Filter = "All Supported Files *.xlsx|*.xlsx;";
            if (of.ShowDialog() == DialogResult.OK)
            {
                PPilotModificationReader mReader = new PPilotModificationReader(of.FileName);
                var modifications = mReader.loadModifications();
                int numImported = 0, numUpdated = 0;

                ModificationManager.getInstance().importBatchModifications(modifications, ModificationSource.Protein_Pilot, this.FindForm().Icon, ref numImported, ref numUpdated);

                this.modificationDesignerPanel.initializeRepositories();
                buildFileList();
            }
            of.Dispose();
        }

        private void ImportFromProteomeDiscoverer_Click(object sender, EventArgs e)
        {
            OpenFileDialog of = SmartFileDialog.getOpenFileDialog("Import Proteome Discoverer Modifications");
            // The first filter entry accepts both extensions; the other two restrict the dialog to
            // one type.
            of.Filter = "All Supported Files (*.msf, *.pdResult)|*.msf;*.pdResult|(*.pdResult)|*.pdResult|(*.msf)|*.msf";
            if (of.ShowDialog() == DialogResult.OK)
            {
                // The SQLite access object is created from the chosen file before the extension is
                // checked.
                SqliteDao dao = new SqliteDao(of.FileName);
                PDModificationReader mReader = null;

                // The extension check ignores case, so a file such as "run.PDRESULT" still selects
                // the pdResult reader; any other extension leaves mReader null and nothing is
                // imported.
                if (of.FileName.EndsWith(".pdResult", StringComparison.OrdinalIgnoreCase))
                {
                    mReader = new PDResultFileModificationReader();
                }
                else if (of.FileName.EndsWith(".msf", StringComparison.OrdinalIgnoreCase))
                {
                    mReader = new MSFFileModificationReader();
                }

                if (mReader != null)
                {

                    // The reader fills this dictionary through the ref argument, keyed by an
                    // integer, and only its values are imported.
                    var readMods = new Dictionary<int, ModificationObject>();

                    mReader.loadModifications(dao, ref readMods);
                    var modifications = readMods.Values.ToList();

                    int numImported = 0, numUpdated = 0;

                    ModificationManager.getInstance().importBatchModifications(modifications, ModificationSource.PD, this.FindForm().Icon, ref numImported, ref numUpdated);

                    this.modificationDesignerPanel.initializeRepositories();
                    buildFileList();
                }
            }

            of.Dispose();
        }

        /// <summary>
        /// Opens the file explorer and allows a single XML file to be selected. Loads the xml file and
        /// repopulates the rule list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportFromMaxQuant_Click(object sender, EventArgs e)
        {
            OpenFileDialog of = SmartFileDialog.getOpenFileDialog("Import MaxQuant Modifications");

            of.Filter = "All Supported Files *.xml|*.xml;";
            if (of.ShowDialog() == DialogResult.OK)
            {
                this.Cursor = Cursors.WaitCursor;
                MaxQuantModificationsFileHandler mqReader = new MaxQuantModificationsFileHandler(of.FileName);
                List<ModificationObject> mods = mqReader.readModificationsXML();

                int numImported = 0, numUpdated = 0;

                ModificationManager.getInstance().importBatchModifications(mods, ModificationSource.MaxQuant, this.FindForm().Icon, ref numImported, ref numUpdated);

                buildFileList();
                this.Cursor = Cursors.Default;
            }
            of.Dispose();
        }

        /// <summary>
        /// Hides top-level nodes whose text does not contain the search text, ignoring case; for
        /// example "phos" keeps "Phospho (STY)" visible, and empty text shows every node.
        /// BeginUpdate and EndUpdate group the changes into a single repaint.
        /// </summary>
        private void searchTextBox_TextChanged(object sender, EventArgs e)
        {
            ruleList.BeginUpdate();
            foreach (var item in ruleList.Nodes)
            {
                item.Visible = item.Text.ToLower().Contains(searchTextBox.Text.ToLower());
            }
            ruleList.EndUpdate();
        }

        /// <summary>
        /// The Delete key removes the selected modification from storage by its Title, only if it
        /// is editable, and then rebuilds the tree.
        /// </summary>
        private void ruleList_KeyDown(object sender, KeyEventArgs e)
        {
            if (ruleList.SelectedNode != null && e.KeyCode == Keys.Delete)
            {
                ModificationObject mo = this.getSelectedModification();
                if (mo != null && mo.isEditable())
                {
                    ModificationManager.getInstance().deleteModification(mo.Title);
                    buildFileList();
                }
            }
        }

        /// <summary>
        /// Save is enabled only for an editable selection whose info actually changed. IsSaved is
        /// cleared in every case, so edits to a read-only modification still cause the prompt in
        /// losingFocus.
        /// </summary>
        private void modificationDesignerPanel_Changed(object sender, EventArgs e)
        {
            ModificationObject mo = this.getSelectedModification();
            if (mo != null && mo.isEditable() && modificationDesignerPanel.modificationInfoChanged)
            {
                saveLink.Enabled = true;
            }
            IsSaved = false;
        }

        /// <summary>
        /// Cancels the node change when losingFocus returns false, which happens when the user
        /// picks Cancel or chooses to save a read-only modification as a new one.
        /// </summary>
        private void ruleList_SelectedNodeChanging(object sender, RadTreeViewCancelEventArgs e)
        {
            selIndChanging = true;
            if (modificationDesignerPanel.modificationInfoChanged)
            {
                IsSaved = false;
            }
            e.Cancel = !losingFocus();
        }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            SelectionChanged(this, e);
        }

        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Restores the normal link set; it also closes the save-as form after OK or Cancel,
        /// because it clears whatever the panel holds.
        /// </summary>
        public void initButtonPanel()
        {
            buttonPanel.Controls.Clear();
            buttonPanel.Controls.Add(importModificationsButton);
            buttonPanel.Controls.Add(saveAsLink);
            buttonPanel.Controls.Add(saveLink);
        }
        /// <summary>
        /// Deserializes a single modification from a file through BinaryConverter; the cast throws
        /// if the file holds another type.
        /// </summary>
        private ModificationObject loadRule(string file)
        {
            byte[] data = File.ReadAllBytes(file);
            Object obj = BinaryConverter.readObject(data, null);
            return (ModificationObject)obj;
        }
        /// <summary>
        /// Returns every modification the manager loads, taken from its dictionary values.
        /// </summary>
        public ModificationObject[] getValidModifications()
        {
            Dictionary<string, ModificationObject> modifications = ModificationManager.getInstance().loadModifications();

            return (modifications.Values).ToArray();

        }
        /// <summary>
        /// Removes the node only from the tree; the stored modification is left untouched.
        /// </summary>
        public void removeModification(RadTreeNode node)
        {
            if (node != null)
            {
                ruleList.BeginUpdate();
                ruleList.Nodes.Remove(node);
                ruleList.EndUpdate();
            }
        }
        /// <summary>
        /// Adds a node for the modification and selects it, which runs the selection-changing
        /// handler. Callers set IsSaved to true first, so losingFocus does not prompt at that
        /// point.
        /// </summary>
        public void addNewModification(ModificationObject mo)
        {
            if (mo != null)
            {
                ruleList.BeginUpdate();
                ModificationTreeNode n = new ModificationTreeNode(mo);
                ruleList.Nodes.Add(n);
                ruleList.SelectedNode = n;
                n.Selected = true;
                ruleList.EndUpdate();
            }
        }
        /// <summary>
        /// Clears and refills the tree from the manager. It selects the node matching the last
        /// save-as name, or falls back to the first node, or selects nothing when the tree is
        /// empty, and then marks the state as saved.
        /// </summary>
        public void buildFileList()
        {
            ruleList.BeginUpdate();
            ruleList.Nodes.Clear();

            List<ModificationObject> modifications = new List<ModificationObject>();
            modifications.AddRange(getValidModifications());
            foreach (var m in modifications.ToArray())
                ruleList.Nodes.Add(new ModificationTreeNode(m));

            // Looks up the node matching the input box text, so a modification just saved under
            // that name is selected again after the rebuild.
            int index = ruleList.Nodes.IndexOf(input.Text);
            if (index >= 0)
                ruleList.SelectedNode = ruleList.Nodes.ElementAt(index);
            else if (ruleList.Nodes.Count > 0)
                ruleList.SelectedNode = ruleList.Nodes.ElementAt(0);

            ruleList.EndUpdate();

            this.IsSaved = true;
        }

        /// <summary>
        /// Returns whether the selection may move away from the current modification. With no
        /// selection or nothing unsaved it returns true without asking. Yes on an editable
        /// modification saves it and allows the move. Yes on a read-only one blocks the move and
        /// opens the save-as form. Cancel blocks the move. No discards the edits and allows it.
        /// </summary>
        public bool losingFocus()
        {
            ModificationObject mo = this.getSelectedModification();
            bool test = true;
            if (mo != null && !IsSaved)
            {
                // The wording depends on editability, since a read-only modification can only be
                // kept by saving it under a new name.
                string question = mo.isEditable() ? "Do you want to save the changes you made to '" + ruleList.SelectedNode.Text + "'?"
                                              : "You have unsaved changes for this read-only modification. Would you like to create a new rule from these changes?";
                DialogResult res = RadMessageBox.Show(this.FindForm(), question, "Unsaved changes", MessageBoxButtons.YesNoCancel, RadMessageIcon.Question);
                if (res == DialogResult.Yes)
                {
                    if (mo.isEditable())
                    {
                        ModificationObject m = ((ModificationTreeNode)ruleList.SelectedNode).MyModification;
                        modificationDesignerPanel.saveModification(m);
                        modificationDesignerPanel.modificationInfoChanged = false;
                        IsSaved = true;
                    }
                    else
                    {
                        test = false;
                        // Opens the name input form so the edits can be stored as a new editable
                        // rule, and the selection stays where it is.
                        saveAsButton_Click(saveAsLink, null);
                    }
                    saveLink.Enabled = false;
                }
                else if (res == DialogResult.Cancel)
                {
                    test = false;
                }
                else if (res == DialogResult.No)
                {
                    modificationDesignerPanel.modificationInfoChanged = false;
                    IsSaved = true;
                    saveLink.Enabled = false;
                    test = true;
                }
            }
            return test;
        }

        /// <summary>
        /// After a completed node change, sends the selected modification to SelectionChanged
        /// subscribers and enables Remove only if it is editable. It also resets IsSaved and
        /// selIndChanging.
        /// </summary>
        private void ruleList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ModificationObject mo = this.getSelectedModification();

            if (mo != null)
            {
                SelectionChangedEventArgs args = new SelectionChangedEventArgs(mo);

                OnSelectionChanged(args);

                removeRuleLink.Enabled = mo.isEditable();
                IsSaved = true;
                selIndChanging = false;
            }
        }
        /// <summary>
        /// Builds a new OK/Cancel form around the shared input box on each call, and resets its
        /// text to "New modification".
        /// </summary>
        private RadPanel buildInputBoxPanel()
        {
            BorderlessPanel inputPanel = new BorderlessPanel();
            ((RadControl)inputPanel).Padding = new System.Windows.Forms.Padding(1);

            LinkLabelTemplate okay = new LinkLabelTemplate("OK");
            LinkLabelTemplate cancel = new LinkLabelTemplate("Cancel");
            okay.Click += okButton_Click;
            cancel.Click += cancelButton_Click;
            inputPanel.Height = 40;
            okay.Width = 23;
            input.Text = "New modification";
            input.Dock = DockStyle.Fill;

            input.KeyDown -= input_KeyDown;
            // The input box is a field reused by every form built here, so the old handler is
            // removed first to keep a single subscription.
            input.KeyDown += input_KeyDown;

            BorderlessPanel buttonPanel = new BorderlessPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 20;
            okay.Dock = DockStyle.Right;
            okay.AutoSize = false;
            okay.TextAlign = ContentAlignment.MiddleRight;
            cancel.AutoSize = false;
            cancel.TextAlign = ContentAlignment.MiddleLeft;
            cancel.Dock = DockStyle.Left;

            buttonPanel.Controls.Add(okay);
            buttonPanel.Controls.Add(cancel);
            inputPanel.Controls.Add(input);
            inputPanel.Controls.Add(buttonPanel);

            return inputPanel;
        }

        /// <summary>
        /// Enter confirms and Escape cancels; the handlers are called with null arguments because
        /// they do not use them.
        /// </summary>
        private void input_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                okButton_Click(null, null);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                cancelButton_Click(null, null);
            }
        }
        /// <summary>
        /// Closes the save-as form without saving by restoring the normal links.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            initButtonPanel();
        }
        /// <summary>
        /// The existing file is deleted first because FileMode.CreateNew throws if the path already
        /// exists.
        /// </summary>
        private void serializeModification(Object modification, string path)
        {
            byte[] data = BinaryConverter.objectToByte(modification);
            File.Delete(path);
            using (var stream = File.Open(path, System.IO.FileMode.CreateNew))
            {
                BinaryConverter.write(stream, data);
            }
        }

        /// <summary>
        /// Asks the designer to build a modification from its current fields, named after the typed
        /// text.
        /// </summary>
        private ModificationObject createModificationFromFormInput()
        {
            return modificationDesignerPanel.buildModification(input.Text);
        }
        /// <summary>
        /// Saves the designer's current state under the typed name. A new name, or an existing
        /// editable one that the user agrees to overwrite, is saved and added to the tree.
        /// Answering No leaves the form open. A name held by a read-only modification is refused
        /// with a message, and the form also stays open.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            ModificationObject storedModification = ModificationManager.getInstance().getModification(input.Text);
            if (storedModification == null || storedModification.isEditable())
                {
                    bool save = true;
                    if (storedModification != null)
                    {
                        DialogResult result = RadMessageBox.Show(this.FindForm(), "Do you want to overwrite the existing modification: '" + input.Text + "'?", "Overwrite Modification", MessageBoxButtons.YesNo, RadMessageIcon.Question);
                        save = (result == DialogResult.Yes);
                    }
                    if (save)
                    {
                        // Closes the form before the new node is added and selected.
                        initButtonPanel();


                        this.IsSaved = true;
                        ModificationObject mz = this.createModificationFromGUI(true);
                        this.addNewModification(mz);
                    }
                }
            else
                RadMessageBox.Show(this.FindForm(), "A default modification with this name already exists!", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
        }
        /// <summary>
        /// Replaces the links with Save As, the name form sized 5 pixels narrower than the panel,
        /// and Remove, then moves keyboard focus to the name box.
        /// </summary>
        private void triggerSaveAsForm()
        {
            buttonPanel.Controls.Clear();
            buttonPanel.Controls.Add(saveAsLink);
            RadPanel s = buildInputBoxPanel();
            s.Width = buttonPanel.Width - 5;
            buttonPanel.Controls.Add(s);
            buttonPanel.Controls.Add(removeRuleLink);
            input.Focus();
        }
        private void saveAsButton_Click(object sender, EventArgs e)
        {
            triggerSaveAsForm();
        }

        /// <summary>
        /// Builds a modification from the designer and records the user as a source, using the
        /// title for both names in the source info. When save is true it also persists the
        /// modification through the manager.
        /// </summary>
        private ModificationObject createModificationFromGUI(bool save)
        {
            ModificationObject mo;

            mo = createModificationFromFormInput();
            mo.addSourceInfo(ModificationSource.User, new ModificationSourceInfo(mo.Title, mo.Title, ModificationSource.User, ""));

            if (save)
            {
                ModificationManager.getInstance().saveModification(mo, true);
                this.IsSaved = true;
            }

            return mo;
        }

        /// <summary>
        /// Saves the selected node's modification through the designer and reloads it into the
        /// designer. It then clears the change flags and disables Save again.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            ModificationObject m = ((ModificationTreeNode)ruleList.SelectedNode).MyModification;
            modificationDesignerPanel.saveModification(m);
            modificationDesignerPanel.setModification(m);
            modificationDesignerPanel.modificationInfoChanged = false;
            saveLink.Enabled = false;
            IsSaved = true;
        }
        /// <summary>
        /// Deletes the stored modification named by the selected node's text, then rebuilds the
        /// tree.
        /// </summary>
        private void removeRuleButton_Click(object sender, EventArgs e)
        {
            if (ruleList.SelectedNode != null)
            {
                ModificationManager.getInstance().deleteModification(ruleList.SelectedNode.Text);
                buildFileList();
            }
        }

        /// <summary>
        /// Returns the modification of the selected node. If nothing is selected but the tree has
        /// nodes, it selects the first node, marks the state as saved and returns the first entry
        /// of the manager's getAllModifications result. It returns null when the tree is empty or
        /// that list is empty.
        /// </summary>
        private ModificationObject getSelectedModification()
        {
            if (ruleList.SelectedNode != null)
            {
                return ((ModificationTreeNode)ruleList.SelectedNode).MyModification;
            }
            else if (ruleList.Nodes.Count > 0)
            {
                ruleList.SelectedNode = ruleList.Nodes[0];
                IsSaved = true;
                ModificationObject[] mods = ModificationManager.getInstance().getAllModifications();
                if (mods != null && mods.Length > 0)
                {
                    return mods[0];
                }
            }
            return null;
        }
    }
}
