/*
 * A Telerik tree view of QC history folders. Every HistoryEntryNode it holds is queued into a
 * QCHistoryFileLoadingWorker, either through NodeAdded or by a crawl started when a path is
 * monitored. The worker only runs after StartFileLoader is called. When it reports its queue
 * drained, the tree raises FilterRefeshRequired, re-sorts with QCTreeComparer while keeping or
 * setting a selection, then raises LoadingComplete. Right-clicking empty space opens a menu that
 * adds an instrument through QCManager.
 */
using EnvironmentVariables;
using GuiTemplates;
using GuiTemplates.FileSystemTree;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using System.Threading.Tasks;

namespace QualityControl.GUI.QCFileSystemNodes
{
    public class QCFileSystemTree : FileSystemTree
    {
        public event EventHandler FilterRefeshRequired;
        public event EventHandler LoadingComplete;

        /// <summary>
        /// Shared by NodeAdded, the crawl methods and refreshPanelHistoryMatching; its AllProcessed
        /// event drives sorting and LoadingComplete.
        /// </summary>
        private readonly QCHistoryFileLoadingWorker fileLoadingWorker = new QCHistoryFileLoadingWorker();
        private RadContextMenu treeContextMenu = new RadContextMenu();
        private RadMenuItem addInstrumentItem = new RadMenuItem("Add Instrument");

        public QCFileSystemTree(SoftwareVersionType version, FileSystemNodeFactory nodeFactory = null) : base(version, nodeFactory, true, false)
        {
            this.AllowArbitraryItemHeight = true;
            fileLoadingWorker.AllProcessed += new EventHandler<HistoryEntryNode>(this.fileLoadingWorker_AllProcessed);
            NodeAdded += new RadTreeView.RadTreeViewEventHandler(QCFileSystemTree_NodeAdded);
            this.MouseUp += new MouseEventHandler(QCFileSystemTree_MouseUp);
            addInstrumentItem.Click += new EventHandler(AddInstrumentItem_Click);
            this.treeContextMenu.Items.Add(addInstrumentItem);
        }

        public void StartFileLoader()
        {
            fileLoadingWorker.start();
        }

        private void AddInstrumentItem_Click(object sender, EventArgs e)
        {
            SimpleTextInputForm inputForm = new SimpleTextInputForm("Add Instrument", "Unknown Instrument", "Specify the name of the instrument you want to add", (Regex)null, true, true);
            inputForm.Width = 300;
            inputForm.Height = 130;
            inputForm.Icon = this.FindForm().Icon;
            inputForm.Multiline = false;
            inputForm.AutoReplaceWhitespaceWithUnderscore = false;
            inputForm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            if (inputForm.ShowDialog() == DialogResult.OK)
            {
                string newInstrumentName = inputForm.getUserInputText().Trim();
                if (!string.IsNullOrEmpty(newInstrumentName))
                {
                    // The new instrument's key is DateTime.Now.Ticks as text, a number that grows
                    // with the clock, and the trimmed input is its name.
                    QCManager.getInstance().addInstrument(DateTime.Now.Ticks.ToString(), newInstrumentName);
                }
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            inputForm.Dispose();
        }

        private void QCFileSystemTree_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                RadTreeNode node = this.GetNodeAt(e.X, e.Y);
                // The menu appears only over empty space; a right-click on a node does nothing
                // here.
                if (node == null) //Click on empty area
                {
                    this.treeContextMenu.Show(this, e.Location);
                }
            }
        }

