/*
 * Builds a checkable tree of QC plots and a peptide grid, and turns both into XML. buildGUI reads
 * guiCompiler.GuiDescription (category, then plot group, then plots). It creates or looks up one
 * subgroup node per group through QCSubGroupNode.findNode and hangs a QCPlotSelectionNode under it
 * for each plot. selectItemsFromXML and getXMLGuiDefinition walk the same description and find the
 * same nodes again through findNode, so they need buildGUI to have run first with a non-null
 * compiler. The peptide grid is bound to QcPeptides, and its columns come from the first peptide's
 * user columns, so that list must hold at least one peptide before updatePeptideTree is called or
 * the grid menu opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GuiTemplates;
using GuiTemplates.VersionedContextMenuControls;
using ProteomicsTools;
using QualityControl.QcPanels;
using QualityControl.Enums;
using QualityControl.GUI.PlotElements;
using Telerik.WinControls.Enumerations;
using System.Drawing;
using EnvironmentVariables;
using System.Text.RegularExpressions;

namespace QualityControl.GUI
{
    /// <summary>
    /// Editor for the QC plot selection and the QC peptide table
    /// </summary>
    public partial class GuiCompilerEditor : UserControl
    {
        
        /// <summary>
        /// Leaf tree node wrapping one AQCPlot. It starts checked, and its Text and ID are copied
        /// from the plot when it is built.
        /// </summary>
        public class QCPlotSelectionNode : Telerik.WinControls.UI.RadTreeNode {
            private AQCPlot plot;
            private string id = "";
            public QCPlotSelectionNode(AQCPlot plot)
            {
                this.plot = plot;
                this.Text = plot.getName();
                // The ID is captured once. Replacing QCPlot later changes neither ID nor Text, and
                // selectItemsFromXML relies on this stable ID to match plots parsed from XML.
                this.id = plot.getId();
                this.CheckType = Telerik.WinControls.UI.CheckType.CheckBox;
                this.CheckState = Telerik.WinControls.Enumerations.ToggleState.On;
                // Plots that offer a settings panel are shown in BGS_BLUE, marking the nodes whose
                // right-click opens the settings menu.
                if (HasSettings)
                {
                    ForeColor = TemplateColors.BGS_BLUE;
                }
            }

            public string ID { get => id; }

            public AQCPlot QCPlot
            {
                get => plot;
                // The setter lets selectItemsFromXML swap in the plot object parsed from XML, so
                // the settings it carries are the ones exported later.
                set => plot = value;
            }
            
            public bool HasSettings
            {
                // Evaluated on every access by calling getSettingsPanel, so it follows the current
                // plot object rather than the one used at construction.
                get => plot != null && plot.getSettingsPanel() != null;
            }
            
            
        }

        /// <summary>
        /// The node menu exists in every software version. The grid menu and its column items exist
        /// only for SoftwareVersionType.DEVELOPER.
        /// </summary>
        private VersionedContextMenu nodeContextMenu = new VersionedContextMenu(SoftwareVersionType.ALL);
        private VersionedMenuItem settingsMenuItem = new VersionedMenuItem("Settings", SoftwareVersionType.ALL, null, false, false, false);
        private VersionedContextMenu gridContextMenu = new VersionedContextMenu(SoftwareVersionType.DEVELOPER);
        private VersionedMenuItem addNewColumnMenuItem = new VersionedMenuItem("Add new column...", SoftwareVersionType.DEVELOPER, null, false, false, false);
        /// <summary>
        /// Not added to gridContextMenu here; gridContextMenu_DropDownOpening adds or removes it
        /// each time the menu opens.
        /// </summary>
        private VersionedMenuItem deleteColumn = new VersionedMenuItem("Delete column", SoftwareVersionType.DEVELOPER, null, false, false, false);

        /// <summary>
        /// Wires events and grid behaviour only. The public constructor chains here and then fills
        /// the tree.
        /// </summary>
        private GuiCompilerEditor()
        {
            InitializeComponent();


            qcVariablesTree.AllowArbitraryItemHeight = true;
            qcVariablesTree.MouseUp += qcVariablesTree_MouseUp;
            qcVariablesTreeSearchBox.TextChanged += treeSearchBox_TextChanged;
            qcVariablesTree.NodeAdded += qcVariablesTree_NodeAdded;
            peptidesGridView.MouseUp += peptidesGridView_MouseUp;
            peptidesGridView.autoFillColumns();
            
            // With tri-state and auto-check, checking or unchecking a subgroup node carries over
            // to all of its plot nodes, and partially checked groups show an indeterminate state.
            qcVariablesTree.TriStateMode = true;
            qcVariablesTree.AutoCheckChildNodes = true;

            peptidesGridView.EnableSorting = true;
            peptidesGridView.EnableFiltering = true;
            peptidesGridView.noBorders();
            peptidesGridView.Dock = DockStyle.Fill;
            // Overrides the designer's ReadOnly = true so the selection checkbox and user columns
            // can be edited. initDataGridColumns then sets ReadOnly per column.
            peptidesGridView.ReadOnly = false;
            peptidesGridView.enableRowEditing();
            
            peptidesGridView.autoFillColumns();


            peptidesSearchBox.TextChanged += peptidesSearchBox_TextChanged;

            nodeContextMenu.TryAdd(settingsMenuItem);
            gridContextMenu.TryAdd(addNewColumnMenuItem);
            
            settingsMenuItem.Click += settingsMenuItem_Click;
            addNewColumnMenuItem.Click += addNewColumnMenuItem_Click;
            deleteColumn.Click += deleteColumn_Click;
            gridContextMenu.DropDownOpening += gridContextMenu_DropDownOpening;

        }

        /// <summary>
        /// Offers "Delete column" only when the current column is one of the first peptide's user
        /// columns. For example, with the current column on the SELECTED_ATTRIBUTE_KEY checkbox
        /// column, its header is not a user column, so the item is removed before the menu shows.
        /// </summary>
        private void gridContextMenu_DropDownOpening(object sender, CancelEventArgs e)
        {
            int colIndex = peptidesGridView.CurrentColumn.Index;
            if (colIndex >= 0)
            {
                String headerText = peptidesGridView.Columns[colIndex].HeaderText;
                // Reads QcPeptides[0], so this needs a non-empty peptide list.
                if (QcPeptides[0].getUserColumns().Contains(headerText))
                {
                    gridContextMenu.TryAdd(deleteColumn);
                }
                else
                {
                    gridContextMenu.Items.Remove(deleteColumn);
                }
            }
        }

        /// <summary>
        /// Every subgroup node added to the tree, not only those built in buildGUI, gets
        /// AllowSettings set.
        /// </summary>
        private void qcVariablesTree_NodeAdded(object sender, Telerik.WinControls.UI.RadTreeViewEventArgs e)
        {
            if (e.Node is QCSubGroupNode) {
                ((QCSubGroupNode)e.Node).AllowSettings = true;
            }
        }
            /// <summary>
        /// update peptide tree, add a new column
        /// </summary>
        private void addNewColumnMenuItem_Click(object sender, EventArgs e)
        {
            // Modal prompt for the column name, with a regex and flags passed to
            // SimpleTextInputForm. It uses the host form's icon.
            SimpleTextInputForm form = new SimpleTextInputForm("Column Name", "", new Regex(@"\w+"), true, true);
            form.Icon = FindForm().Icon;

            if (form.ShowDialog() == DialogResult.OK)
            {
                string newColName = form.getUserInputText();
                form.Dispose();

                // The flag is overwritten on each pass, so it ends up holding only the last
                // peptide's tryAddAttribute result. With an empty list it stays true.
                bool success = true;
                foreach (QcKitPeptide pep in this.QcPeptides)
                {
                    // Each peptide gets the new attribute with the text of double.NaN as its
                    // starting value.
                    success = pep.tryAddAttribute(newColName, double.NaN.ToString());
                }
                if (success)
                {
                    // Rebuilds the grid so the new attribute appears as an editable column.
                    updatePeptideTree();

                }
                else
                {
                    MessageLoggerNS.MessageLogger.getInstance().logLine("Another column with same name already exists!", MessageLoggerNS.ErrorLevel.ERROR);

                }


            }

            form.Dispose();
        }

        /// <summary>
        /// update peptide tree, delete a column
        /// </summary>
        private void deleteColumn_Click(object sender, EventArgs e)
        {
            foreach (QcKitPeptide pep in this.QcPeptides)
            {
                // Removes the attribute named by the current column's FieldName from every
                // peptide. The menu item is only present while that column is a user column, then
                // the grid is rebuilt without it.
                pep.tryDeleteAttribute(peptidesGridView.CurrentColumn.FieldName);
            }
            updatePeptideTree();
        }

        /// <summary>
        /// Opens the selected plot's settings panel in a modal dialog with a Close link along the
        /// bottom. Only QCPlotSelectionNode selections whose plot returns a panel get a dialog.
        /// </summary>
        private void settingsMenuItem_Click(object sender, EventArgs e)
        {
            if (qcVariablesTree.SelectedNode is QCPlotSelectionNode) {
                QCPlotSelectionNode plotSelNode = (QCPlotSelectionNode)qcVariablesTree.SelectedNode;
                AQCPlot plot = plotSelNode.QCPlot;
                Telerik.WinControls.UI.RadPanel panel = plot.getSettingsPanel();
                if (panel != null)
                {
                    Form settingsForm = new Form();
                    //need to set the icon because the form is owned by a 'Telerik.WinControls.UI.RadContextMenu'
                    settingsForm.Icon = this.FindForm().Icon;
                    settingsForm.Text = "Settings";
                    settingsForm.BackColor = Color.White;
                    settingsForm.StartPosition = FormStartPosition.CenterParent;

                    // Both start at 0, so the Math.Max calls simply take the panel's own size.
                    int width = 0;
                    int height = 0;

                    // Bottom strip 25 px high holding the Close link, anchored top-right so it
                    // stays at the right edge.
                    Telerik.WinControls.UI.RadPanel bottomBar = new Telerik.WinControls.UI.RadPanel();
                    bottomBar.Size = new Size(120, 25);
                    bottomBar.Dock = DockStyle.Bottom;
                    bottomBar.PanelElement.PanelBorder.Width = 0;
                    LinkLabelTemplate closeLink = new LinkLabelTemplate("Close");
                    closeLink.Click += closeLink_Click;

                    closeLink.Location = new Point(80, 4);
                    bottomBar.Controls.Add(closeLink);
                    closeLink.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));

                    panel.Dock = DockStyle.Fill;

                    width = Math.Max(width, panel.Width);
                    height = Math.Max(height, panel.Height);


                    // The form is the panel size plus 8 px in width and 35 px in height. A 300 x
                    // 200 panel gives a 308 x 235 form.
                    settingsForm.Size = new Size(width + 8, height + 35);
                    settingsForm.Controls.Add(bottomBar);
                    settingsForm.Controls.Add(panel);
                    settingsForm.ShowInTaskbar = false;
                    // Blocks until the dialog is closed, through the Close link or the window
                    // frame, and only then is the form disposed.
                    settingsForm.ShowDialog(this);

                    settingsForm.Dispose();

                }
            }
            
        }

        /// <summary>
        /// Closes whatever form contains the clicked link, so the handler does not depend on a
        /// specific dialog instance.
        /// </summary>
        private void closeLink_Click(object sender, EventArgs e)
        {
            LinkLabelTemplate linkLabel = (LinkLabelTemplate)sender;
            linkLabel.FindForm().Close();
        }

        private void qcVariablesTree_MouseUp(object sender, MouseEventArgs e)
        {
            // Uses the tree's currently selected node, and shows the menu only for a plot node
            // that has a settings panel.
            if (e.Button == MouseButtons.Right && qcVariablesTree.SelectedNode is QCPlotSelectionNode && ((QCPlotSelectionNode)qcVariablesTree.SelectedNode).HasSettings)
            {
                nodeContextMenu.Show(qcVariablesTree, e.Location);

            }
        }
        private void peptidesGridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Any right-click on the grid opens the column menu, which exists only in
                // developer versions.
                gridContextMenu.Show(peptidesGridView, e.Location);
            }
        }

        private void peptidesSearchBox_TextChanged(object sender, EventArgs e)
        {
        }

        private void treeSearchBox_TextChanged(object sender, EventArgs e)
        {
            // Filters the plot tree by the search box text on every keystroke.
            qcVariablesTree.Filter = qcVariablesTreeSearchBox.Text;
            
        }

        private string[] qcPeptideIds;
        /// <summary>
        /// Source of every category, group and plot shown in the tree. buildGUI skips everything
        /// when it is null.
        /// </summary>
        private AQCGuiCompiler guiCompiler;

        /// <summary>
        /// Creates a new editor for the given compiler
        /// </summary>
        public GuiCompilerEditor(AQCGuiCompiler defaultCompiler) : this()
        {
            // Must be stored before buildGUI, which reads it to populate the tree.
            this.guiCompiler = defaultCompiler;
            buildGUI();
        }

        /// <summary>
        /// Data source of the grid. The first element also defines which user columns exist for
        /// every peptide.
        /// </summary>
        public List<QcKitPeptide> QcPeptides
        {
            get; set;
        }

        public void updatePeptideTree()
        {
            // Detaches the data source before clearing and recreating the columns, then rebinds.
            // The BeginUpdate and EndUpdate pair keeps the grid from redrawing between these
            // steps.
            peptidesGridView.BeginUpdate();

            peptidesGridView.DataSource = null;
            
            initDataGridColumns();
            
            peptidesGridView.DataSource = QcPeptides;
            peptidesGridView.EndUpdate();
        }

        /// <summary>
        /// Columns in order: an editable selection checkbox, a read-only CMID/charge text column,
        /// and one editable text column per user column of QcPeptides[0]. Each column's header
        /// equals its field name.
        /// </summary>
        private void initDataGridColumns()
        {
            peptidesGridView.Columns.Clear();


            Telerik.WinControls.UI.GridViewCheckBoxColumn colSelected = new Telerik.WinControls.UI.GridViewCheckBoxColumn();

            colSelected.HeaderText = QcKitPeptide.SELECTED_ATTRIBUTE_KEY;

            colSelected.FieldName = QcKitPeptide.SELECTED_ATTRIBUTE_KEY;
            colSelected.ReadOnly = false;
            peptidesGridView.Columns.Add(colSelected);

            Telerik.WinControls.UI.GridViewTextBoxColumn col = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            col.HeaderText = QcKitPeptide.CMID_CHARGE_ATTRIBUTE_KEY;

            col.FieldName = QcKitPeptide.CMID_CHARGE_ATTRIBUTE_KEY;
            col.ReadOnly = true;
            peptidesGridView.Columns.Add(col);

            foreach (string attributeName in QcPeptides[0].getUserColumns()) {
                Telerik.WinControls.UI.GridViewTextBoxColumn customNumberColumn = new Telerik.WinControls.UI.GridViewTextBoxColumn();
                customNumberColumn.HeaderText = attributeName;

                customNumberColumn.FieldName = attributeName;
                customNumberColumn.ReadOnly = false;
                peptidesGridView.Columns.Add(customNumberColumn);

            }
        }

        /// <summary>
        /// Builds the plot selection tree
        /// </summary>
        private void buildGUI()
        {
            if (guiCompiler != null)
            {
                // Resets the group state before findNode is called with create set to true, so
                // this editor's tree gets its own subgroup nodes.
                QCGroupNode.Reset();
                qcVariablesTree.BeginUpdate();
                foreach (QCCategory cat in guiCompiler.GuiDescription.Keys)
                {
                    foreach (QcXmlKeyValuePair plotInfoGroup in guiCompiler.GuiDescription[cat].Keys)
                    {
                        // Looks up, and because the last argument is true creates if missing, the
                        // subgroup keyed by category, group name and multi-plot key.
                        QCSubGroupNode node = QCSubGroupNode.findNode(cat, plotInfoGroup.Name, plotInfoGroup.MultiPlotKey, true);
                        if (plotInfoGroup is QcHeaderGroupKey) {
                            // Header groups are labelled "[Header]" in place of their group name.
                            node.Text = "[Header]";
                        }
                        node.AllowSettings = true;
                        foreach (AQCPlot plot in guiCompiler.GuiDescription[cat][plotInfoGroup])
                        {
                            node.Nodes.Add(new QCPlotSelectionNode(plot));
                        }
                        // Hands the subgroup the full list of plots declared for this group.
                        node.AddSupportedPlot(guiCompiler.GuiDescription[cat][plotInfoGroup]);
                        node.CheckType = Telerik.WinControls.UI.CheckType.CheckBox;
                        node.CheckState = Telerik.WinControls.Enumerations.ToggleState.On;
                        // A subgroup without a TreeView is not attached yet, so its parent node is
                        // added to the tree. Once that parent is attached, later subgroups under
                        // it report a TreeView and are skipped.
                        if (node.TreeView == null)
                        {
                            this.qcVariablesTree.Nodes.Add(node.Parent);
                        }
                    }
                }

                qcVariablesTree.EndUpdate();
                // Sorts with QCNodeComparer once all nodes are in place.
                this.qcVariablesTree.Sort(new QCNodeComparer());

            }

        }

        /// <summary>
        /// Applies a saved plot selection in two passes. It first unchecks every known plot and
        /// subgroup, then parses the XML into a GuiCompiler and rechecks the plots whose IDs match.
        /// Groups that findNode cannot find (create set to false) are skipped.
        /// </summary>
        public void selectItemsFromXML(string xmlContext)
        {
            //Uncheck all nodes currently part of plot
            foreach (QCCategory cat in guiCompiler.GuiDescription.Keys)
            {
                foreach (QcXmlKeyValuePair plotInfoGroup in guiCompiler.GuiDescription[cat].Keys)
                {
                    QCSubGroupNode node = QCSubGroupNode.findNode(cat, plotInfoGroup.Name, plotInfoGroup.MultiPlotKey, true);
                    foreach (Telerik.WinControls.UI.RadTreeNode n in node.Nodes) { 
                        n.CheckState = Telerik.WinControls.Enumerations.ToggleState.Off;
                    }
                    node.CheckState = Telerik.WinControls.Enumerations.ToggleState.Off;
                }
            }

            GuiCompiler xmlGui = new GuiCompiler(xmlContext);

            foreach (QCCategory cat in xmlGui.GuiDescription.Keys)
            {
                foreach (QcXmlKeyValuePair plotInfoGroup in xmlGui.GuiDescription[cat].Keys)
                {
                    QCSubGroupNode node = QCSubGroupNode.findNode(cat, plotInfoGroup.Name, plotInfoGroup.MultiPlotKey, false);
                    if (node != null)
                    {
                        int validatedNodes = 0;
                        foreach (AQCPlot plot in xmlGui.GuiDescription[cat][plotInfoGroup])
                        {
                            try
                            {
                                // First throws when no child has the plot's ID, and the cast
                                // throws on a child that is not a plot node. The catch below
                                // absorbs both, so such plots are skipped and the rest are still
                                // applied.
                                QCPlotSelectionNode plotNode = (QCPlotSelectionNode)node.Nodes.First(x => ((QCPlotSelectionNode)x).ID.Equals(plot.getId()));

                                if (plotNode != null)
                                {
                                    //force to use the same object as the xml data
                                    plotNode.QCPlot = plot;
                                    // Checking the plot node goes through the tree's auto-check
                                    // handling, which updates the parent's tri-state.
                                    plotNode.CheckState = ToggleState.On;
                                    validatedNodes++;
                                }
                            }
                            catch(Exception o) { }
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// Builds a category, then group, then checked-plots selection from the tree and exports it
        /// as XML. It returns null when the control is disabled or nothing is checked.
        /// </summary>
        public string getXMLGuiDefinition()
        {
            if (this.Enabled)
            {
                Dictionary<QCCategory, Dictionary<QcXmlKeyValuePair, List<AQCPlot>>> selection = new Dictionary<QCCategory, Dictionary<QcXmlKeyValuePair, List<AQCPlot>>>();

                foreach (QCCategory cat in guiCompiler.GuiDescription.Keys)
                {
                    foreach (QcXmlKeyValuePair plotInfoGroup in guiCompiler.GuiDescription[cat].Keys)
                    {
                        QCSubGroupNode treeNodes = QCSubGroupNode.findNode(cat, plotInfoGroup.Name, plotInfoGroup.MultiPlotKey, true);
                        bool hasCategory = false;
                        // hasCategory records that this group created the category entry, so only
                        // this group may remove it again.
                        if (!selection.ContainsKey(cat))
                        {
                            selection[cat] = new Dictionary<QcXmlKeyValuePair, List<AQCPlot>>();
                            hasCategory = true;
                        }

                        bool hasPlot = false;
                        foreach (Telerik.WinControls.UI.RadTreeNode node in treeNodes.Nodes)
                        {
                            // Only checked plot nodes are collected. Groups with no checked plot
                            // never get a key.
                            if (node is QCPlotSelectionNode && node.CheckState == ToggleState.On)
                            {
                                if (!selection[cat].ContainsKey(plotInfoGroup))
                                {
                                    selection[cat][plotInfoGroup] = new List<AQCPlot>();
                                }

                                selection[cat][plotInfoGroup].Add(((QCPlotSelectionNode)node).QCPlot);

                                hasPlot = true;

                            }
                        }

                        // For example, with groups A and B in one category: if A has nothing
                        // checked, it creates the category and removes it, and B recreates it with
                        // its own plot. If A has a checked plot and B has none, B did not create
                        // the entry and leaves it in place.
                        if (!hasPlot)
                        {
                            //remove this plot because there is no checked subnodes
                            if (hasCategory) {
                                selection.Remove(cat);
                            }
                        }
                    }
                }


                if (selection != null && selection.Count > 0)
                {
                    // The selection is wrapped in a new GuiCompiler whose Export yields the XML
                    // string.
                    AQCGuiCompiler xmlCompiler = new GuiCompiler(selection);
                    return xmlCompiler.Export();
                }
            }

            return null;
        }

        public string getXMLPeptideDefinition()
        {
            // Serializes whatever QcPeptides currently holds, including columns added or deleted
            // through the grid menu.
            QcPeptideCompiler output = new QcPeptideCompiler();
            return output.export(QcPeptides);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only when disposing explicitly. The base call disposes
            // the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
