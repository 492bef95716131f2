/*
 * Shows an experiment as a tree in a docked side panel and keeps a shared result panel in step
 * with it. The constructor subscribes to a processing pipeline and starts it, builds the layout,
 * and wires the tree and search box events. Selecting a tree node hands that node to the result
 * panel. Expanding or collapsing a node opens or closes the node's own data. Pipeline progress
 * messages arrive through notify, possibly off the UI thread, and refresh the result panel only
 * when they concern the experiment or super run that is currently selected.
 */
using GuiTemplates;
using ObserverLib;
using SearchEngine_GUI.NodeObjects;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Pipeline;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using System;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Docking;
using Label = System.Windows.Forms.Label;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Size = System.Drawing.Size;

namespace SearchEngine_GUI.Review_Perspective
{

    public class RunlistPanel : SplitPanelTemplate, IObserver
    {

        /// <summary>
        /// Pipeline whose progress messages this panel observes through notify.
        /// </summary>
        private AbstractPipeline pipeline;

        /// <summary>
        /// Result panel shared with the tree: it receives each selection and is refreshed when
        /// matching summaries change.
        /// </summary>
        private NewResultPanel resultPanel;

        public RunlistPanel(NewResultPanel resultPanel, AbstractPipeline pipeline)
        {
            this.pipeline = pipeline;
            // Registration comes before run, so messages the pipeline sends as soon as it starts
            // already reach notify.
            pipeline.addObserver(this);
            // The pipeline runs on a worker thread, so the window stays responsive.
            pipeline.run(newThread:true);
            this.resultPanel = resultPanel;

            Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
            VerticalScroll.Enabled = true;
            BackColor = System.Drawing.Color.White;

            SplitPanelElement.Border.ForeColor = TemplateColors.BORDER_DARK;
            SizeInfo.SizeMode = SplitPanelSizeMode.Relative;
            // In relative size mode the panel claims 15 % of the docking width and never shrinks
            // below 140 pixels.
            SizeInfo.RelativeRatio = new System.Drawing.SizeF(.15f, .9f);
            SizeInfo.MinimumSize = new Size(140, 0);
            SplitPanelElement.BackColor = System.Drawing.Color.White;

            searchTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            searchTextBox.Location = new System.Drawing.Point(1, 1);
            searchTextBox.AutoSize = false;
            searchTextBox.NullText = "Search...";
            searchTextBox.Size = new Size(233, 19); 
            searchTextBox.TabIndex = 0;
            searchBoxPanel.Controls.Add(searchTextBox);
            ((Telerik.WinControls.Primitives.BorderPrimitive)searchTextBox.GetChildAt(0).GetChildAt(2)).Width = 0;
            searchTextBox.TextChanged += searchTextBox_TextChanged;
            searchBoxPanel.Controls.Add(searchTextBox);

            searchBoxPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            searchBoxPanel.Location = new System.Drawing.Point(1, 479);
            searchBoxPanel.Padding = new System.Windows.Forms.Padding(3, 2, 3, 0);
            searchBoxPanel.Size = new Size(235, 21);
            searchBoxPanel.TabIndex = 0;

            ((Telerik.WinControls.RadElement)(RadPanelElement)searchBoxPanel.GetChildAt(0)).Padding = new System.Windows.Forms.Padding(1);
            ((Telerik.WinControls.Primitives.BorderPrimitive)searchBoxPanel.GetChildAt(0).GetChildAt(1)).BoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            ((Telerik.WinControls.Primitives.BorderPrimitive)searchBoxPanel.GetChildAt(0).GetChildAt(1)).LeftWidth = 0f;
            ((Telerik.WinControls.Primitives.BorderPrimitive)searchBoxPanel.GetChildAt(0).GetChildAt(1)).RightWidth = 0f;
            ((Telerik.WinControls.Primitives.BorderPrimitive)searchBoxPanel.GetChildAt(0).GetChildAt(1)).BottomWidth = 0f;
            ((Telerik.WinControls.Primitives.BorderPrimitive)searchBoxPanel.GetChildAt(0).GetChildAt(1)).TopColor = System.Drawing.Color.FromArgb(((int)(((byte)(219)))), ((int)(((byte)(223)))), ((int)(((byte)(230)))));
            ((Telerik.WinControls.Primitives.BorderPrimitive)searchBoxPanel.GetChildAt(0).GetChildAt(1)).SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;

            tree.Padding = new System.Windows.Forms.Padding(0);
            tree.TreeIndent = 10;
            tree.TreeViewElement.BorderLeftWidth = 0;
            tree.TreeViewElement.BorderBottomWidth = 0f;
            tree.TreeViewElement.BorderRightWidth = 0f;
            tree.TreeViewElement.BorderTopColor = TemplateColors.BORDER_LIGHT;
            tree.ShowItemToolTips = true;
            tree.NodeExpandedChanging += Tree_NodeExpandedChanging;

            ((Telerik.WinControls.UI.RadPanelElement)treePanel.GetChildAt(0)).Padding = new System.Windows.Forms.Padding(1);
            ((Telerik.WinControls.Primitives.BorderPrimitive)treePanel.GetChildAt(0).GetChildAt(1)).BoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            ((Telerik.WinControls.Primitives.BorderPrimitive)treePanel.GetChildAt(0).GetChildAt(1)).LeftWidth = 0f;
            ((Telerik.WinControls.Primitives.BorderPrimitive)treePanel.GetChildAt(0).GetChildAt(1)).RightWidth = 0f;
            ((Telerik.WinControls.Primitives.BorderPrimitive)treePanel.GetChildAt(0).GetChildAt(1)).BottomWidth = 0f;
            ((Telerik.WinControls.Primitives.BorderPrimitive)treePanel.GetChildAt(0).GetChildAt(1)).TopWidth = 0f;
            ((Telerik.WinControls.Primitives.BorderPrimitive)treePanel.GetChildAt(0).GetChildAt(1)).SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            tree.Dock = System.Windows.Forms.DockStyle.Fill;
            treePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            treePanel.Height = 300;
            treePanel.PanelElement.PanelBorder.Width = 0;
            treePanel.Controls.Add(tree);
            treePanel.Padding = new System.Windows.Forms.Padding(0);

            // Both panels are docked: the search box sits at the bottom and the tree panel fills
            // the rest.
            this.Controls.Add(treePanel);
            this.Controls.Add(searchBoxPanel);
            // Subscribed last, so the layout set above raises no selection changes into the result
            // panel.
            tree.SelectedNodeChanged += tree_SelectedNodeChanged;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these controls and the tree
        /// already exist when the constructor configures them.
        /// </summary>
        RadPanel treePanel = new RadPanel();
        RadPanel searchBoxPanel = new RadPanel();
        RadTextBox searchTextBox = new RadTextBox();

        private void Tree_NodeExpandedChanging(object sender, RadTreeViewCancelEventArgs e)
        {
            // The event fires before the state flips, so a node that is still Expanded is about to
            // collapse and is closed, and a collapsed one is opened. The cast expects every node
            // to be a TransferObjectNode.
            if (e.Node.Expanded)
            {
                ((TransferObjectNode)e.Node).close();
            }
            else
            {
                ((TransferObjectNode)e.Node).open();
            }
        }

        private Telerik.WinControls.UI.RadTreeView tree = new Telerik.WinControls.UI.RadTreeView();

        private void tree_SelectedNodeChanged(object sender, EventArgs e)
        {
            // Passes the node itself, or null when the selection is cleared, and leaves it to the
            // result panel to decide what to show.
            resultPanel.setSelection(tree.SelectedNode);
        }

        /// <summary>
        /// This method is used to handle search events
        /// </summary>
        private void searchTextBox_TextChanged(object sender, EventArgs e)
        {
            tree.BeginUpdate(); /* temporarily suppress node repainting, to improve performance */
            foreach (RadTreeNode node in tree.Nodes)
            {
                // Case-insensitive substring match on top-level nodes only. Child nodes are not
                // filtered. Empty text matches every node, so clearing the box shows everything
                // again.
                node.Visible = node.Text.ToLower().Contains(searchTextBox.Text.ToLower());
            }
            tree.EndUpdate(); /* resume node repainting */
        }

        public void buildTree(Experiment exp)
        {
            tree.BeginUpdate();
            // Replaces any previous tree with a single experiment root.
            tree.Nodes.Clear();
            tree.Nodes.Add(new ExperimentNode(exp));
            // Selecting the root fires tree_SelectedNodeChanged, so the result panel starts out on
            // the experiment.
            tree.SelectedNode = tree.Nodes[0];
            tree.EndUpdate();
        }

        private void updateExpChart(ExperimentSummaryUpdatedMessage message)
        {
            // notify can run on the pipeline thread, and controls may only be touched on the UI
            // thread. Invoke re-enters this method there and blocks the caller until it has
            // finished.
            if (InvokeRequired)
            {
                Invoke(new Action<ExperimentSummaryUpdatedMessage>(updateExpChart), message);
            }
            else if (tree.SelectedNode != null && tree.SelectedNode is ExperimentNode &&
                ((ExperimentNode)tree.SelectedNode).Experiment == message.Experiment)
            {
                resultPanel.refresh();
            }
            else if (tree.SelectedNode != null && tree.SelectedNode is SuperRunNode)
            {
                // Any experiment update also refreshes a selected super run: the message is built
                // from the selected node's own SuperRun, so the identity check in updateSRChart
                // passes. For example, if super run A is selected, an experiment update leads to
                // updateSRChart(A), A == A, and the result panel refreshes.
                this.updateSRChart(new SuperRunSummaryUpdatedMessage(((SuperRunNode)tree.SelectedNode).SuperRun, this));
            }
        }

        private void updateSRChart(SuperRunSummaryUpdatedMessage message)
        {
            // Same UI-thread hand-off as in updateExpChart.
            if (InvokeRequired)
            {
                Invoke(new Action<SuperRunSummaryUpdatedMessage>(updateSRChart), message);
            }
            else if (tree.SelectedNode != null && tree.SelectedNode is SuperRunNode &&
                ((SuperRunNode)tree.SelectedNode).SuperRun == message.SuperRun)
            {
                // Refreshes only when the update is for the very SuperRun object that is selected
                // (reference equality). Other super runs are ignored.
                resultPanel.refresh();
            }
        }

        public void notify(ObserverMessage message)
        {
            // Message types other than these two are ignored.
            if (message is ExperimentSummaryUpdatedMessage)
            {
                updateExpChart((ExperimentSummaryUpdatedMessage)message);
            }
            else if (message is SuperRunSummaryUpdatedMessage)
            {
                updateSRChart((SuperRunSummaryUpdatedMessage)message);
            }
        }
    }
}
