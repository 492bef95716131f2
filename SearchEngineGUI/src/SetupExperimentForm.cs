using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GuiTemplates;
using ProcessLayer.AnalysisProperties;
using PropertiesManagerNS;
using PropertiesManagerNS.GUIElements;
using ProteomicsTools.TransferObjects;
using SearchEngine_TransferObjects;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer;
using SearchEngineProcessLayer.Pipeline;
using SearchEngineProcessLayer.Reporting;
using SearchEngineProcessLayer.Settings;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI
{
    /// <summary>
    /// Dialog for setting up the runs, fasta files and analysis settings of an experiment.
    /// </summary>
    /// <seealso cref="GuiTemplates.TELVOTROSmartSizeForm" />
    public class SetupExperimentForm : TELVOTROSmartSizeForm
    {
        /// <summary>
        /// Defines the SetupMode enum.
        /// </summary>
        public enum SetupMode
        {
            /// <summary>
            /// The new_ experiment
            /// </summary>
            NEW_EXPERIMENT,
            /// <summary>
            /// The read only mode
            /// </summary>
            READ_ONLY
        }

        /// <summary>
        /// The profile panel.
        /// </summary>
        private PropertiesProfileTabPanel profilePanel;
        /// <summary>
        /// The settings panel.
        /// </summary>
        private readonly RadPanel settingsPanel = new RadPanel();
        /// <summary>
        /// The name label.
        /// </summary>
        private readonly RadLabel nameLabel = new RadLabel();
        /// <summary>
        /// The main panel.
        /// </summary>
        private readonly BorderlessPanel mainPanel = new BorderlessPanel();
        /// <summary>
        /// The button panel.
        /// </summary>
        private readonly BorderlessPanel buttonPanel = new BorderlessPanel();
        /// <summary>
        /// The main split.
        /// </summary>
        private readonly SplitContainerTemplate mainSplit = new SplitContainerTemplate(Orientation.Horizontal);
        /// <summary>
        /// The settings split.
        /// </summary>
        private readonly SplitPanelTemplate settingsSplit = new SplitPanelTemplate();
        /// <summary>
        /// The exp tree split.
        /// </summary>
        private readonly SplitPanelTemplate expTreeSplit = new SplitPanelTemplate();
        /// <summary>
        /// The settings page view.
        /// </summary>
        private readonly RadPageView settingsPageView = new RadPageView();

        /// <summary>
        /// The settings page.
        /// </summary>
        private readonly RadPageViewPage settingsPage = new RadPageViewPage("Spectral library settings");

        /// <summary>
        /// The add raw from file.
        /// </summary>
        private readonly RadMenuItem addRawFromFile = new RadMenuItem("from File");
        /// <summary>
        /// The add raw from directory.
        /// </summary>
        private readonly RadMenuItem addRawFromDirectory = new RadMenuItem("from Folder");
        /// <summary>
        /// The experiment.
        /// </summary>
        private Experiment experiment;
        /// <summary>
        /// The root node.
        /// </summary>
        private RadTreeNode rootNode;
        /// <summary>
        /// The setup mode
        /// </summary>
        private SetupMode setupMode;
        /// <summary>
        /// The pipeline
        /// </summary>
        private SearchEngineProcessLayer.Pipeline.AbstractPipeline pipeline = null;

        /// <summary>
        /// The components.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// The runs tree.
        /// </summary>
        private RadTreeView runsTree;
        /// <summary>
        /// The start button.
        /// </summary>
        private LinkLabelTemplate startButton;
        /// <summary>
        /// The add runs button.
        /// </summary>
        private SplitButtonTemplate addRunsButton;
        /// <summary>
        /// The remove selected link.
        /// </summary>
        private LinkLabelTemplate removeSelected;
        /// <summary>
        /// The assign analysis settings link.
        /// </summary>
        private LinkLabelTemplate assignAnalysisSettingsLink;
        /// <summary>
        /// The assign fasta link.
        /// </summary>
        private LinkLabelTemplate assignFastaLink;
        /// <summary>
        /// The experiment name text box.
        /// </summary>
        private RadTextBox experimentNameTextBox;
        /// <summary>
        /// The raw data group box.
        /// </summary>
        private GroupBoxTemplate rawBox;
        /// <summary>
        /// The experiment name group box.
        /// </summary>
        private GroupBoxTemplate nameGroupBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetupExperimentForm"/> class.
        /// </summary>
        private SetupExperimentForm()
            : base("Setup Experiment")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetupExperimentForm"/> class.
        /// </summary>
        /// <param name="rawFiles">The raw files.</param>
        /// <param name="pipelineMode">if set to <c>true</c> [pipeline mode].</param>
        /// <param name="exp">The experiment.</param>
        /// <param name="setupMode"></param>
        /// <param name="loadFromFile">if set to <c>true</c> [load from file].</param>
        public SetupExperimentForm(string[] rawFiles, bool pipelineMode = false, Experiment exp = null, SetupMode setupMode = SetupMode.NEW_EXPERIMENT, bool loadFromFile = true)
            : this()
        {
            InitializeComponent();
            // Initialize Settings Panel
            this.setupMode = setupMode;
            ShowInTaskbar = false;
            BackColor = TemplateColors.BACKCOLOR;
            removeSelected.Click += removeSelected_Click;
            // An existing experiment brings its own library profile; otherwise the default profile
            // is used.
            AbstractPropertiesProfile defaultProfile = exp != null ? exp.speclibProfile : AnalysisPropertiesProfileExternal.getDefaultProfile();

            // The listed tab keys are passed to the profile panel, which hides those groups from
            // the library settings shown here.
            profilePanel = new PropertiesProfileTabPanel(defaultProfile, Util.SOFTWAREVERSION, true, false, false, null, new HashSet<string>() { "01_Id", "02_ProteinInference", "07_Rawfiles" });
            profilePanel.Dock = DockStyle.Fill;
            profilePanel.rebuild();
            settingsPanel.Controls.Add(profilePanel);

            addRawFromFile.Click += addRunsFromFile_Click;
            addRawFromDirectory.Click += AddRawFromDirectory_Click;

            experimentNameTextBox.Text = "";
            experiment = new Experiment();
            // The name from exp is kept, because initExistingExperimentTree sets the name box from
            // the first raw file only when the box is still empty.
            if (exp != null)
            {
                experiment = exp;
                experimentNameTextBox.Text = exp.ExperimentName;
            }

            // Initialize tree
            rootNode = new RadTreeNode();
            runsTree.AllowEdit = true;
            runsTree.Editing += runsTree_Editing;
            runsTree.Edited += runsTree_Edited;
            runsTree.EditorInitialized += runsTree_EditorInitialized;
            runsTree.ValueValidating += runsTree_ValueValidating;
            runsTree.DoubleClick += runsTree_DoubleClick;
            runsTree.SelectedNodeChanged += RunsTree_SelectedNodeChanged;
            runsTree.NodeRemoved += runsTree_NodeRemoved;
            runsTree.MultiSelect = true;
            rootNode.Image = IconHandler.getIconFromResourceAsImage(IconHandler.SEARCH_KEY, 16);
            experimentNameTextBox.TextChanging += experimentNameTextBox_TextChanging;
            runsTree.Nodes.Add(rootNode);

            runsTree.AllowRemove = false;


            // Hook up other interface events
            if (this.setupMode == SetupMode.NEW_EXPERIMENT)
            {
                runsTree.KeyDown += runsTree_KeyDown;
                runsTree.MouseUp += runsTree_MouseUp;
            }

            Shown += SetupExperimentForm_Shown;
            startButton.Click += StartButton_Click;

            setBackAllVisibilitiesAndAvailabilitiesForButtons();
            addRunsButton.SelectedItem = loadFromFile ? (RadMenuItem)addRawFromFile : addRawFromDirectory;
            assignAnalysisSettingsLink.Click += AssignAnalysisSettingsLink_Click;
            assignFastaLink.Click += AssignFastaLink_Click;

            // A NEW_EXPERIMENT mode with a non-null exp falls to the last branch, which enables
            // Start at once.
            if (this.setupMode == SetupMode.NEW_EXPERIMENT && exp == null)
            {
                initExistingExperimentTree(rawFiles);
            }
            else if (exp != null && this.setupMode == SetupMode.READ_ONLY)
            {
                initExistingExperimentTree(rawFiles);
                startButton.Text = "OK";
                startButton.Enabled = true;
            }
            else if (exp != null)
            {
                startButton.Enabled = true;
                initExistingExperimentTree(rawFiles);
            }
        }

        /// <summary>
        /// Starts the button_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void StartButton_Click(object sender, EventArgs e)
        {
            if (startButton.Enabled)
            {
                // All runs have exactly one analysis schema and at least one fasta node
                bool hasQnSchema = rootNode.GetNodeCount(false) > 0 && rootNode.Nodes.Where(x => x.Nodes.OfType<AnalysisNode>().ToArray().Length != 1).ToList().Count == 0;

                // This check depends on hasQnSchema, so everyWordRunHasOneFasta is false whenever
                // the schema rule fails. Despite the name, it requires at least one FastaNode per
                // run, not exactly one.
                bool everyRunHasOneFasta = hasQnSchema && rootNode.Nodes.Where(x => x.Nodes.OfType<FastaNode>().ToArray().Length < 1).ToList().Count == 0;



                // The name is checked only after the structure is valid, so a run missing a schema
                // or fasta is reported before an empty name.
                if (everyRunHasOneFasta && string.IsNullOrWhiteSpace(experimentNameTextBox.Text))
                {
                    RadMessageBox.Show("Please enter an experiment name!", "Experiment Setup Error", MessageBoxButtons.OK, RadMessageIcon.Error);
                }
                else if (everyRunHasOneFasta)
                {
                    this.DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    RadMessageBox.Show("There is at least one run without assigned Fasta file or analysis schema!\nPlease make sure all runs do have a Fasta file and an analysis schema assigned.", "Experiment Setup Error", MessageBoxButtons.OK, RadMessageIcon.Error);
                }
            }
        }

        /// <summary>
        /// Runses the tree_ selected node changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RadTreeViewEventArgs"/> instance containing the event data.</param>
        private void RunsTree_SelectedNodeChanged(object sender, RadTreeViewEventArgs e)
        {
            // Assigning is possible only from the root or a run. Fasta and analysis nodes disable
            // both links.
            if (e.Node is FastaNode || e.Node is AnalysisNode)
            {
                assignFastaLink.Enabled = false;
                assignAnalysisSettingsLink.Enabled = false;
            }
            else
            {
                assignFastaLink.Enabled = true;
                assignAnalysisSettingsLink.Enabled = true;
            }
        }

        /// <summary>
        /// Assigns the analysis settings link_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void AssignAnalysisSettingsLink_Click(object sender, EventArgs e)
        {
            var sssf = new SpanSearchSpaceForm(2);
            sssf.StartPosition = FormStartPosition.CenterParent;
            DialogResult result = sssf.ShowDialog();
            // With the root selected, the settings apply to every run. With a single run selected,
            // they apply only to that run. Any other selection, such as a fasta or analysis node,
            // ignores the dialog result.
            if (result == DialogResult.OK && runsTree.SelectedNode == rootNode)
            {
                runsTree.BeginUpdate();
                // This foreach casts every child of the root to RunNode. That holds because only
                // RunNodes are ever added under the root.
                foreach (RunNode node in runsTree.SelectedNode.Nodes)
                {
                    addAnalysisSchema(sssf, node);
                }

                runsTree.EndUpdate();
            }
            else if (result == DialogResult.OK && runsTree.SelectedNode is RunNode)
            {
                addAnalysisSchema(sssf, (RunNode)runsTree.SelectedNode);
            }
        }

        private void addAnalysisSchema(SpanSearchSpaceForm sssf, RunNode node)
        {
            // A run keeps at most one analysis schema: an existing one is replaced instead of
            // adding a second. This keeps the "exactly one" check at Start satisfiable.
            AnalysisNode[] nodes = node.Nodes.OfType<AnalysisNode>().ToArray();
            AnalysisNode qnode = nodes.Length == 0 ? null : nodes[0];

            if (qnode != null)
            {
                node.Nodes.Remove(qnode);
            }

            node.Nodes.Add(new AnalysisNode(sssf.getAnalysisSettings()));

            orderNodes();
        }

        /// <summary>
        /// Assigns the fasta link_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void AssignFastaLink_Click(object sender, EventArgs e)
        {
            var sssf = new SpanSearchSpaceForm(1);
            sssf.StartPosition = FormStartPosition.CenterParent;
            DialogResult result = sssf.ShowDialog();
            if (result == DialogResult.OK && runsTree.SelectedNode == rootNode)
            {
                runsTree.BeginUpdate();
                foreach (RunNode node in runsTree.SelectedNode.Nodes)
                {
                    // A new FastaGroupNode is built for each run, because a tree node can belong
                    // to only one parent and the runs must not share node instances.
                    addFastaFile(new FastaGroupNode(sssf.getFastaFiles()), node);
                }

                runsTree.EndUpdate();
            }
            else if (result == DialogResult.OK && runsTree.SelectedNode is RunNode)
            {
                addFastaFile(new FastaGroupNode(sssf.getFastaFiles()), (RunNode)runsTree.SelectedNode);
            }
        }


        /// <summary>
        /// Setups the experiment form_ shown.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SetupExperimentForm_Shown(object sender, EventArgs e)
        {
            if (setupMode == SetupMode.NEW_EXPERIMENT)
            {
                // Only new experiments reset the panel to the default schema, so an existing
                // experiment keeps its own schema after the form is shown.
                profilePanel.setDefaultSchema(AnalysisPropertiesProfileExternal.getDefaultProfile().getSchemaName());
            }
        }

        /// <summary>
        /// Orders the nodes.
        /// </summary>
        private void orderNodes()
        {
            // Rebuilds every run's children in a fixed order: fasta nodes sorted by name, then a
            // single analysis node last. Any child that is neither a FastaNode nor an AnalysisNode
            // is dropped here, and only the first analysis node is kept.
            foreach (RunNode run in rootNode.Nodes)
            {
                List<RadTreeNode> list = new List<RadTreeNode>();
                if (run.Nodes.OfType<FastaNode>().ToList().Count > 0)
                {
                    list = run.Nodes.OfType<FastaNode>().OrderBy(fasta => fasta.fasta.Name).ToList<RadTreeNode>();
                }
                if (run.Nodes.OfType<AnalysisNode>().ToList().Count > 0)
                {
                    list.Add(run.Nodes.OfType<AnalysisNode>().First());
                }

                // Clearing and re-adding is what applies the new order, since the sorted list
                // holds the same node objects.
                run.Nodes.Clear();
                run.Nodes.AddRange(list);
            }
        }

        /// <summary>
        /// Okbuttons the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void okButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runses the tree_ mouse up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void runsTree_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                RadTreeNode node = runsTree.GetNodeAt(e.X, e.Y);
                runsTree.SelectedNode = node;
            }
        }

        /// <summary>
        /// Runses the tree_ value validating.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TreeNodeValidatingEventArgs"/> instance containing the event data.</param>
        private void runsTree_ValueValidating(object sender, TreeNodeValidatingEventArgs e)
        {
            // A null edit value resets the run to its default label: CustomText is cleared and the
            // node shows RunLabel again.
            if (e.Node is RunNode && e.NewValue == null)
            {
                ((RunNode)e.Node).CustomText = null;
                e.NewValue = ((RunNode)e.Node).RunLabel;
            }
        }

        /// <summary>
        /// Runses the tree_ double click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void runsTree_DoubleClick(object sender, EventArgs e)
        {
            if (runsTree.SelectedNode != null && runsTree.SelectedNode is RunNode)
            {
                runsTree.SelectedNode.BeginEdit();
            }
        }

        /// <summary>
        /// Runses the tree_ editor initialized.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TreeNodeEditorInitializedEventArgs"/> instance containing the event data.</param>
        private void runsTree_EditorInitialized(object sender, TreeNodeEditorInitializedEventArgs e)
        {
            e.Editor.Value = e.Node.Text;
        }

        /// <summary>
        /// Runses the tree_ edited.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TreeNodeEditedEventArgs"/> instance containing the event data.</param>
        private void runsTree_Edited(object sender, TreeNodeEditedEventArgs e)
        {
            if (e.Node is RunNode)
            {
                ((RunNode)e.Node).CustomText = e.Node.Text;
            }
        }

        /// <summary>
        /// Runses the tree_ editing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TreeNodeEditingEventArgs"/> instance containing the event data.</param>
        private void runsTree_Editing(object sender, TreeNodeEditingEventArgs e)
        {
            // Only run nodes can be renamed. The root, fasta and analysis nodes refuse editing.
            e.Cancel = !(e.Node is RunNode);
        }

        /// <summary>
        /// Removeds the selected click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void removeSelected_Click(object sender, EventArgs e)
        {
            List<RadTreeNode> nodesToRemove = new List<RadTreeNode>();
            // The selection is copied first because removing nodes changes SelectedNodes while it
            // is being enumerated.
            nodesToRemove.AddRange(runsTree.SelectedNodes);
            runsTree.BeginUpdate();

            foreach (var selectedNode in nodesToRemove)
            {
                try
                {
                    selectedNode.Remove();
                }
                catch { }
            }

            runsTree.EndUpdate();
        }

        /// <summary>
        /// Inits the existing experiment tree.
        /// </summary>
        /// <param name="rawFiles">The raw files.</param>
        private void initExistingExperimentTree(string[] rawFiles)
        {
            // rawFiles must contain at least one entry, otherwise indexing [0] throws. The first
            // file's name becomes the initial experiment and root name when no name is set yet.
            if (string.IsNullOrEmpty(experimentNameTextBox.Text)) experimentNameTextBox.Text = Path.GetFileNameWithoutExtension(rawFiles[0]);
            runsTree.BeginUpdate();
            rootNode.Text = experimentNameTextBox.Text;
            runsTree.SelectedNode = rootNode;

            foreach (string file in rawFiles)
            {
                try
                {
                    addRawToTree(file);
                }
                catch (Exception f)
                {
                    // A file that fails to load is reported and skipped, so the remaining files
                    // are still added.
                    MessageBox.Show("Cannot load the file: " + Path.GetFileName(file) + f.Message);
                }
            }

            runsTree.ExpandAll();
            runsTree.EndUpdate();
        }

        /// <summary>
        /// Adds the raw to tree.
        /// </summary>
        /// <param name="file">The file.</param>
        private void addRawToTree(string file)
        {
            RunNode node = new RunNode(file);
            rootNode.Nodes.Add(node);
        }



        /// <summary>
        /// Runses the tree_ key down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void runsTree_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete follows the same rule as the Remove link: nothing happens while that link is
            // disabled.
            if (e.KeyCode == Keys.Delete && removeSelected.Enabled)
            {
                removeSelected_Click(null, null);
            }
        }

        /// <summary>
        /// Runses the tree_ node removed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RadTreeViewEventArgs"/> instance containing the event data.</param>
        private void runsTree_NodeRemoved(object sender, RadTreeViewEventArgs e)
        {
            // Removing the root leaves the tree empty, so a new root named after the experiment is
            // recreated. This keeps rootNode always attached to the tree.
            if (e.Node == rootNode)
            {
                rootNode = new RadTreeNode(experimentNameTextBox.Text);
                runsTree.Nodes.Add(rootNode);
                rootNode.Image = IconHandler.getIconFromResourceAsImage(IconHandler.SEARCH_KEY, 16);
                runsTree.SelectedNode = rootNode;
            }

            // Actions that need runs are enabled only while the root has at least one child.
            removeSelected.Enabled = rootNode.Nodes.Count > 0;
            startButton.Enabled = rootNode.Nodes.Count > 0;
            assignAnalysisSettingsLink.Enabled = rootNode.Nodes.Count > 0;
            assignFastaLink.Enabled = rootNode.Nodes.Count > 0;
        }

        /// <summary>
        /// Experiments the name text box_ text changing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangingEventArgs"/> instance containing the event data.</param>
        private void experimentNameTextBox_TextChanging(object sender, TextChangingEventArgs e)
        {
            if (rootNode != null)
            {
                // The root label follows the name box. The guard skips updates that come before
                // the tree exists.
                rootNode.Text = e.NewValue;

            }
        }
        /// <summary>
        /// Adds the fasta file.
        /// </summary>
        /// <param name="fastaNodes">The fasta nodes.</param>
        /// <param name="node">The node.</param>
        private void addFastaFile(FastaGroupNode fastaNodes, RunNode node)
        {
            foreach (var fastaNode in fastaNodes.fastaNodes)
            {
                // Fasta nodes are deduplicated by display text within the run, so assigning the
                // same file twice adds it only once.
                if (node.Nodes.Where(tmp => tmp.Text.Equals(fastaNode.Text)).ToArray().Length <= 0)
                {
                    node.Nodes.Add(fastaNode);
                }
            }

            orderNodes();
        }

        /// <summary>
        /// Gets the pipeline.
        /// </summary>
        /// <returns>AbstractPipeline.</returns>
        public AbstractPipeline getPipeline()
        {
            if (pipeline == null)
            {
                // The pipeline is built once and cached, so later calls return the same instance
                // even if the tree or settings change afterwards. Each run needs exactly one
                // AnalysisNode, or First() throws; StartButton_Click checks this before the dialog
                // closes with OK.
                List<SuperRun> sr_list = new List<SuperRun>(rootNode.Nodes.Count);
                foreach (RunNode runNode in rootNode.Nodes)
                {
                    SearchEngineAnalysisSettings analysisSettings = runNode.Nodes.OfType<AnalysisNode>().First().sa;
                    SuperRun run = new SuperRun(runNode.Nodes.OfType<FastaNode>().Select(x => x.fasta).ToList(), runNode.Name, analysisSettings.getNumberOfSearches());
                    run.setAnalysisSchema(analysisSettings);
                    sr_list.Add(run);
                }

                Experiment pipelineExperiment = new Experiment(getExperimentName(), sr_list, profilePanel.getProfile());


                pipeline = new MainPipeline(pipelineExperiment, new List<IReportGenerator>() { new BasicReportGenerator() }, (AnalysisPropertiesProfileExternal)pipelineExperiment.speclibProfile);
            }

            return pipeline;
        }

        /// <summary>
        /// Gets the name of the experiment.
        /// </summary>
        /// <returns>System.String.</returns>
        public string getExperimentName()
        {
            return experimentNameTextBox.Text;
        }

        /// <summary>
        /// Setups the back all visibilities and availabilities for buttons in this class.
        /// </summary>
        private void setBackAllVisibilitiesAndAvailabilitiesForButtons()
        {
            // Adding runs is allowed only for new experiments; removing is allowed in every mode
            // except read-only.
            addRunsButton.Enabled = setupMode == SetupMode.NEW_EXPERIMENT;
            removeSelected.Enabled = setupMode != SetupMode.READ_ONLY;

            addRunsButton.Visible = true;
            removeSelected.Visible = true;
        }

        /// <summary>
        /// Adds the runs from file_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void addRunsFromFile_Click(object sender, EventArgs e)
        {
            if (addRunsButton.Enabled)
            {
                addRuns(true);
            }
        }

        /// <summary>
        /// Addds the raw from directory_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void AddRawFromDirectory_Click(object sender, EventArgs e)
        {
            if (addRunsButton.Enabled)
            {
                addRuns(false);
            }
        }

        /// <summary>
        /// Adds the runs.
        /// </summary>
        /// <param name="fromFile">if set to <c>true</c> [from file].</param>
        private void addRuns(bool fromFile)
        {
            if (!fromFile)
            {
                string file;
                DialogResult result = SmartFileDialog.getFolderBrowserDialog(MasterForm.Instance, "LoadRawFolder", out file);
                if (result == DialogResult.OK && file.ToLower().EndsWith(".d"))
                {
                    // Duplicate detection compares against node names, which are the full paths,
                    // so the same folder or file is added only once. Only folders ending in ".d"
                    // are accepted as runs.
                    if (!rootNode.Nodes.Contains(file)) {
                        rootNode.Nodes.Add(new RunNode(file));
                    }
                }
            }
            else
            {
                var d = SmartFileDialog.getOpenFileDialog("DDA");
                d.Multiselect = true;
                d.Filter = "All Supported Files (*.raw, *.wiff, *.yep, *.baf, *.htrms)|*.raw;*.wiff;*.yep;*.baf;*.htrms|" +
                           "Thermo Raw File (*.raw)|*.raw|ABSciex wiff File (*.wiff)|*.wiff|Bruker yep File (*.yep)|*.yep|Fensatix HRM File (*.htrms)|*.htrms|All files (*.*)|*.*";
                if (d.ShowDialog() == DialogResult.OK)
                {
                    foreach (var file in d.FileNames)
                    {
                        if (!rootNode.Nodes.Contains(file)) {
                            rootNode.Nodes.Add(new RunNode(file));
                        }
                    }
                }
            }
            removeSelected.Enabled = true;
            startButton.Enabled = rootNode.Nodes.Count > 0;
            assignAnalysisSettingsLink.Enabled = rootNode.Nodes.Count > 0;
            assignFastaLink.Enabled = rootNode.Nodes.Count > 0;
            runsTree.ExpandAll();
        }

        /// <summary>
        /// Adds the node.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="child">The child.</param>
        private void addNode(RadTreeNode parent, RadTreeNode child)
        {
            // These marshal calls to the UI thread, so they are safe to call from worker threads.
            if (InvokeRequired)
            {
                Invoke(new Action<RadTreeNode, RadTreeNode>(addNode), new object[] { parent, child });
                return;
            }

            parent.Nodes.Add(child);
            parent.Expand();
        }

        /// <summary>
        /// Shows the error message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        private void showErrorMessage(string message, string title)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<string, string>(showErrorMessage), new object[] { message, title });
                return;
            }

            RadMessageBox.Show(message, title, MessageBoxButtons.OK, RadMessageIcon.Error);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and the layout of the form.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SetupExperimentForm));
            runsTree = new RadTreeView();
            startButton = new LinkLabelTemplate();
            addRunsButton = new SplitButtonTemplate("Add Runs ", "...");
            removeSelected = new LinkLabelTemplate();
            assignAnalysisSettingsLink = new LinkLabelTemplate();
            assignFastaLink = new LinkLabelTemplate("Fasta File...");
            experimentNameTextBox = new RadTextBox();
            rawBox = new GroupBoxTemplate();
            nameGroupBox = new GroupBoxTemplate();
            ((ISupportInitialize)runsTree).BeginInit();
            ((ISupportInitialize)rawBox).BeginInit();
            ((ISupportInitialize)nameGroupBox).BeginInit();
            mainPanel.BeginInit();
            SuspendLayout();

            // mainPanel
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Size = new Size(716, 470);

            // buttonPanel
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Size = new Size(716, 25);

            // rawBox
            rawBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            BorderlessPanel rawButtonPanel = new BorderlessPanel();
            rawButtonPanel.Dock = DockStyle.Bottom;
            rawButtonPanel.Height = 20;
            FlowLayoutPanel rawButtonFlow = new FlowLayoutPanel();
            rawButtonFlow.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            rawButtonFlow.AutoSize = true;
            rawButtonFlow.FlowDirection = FlowDirection.LeftToRight;
            rawButtonFlow.Location = new Point(0, 0);
            rawButtonFlow.Size = new Size(500, 20);
            rawButtonFlow.Padding = new Padding(10, 0, 0, 0);
            rawButtonFlow.Margin = new Padding(15, 2, 15, 2);
            rawButtonPanel.Controls.Add(rawButtonFlow);
            addRunsButton.Dock = DockStyle.Left;
            removeSelected.Dock = DockStyle.Left;
            assignAnalysisSettingsLink.Dock = DockStyle.Left;
            assignFastaLink.Dock = DockStyle.Left;
            rawButtonFlow.Controls.Add(addRunsButton);
            rawButtonFlow.Controls.Add(removeSelected);
            rawButtonFlow.Controls.Add(assignAnalysisSettingsLink);
            rawButtonFlow.Controls.Add(assignFastaLink);
            rawBox.Controls.Add(runsTree);
            rawBox.Controls.Add(rawButtonPanel);
            rawBox.Dock = DockStyle.Fill;
            expTreeSplit.Controls.Add(rawBox);
            rawBox.Title = "Raw Data";
            rawBox.Location = new Point(12, 73);
            rawBox.Name = "rawBox";
            rawBox.Size = new Size(692, 175);
            rawBox.TabIndex = 0;
            rawBox.TabStop = false;

            // mainSplit
            mainSplit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            mainSplit.Location = new Point(12, 73);
            mainSplit.Size = new Size(692, 390);
            mainSplit.SplitPanels.Add(expTreeSplit);
            mainSplit.SplitPanels.Add(settingsSplit);

            // settingsPageView
            settingsPageView.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            settingsPageView.Location = new Point(12, 251);
            settingsPageView.Size = new Size(692, 210);
            settingsPageView.Padding = new Padding(0);

            // settingsPanel
            settingsPanel.PanelElement.PanelBorder.Width = 1f;
            settingsPanel.PanelElement.PanelBorder.ForeColor = TemplateColors.BORDER_DARK;
            settingsPanel.Padding = new Padding(1);
            settingsPanel.Dock = DockStyle.Fill;
            NoInternalBordersPanel settingsContainer = new NoInternalBordersPanel();
            settingsContainer.Dock = DockStyle.Fill;
            settingsContainer.Controls.Add(settingsPanel);
            settingsPage.Controls.Add(settingsContainer);
            settingsPageView.Dock = DockStyle.Fill;
            settingsPageView.ViewElement.ContentArea.Padding = new Padding(1);
            settingsPageView.ViewElement.ContentArea.BorderColor = TemplateColors.BORDER_DARK;
            settingsPageView.Pages.Add(settingsPage);
            settingsPageView.ViewElement.ShowItemCloseButton = false;
            settingsSplit.Controls.Add(settingsPageView);
            settingsPageView.ViewElement.BorderColor = TemplateColors.BORDER_DARK;
            RadPageViewStripElement stripElement = settingsPageView.ViewElement as RadPageViewStripElement;
            stripElement.StripAlignment = StripViewAlignment.Bottom;
            stripElement.StripButtons = ~StripViewButtons.None;
            settingsPageView.BackColor = Color.White;
            settingsPageView.ViewElement.BackColor = Color.White;
            settingsPageView.Padding = new Padding(1, 0, 0, 0);

            // runsTree
            runsTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            runsTree.Location = new Point(2, 23);
            runsTree.Name = "runsTree";
            runsTree.Size = new Size(682, 142);
            runsTree.ItemHeight = 20;
            runsTree.SpacingBetweenNodes = -1;
            runsTree.TabIndex = 0;
            runsTree.Text = "radTreeView1";
            runsTree.TreeViewElement.BorderWidth = 0f;

            // nameGroupBox
            nameGroupBox.AccessibleRole = AccessibleRole.Grouping;
            nameGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            nameGroupBox.Controls.Add(experimentNameTextBox);
            nameGroupBox.Controls.Add(nameLabel);
            nameGroupBox.Title = "Experiment";
            nameGroupBox.Location = new Point(12, 6);
            nameGroupBox.Name = "radGroupBox1";
            nameGroupBox.Size = new Size(692, 64);
            nameGroupBox.TabIndex = 4;

            // experimentNameTextBox
            experimentNameTextBox.Location = new Point(61, 30);
            experimentNameTextBox.Name = "experimentNameBox";
            experimentNameTextBox.Size = new Size(613, 20);
            experimentNameTextBox.TabIndex = 1;
            experimentNameTextBox.TabStop = false;
            experimentNameTextBox.AutoSize = false;
            experimentNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            experimentNameTextBox.TextBoxElement.Border.ForeColor = TemplateColors.BORDER_LIGHT;

            // startButton
            startButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            startButton.Location = new Point(650, 0);
            startButton.Name = "startButton";
            startButton.Size = new Size(77, 25);
            startButton.TabIndex = 2;
            startButton.Text = "Start";

            // addRunsButton
            addRunsButton.Name = "addRunsButton";
            addRunsButton.AutoSize = true;
            addRunsButton.TabIndex = 3;
            addRunsButton.Text = "Add Runs...";
            addRunsButton.AddItem(addRawFromFile);
            addRunsButton.AddItem(addRawFromDirectory);

            // removeSelected
            removeSelected.Name = "removeSelected";
            removeSelected.AutoSize = true;
            removeSelected.Margin = new Padding(10, 4, 4, 0);
            removeSelected.TabIndex = 3;
            removeSelected.Text = "Remove";
            removeSelected.Enabled = false;

            Anchor = AnchorStyles.Left | AnchorStyles.Right;

            // nameLabel
            nameLabel.AutoSize = true;
            nameLabel.Location = new Point(17, 33);
            nameLabel.Name = "label1";
            nameLabel.Size = new Size(39, 13);
            nameLabel.TabIndex = 0;
            nameLabel.Text = "Name:";

            // assignAnalysisSettingsLink
            assignAnalysisSettingsLink.Name = "assignAnalysisSettingsLink";
            assignAnalysisSettingsLink.AutoSize = true;
            assignAnalysisSettingsLink.TabIndex = 4;
            assignAnalysisSettingsLink.Margin = new Padding(10, 4, 4, 0);
            assignAnalysisSettingsLink.Text = "Analysis settings...";

            // assignFastaLink
            assignFastaLink.AutoSize = true;
            assignFastaLink.Margin = new Padding(10, 4, 4, 0);

            // SetupExperimentForm
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 600);
            mainPanel.Controls.Add(nameGroupBox);
            mainPanel.Controls.Add(mainSplit);
            buttonPanel.Controls.Add(startButton);
            Controls.Add(mainPanel);
            Controls.Add(buttonPanel);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "SetupExperimentForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Experiment Setup";
            mainPanel.EndInit();
            ((ISupportInitialize)runsTree).EndInit();
            ((ISupportInitialize)rawBox).EndInit();
            rawBox.ResumeLayout(false);
            ((ISupportInitialize)nameGroupBox).EndInit();
            nameGroupBox.ResumeLayout(false);
            nameGroupBox.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Class RunNode.
        /// Implements the <see cref="Telerik.WinControls.UI.RadTreeNode" />
        /// </summary>
        /// <seealso cref="Telerik.WinControls.UI.RadTreeNode" />
        private class RunNode : RadTreeNode
        {
            /// <summary>
            /// The custom text
            /// </summary>
            private string customText;

            /// <summary>
            /// The node icon
            /// </summary>
            private static Image nodeIcon = IconHandler.getIconFromResourceAsImage(IconHandler.TREE_RUN_ICO_KEY, 0);

            /// <summary>
            /// Initializes a new instance of the <see cref="RunNode"/> class.
            /// </summary>
            /// <param name="file">The file.</param>
            public RunNode(string file)
            {
                Name = file;
                // Name keeps the full path, used for duplicate checks and for building the
                // SuperRun. Text shows only the file name, e.g. "C:\data\run1.raw" shows as
                // "run1".
                Text = Path.GetFileNameWithoutExtension(file);
                Image = nodeIcon;
            }

            /// <summary>
            /// Gets or sets the run label.
            /// </summary>
            /// <value>The run label.</value>
            public string RunLabel
            {
                // RunLabel falls back to Name, which is the full file path given to the
                // constructor, and not the shortened display text.
                get { return customText != null ? customText : Name; }
                set
                {
                    if (customText == null)
                    {
                        Name = value;
                        Text = Name;
                    }
                }
            }

            /// <summary>
            /// Gets or sets the custom text.
            /// </summary>
            /// <value>The custom text.</value>
            public string CustomText
            {
                get { return customText != null ? customText : Name; }
                set
                {
                    // Setting the text equal to the file path clears the custom label. Blank or
                    // whitespace text keeps customText but shows the path-derived Name instead.
                    if (!Name.Equals(value))
                    {
                        customText = value;

                        if (!string.IsNullOrEmpty(customText) && !string.IsNullOrWhiteSpace(customText))
                        {
                            Text = customText;
                        }
                        else
                        {
                            Text = Name;
                        }
                    }
                    else
                    {
                        customText = null;
                    }
                }
            }
        }

        /// <summary>
        /// Since we do not build a run class in the search engine GUI but only the fasta files
        /// we need to store the fasta file set in one object, which is hold in this class
        /// </summary>
        private class FastaGroupNode
        {
            /// <summary>
            /// A list of ManagedFasta files which will belong to a run
            /// </summary>
            public List<ManagedFASTAFile> fastaList;
            /// <summary>
            /// A nodes from the fasta list
            /// </summary>
            public List<FastaNode> fastaNodes;

            /// <summary>
            /// Builds a fasta group from a list of fasta files
            /// </summary>
            /// <param name="fastaList"></param>
            public FastaGroupNode(List<ManagedFASTAFile> fastaList)
            {
                this.fastaList = fastaList;
                this.fastaNodes = new List<FastaNode>();
                foreach (var fasta in this.fastaList)
                {
                    this.fastaNodes.Add(new FastaNode(fasta));
                }
            }
        }


        /// <summary>
        /// Class FastaNode.
        /// Implements the <see cref="Telerik.WinControls.UI.RadTreeNode" />
        /// </summary>
        /// <seealso cref="Telerik.WinControls.UI.RadTreeNode" />
        private class FastaNode : RadTreeNode
        {
            /// <summary>
            /// The fasta
            /// </summary>
            public ManagedFASTAFile fasta;

            /// <summary>
            /// The node icon
            /// </summary>
            private static Image nodeIcon = IconHandler.getIconFromResourceAsImage(IconHandler.FASTA_FILE_KEY, 16);

            /// <summary>
            /// Initializes a new instance of the <see cref="FastaNode"/> class.
            /// </summary>
            /// <param name="fasta">The fasta.</param>
            public FastaNode(ManagedFASTAFile fasta)
            {
                this.fasta = fasta;
                Text = this.fasta.Name;
                Image = nodeIcon;
            }
        }


        /// <summary>
        /// Class AnalysisNode.
        /// Implements the <see cref="Telerik.WinControls.UI.RadTreeNode" />
        /// </summary>
        /// <seealso cref="Telerik.WinControls.UI.RadTreeNode" />
        private class AnalysisNode : RadTreeNode
        {
            /// <summary>
            /// The sa
            /// </summary>
            public SearchEngineAnalysisSettings sa;

            /// <summary>
            /// The node icon
            /// </summary>
            private static Image nodeIcon = IconHandler.getIconFromResourceAsImage(IconHandler.SEARCH_KEY, 16);

            /// <summary>
            /// Initializes a new instance of the <see cref="AnalysisNode"/> class.
            /// </summary>
            /// <param name="sa">The sa.</param>
            public AnalysisNode(SearchEngineAnalysisSettings sa)
            {
                this.sa = sa;
                Text = this.sa.getSchemaName();
                Image = nodeIcon;
            }
        }
    }
}