        /// <summary>
        /// The worker raises AllProcessed on its own thread, so the handler re-enters itself on the
        /// UI thread before touching nodes.
        /// </summary>
        private void fileLoadingWorker_AllProcessed(object sender, HistoryEntryNode e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Action<object, HistoryEntryNode>(fileLoadingWorker_AllProcessed), sender, e);
                return;
            }



            this.OnFilterRefreshRequired();

            RadTreeNode selectedNode = null;
            RadTreeView treeView = null;

            try
            {

                // If nothing is selected, the entry's parent becomes the selection; otherwise the
                // current selection is kept. Either way it is reassigned after Sort and scrolled
                // into view.
                if (e.TreeView != null)
                {
                    if (e.Parent != null && e.TreeView.SelectedNode == null)
                    {
                        selectedNode = e.Parent;
                        treeView = e.TreeView;
                    }
                    else if (e.TreeView.SelectedNode != null)
                    {
                        selectedNode = e.TreeView.SelectedNode;
                        treeView = e.TreeView;
                    }
                }

                this.Sort();
                if (selectedNode != null && treeView != null)
                {
                    treeView.SelectedNode = selectedNode;
                    selectedNode.EnsureVisible();
                }
            }
            catch
            {
            }

            if (LoadingComplete != null)
            {
                LoadingComplete(this, new EventArgs());
            }
        }

        private void OnFilterRefreshRequired()
        {
            // Marshals to the UI thread so FilterRefeshRequired handlers always run there.
            if (this.InvokeRequired)
            {
                Invoke(new Action(this.OnFilterRefreshRequired));
                return;
            }

            if (FilterRefeshRequired != null)
            {
                FilterRefeshRequired(this, new EventArgs());
            }
        }

        private void QCFileSystemTree_NodeAdded(object sender, RadTreeViewEventArgs e)
        {
            if (e.Node is HistoryEntryNode)
            {
                fileLoadingWorker.Add((HistoryEntryNode)e.Node);
            }
            else if (e.Node is GuiTemplates.FileSystemTree.FolderNode)
            {
                // For a folder, only its direct children are queued; deeper HistoryEntryNodes are
                // not reached here.
                foreach (RadTreeNode node in e.Node.Nodes)
                {
                    if (node is HistoryEntryNode)
                    {
                        fileLoadingWorker.Add((HistoryEntryNode)node);
                    }
                }
            }
        }

        /// <summary>
        /// Clears Analysed on every HistoryEntryNode so the worker identifies panels again instead
        /// of skipping them.
        /// </summary>
        public void refreshPanelHistoryMatching()
        {
            foreach (RadTreeNode node in this.Nodes)
            {
                this.CrawlPanelIdRec(node, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override FileSystemNode addPathToMonitor(string path, bool threadCrawlAndBuild = false)
        {
            // The base is always called with false, whatever threadCrawlAndBuild says.
            var node = base.addPathToMonitor(path, false);
            node.AllowRename = true;

            // The task only invokes CrawlPanelId back onto the UI thread, where the new node's
            // subtree is walked.
            Task.Factory.StartNew(CrawlPanelId, node, TaskCreationOptions.AttachedToParent | TaskCreationOptions.LongRunning);
            return node;
        }

        private void CrawlPanelId(object node)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Action<object>(CrawlPanelId), node);
                return;
            }
            this.CrawlPanelIdRec((RadTreeNode)node);
        }

        /// <summary>
        /// With refresh false, entries already marked Analysed are still queued, but the worker
        /// skips them.
        /// </summary>
        private void CrawlPanelIdRec(RadTreeNode node, bool refresh = false)
        {
            if (node is HistoryEntryNode)
            {
                if(refresh)
                    ((HistoryEntryNode)node).Analysed = false;
                this.fileLoadingWorker.Add((HistoryEntryNode)node);
            }
            else
            {
                foreach (RadTreeNode subNode in node.Nodes)
                {
                    CrawlPanelIdRec(subNode, refresh);
                }
            }
        }

        /// <summary>
        /// InstrumentNodes can never be dragged; any other node can go to any target this check is
        /// asked about.
        /// </summary>
        protected override bool allowDragToTarget(RadTreeNode node, RadTreeNode dest)
        {
            return !(node is InstrumentNode); //Prohibits to move an InstrumentNode away from root node.
        }

        /// <summary>
        /// The root nodes keep their order; only each root's child collection is sorted.
        /// BeginUpdate is paired with EndUpdate in finally so an error while sorting does not leave
        /// the tree frozen.
        /// </summary>
        public void Sort()
        {
            if (this.InvokeRequired)
            {
                Invoke(new Action(Sort));
                return;
            }
            try
            {

                BeginUpdate();

                foreach (RadTreeNode node in this.Nodes)
                {
                    node.Nodes.SortTree(new QCTreeComparer(), true);
                }
            }
            catch
            {
            }
            finally {
                EndUpdate();
            }
        }


    }

    /// <summary>
    /// HistoryEntryNodes sort before all other nodes and are ordered among themselves by their own
    /// CompareTo; other nodes sort by Text. E.g. an entry against a folder named "A" gives -1, so
    /// the entry comes first.
    /// </summary>
    internal class QCTreeComparer : IComparer<RadTreeNode>
    {
        public int Compare(RadTreeNode node1, RadTreeNode node2)
        {
            if (node1 is HistoryEntryNode && node2 is HistoryEntryNode)
                return ((HistoryEntryNode)node1).CompareTo(node2);
            if (node1 is HistoryEntryNode && !(node2 is HistoryEntryNode))
                return -1;
            if (!(node1 is HistoryEntryNode) && node2 is HistoryEntryNode)
                return 1;
            return node1.Text.CompareTo(node2.Text);
        }
    }
}
