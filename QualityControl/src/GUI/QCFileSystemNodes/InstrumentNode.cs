/*
 * Represents one instrument's history folder in the QC tree. The folder name serves as the
 * instrument's serial number, and the shown text is the user name that QCManager holds for that
 * serial. Renaming passes the new name to QCManager by serial. Setting SelectedPanel stores the
 * panel and pushes it to the HistoryEntryNodes below. requestNewTreeNode keeps one cached
 * HistoryEntryNode per path and gives it the stored panel, so entries built after a panel was
 * chosen still get it.
 */
using GuiTemplates.FileSystemTree;
using System.Collections.Generic;
using System.IO;
using Telerik.WinControls.UI;
using System.Drawing;
using System.Runtime.CompilerServices;
using EnvironmentVariables;

namespace QualityControl.GUI.QCFileSystemNodes
{
    public class InstrumentNode : FolderNode
    {

        private string serialNumber;
        public readonly string historyPath;
        private string lastSelectedPanel;
        private Dictionary<string, HistoryEntryNode> monitoredNodes = new Dictionary<string, HistoryEntryNode>();
        /// <summary>
        /// Static, so the icon is converted and resized to 16x16 once and shared by every instance.
        /// </summary>
        private static Image msIcon = QualityControl.Properties.Resources.MS_TREE_ICO.ToBitmap().Resize(16, 16);
        public InstrumentNode(string historyPath, FileSystemNodeFactory nodeFactory, bool autoCrawlAndBuild = true) : base(historyPath, true, nodeFactory, true, false, autoCrawlAndBuild)
        {
            // The serial is the last segment of historyPath, e.g. a path ending in "\A17" gives
            // "A17"; QCManager lookups and renames are keyed by it.
            this.serialNumber = new DirectoryInfo(historyPath).Name;
            string instrumentUserName = QCManager.getInstance().getInstrumentUserName(this.serialNumber);
            this.Image = getFolderIcon();
            this.historyPath = historyPath;
            this.Text = instrumentUserName;
        }

        public override bool IsEditable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Succeeds only while the history folder still exists and the name is non-empty; the new
        /// name goes to QCManager under the serial, and Text is not changed here.
        /// </summary>
        public override bool Rename(string newName)
        {
            if (Directory.Exists(historyPath) && !string.IsNullOrEmpty(newName))
            {
                QCManager.getInstance().renameInstrument(this.serialNumber, newName);
                return true;
            }
            return false;
        }

        protected override Image getFolderIcon()
        {
            return msIcon;
        }

        public string SelectedPanel
        { 
            set
            {
                this.lastSelectedPanel = value;
                this.setQCPanelHistoryFilterRecursive(this.lastSelectedPanel, this);
            }
        }

        /// <summary>
        /// Recursion stops at a HistoryEntryNode, so that node's own children are never visited.
        /// </summary>
        private void setQCPanelHistoryFilterRecursive(string selectedPanel, RadTreeNode node)
        {
            if(node is HistoryEntryNode)
            {
                ((HistoryEntryNode)node).setSelectedQCPanel(selectedPanel);
            }
            else
            {
                foreach (RadTreeNode child in node.Nodes)
                {
                    setQCPanelHistoryFilterRecursive(selectedPanel, child);
                }
            }
        }


        protected override IComparer<RadTreeNode> getNodeSortingStrategy()
        {
            return new QCTreeComparer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override FileSystemNode requestNewTreeNode(string path)
        {
            var node = base.requestNewTreeNode(path);
            if (node != null && node is HistoryEntryNode)
            {
                HistoryEntryNode entryNode = (HistoryEntryNode)node;

                // The first request for a path caches a new HistoryEntryNode(path) in place of the
                // node the base returned; later requests reuse the cached object, so each path
                // maps to one entry node.
                if (!monitoredNodes.ContainsKey(path))
                {
                    entryNode = new HistoryEntryNode(path);
                    monitoredNodes[path] = entryNode;
                }

                entryNode = monitoredNodes[path];
                // lastSelectedPanel is null until SelectedPanel has been set, and that null is
                // passed on as is.
                entryNode.setSelectedQCPanel(this.lastSelectedPanel);
                node = entryNode;
            }
            return node;
        }
    }
}
