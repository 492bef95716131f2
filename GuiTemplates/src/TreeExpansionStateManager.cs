using System;
using System.Collections.Generic;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// Remembers which nodes of a tree are expanded and puts them back that way later, for example
    /// after a search expanded everything it matched.
    /// </summary>
    public class TreeExpansionStateManager : IDisposable
    {
        private RadTreeView treeView;
        private readonly Dictionary<RadTreeNode, bool> expansionStates = new Dictionary<RadTreeNode, bool>();

        public TreeExpansionStateManager(RadTreeView treeView)
        {
            this.treeView = treeView;
        }

        /// <summary>
        /// Replaces the recorded state with that of every node now in the tree.
        /// </summary>
        public void RecordExpansionState()
        {
            expansionStates.Clear();
            if (treeView != null)
            {
                record(treeView.Nodes);
            }
        }

        private void record(RadTreeNodeCollection nodes)
        {
            foreach (RadTreeNode node in nodes)
            {
                expansionStates[node] = node.Expanded;
                record(node.Nodes);
            }
        }

        /// <summary>
        /// Expands or collapses each recorded node as it was; nodes added since are left alone.
        /// </summary>
        public void RevertTreeExpansionState()
        {
            if (treeView == null)
            {
                return;
            }
            treeView.BeginUpdate();
            revert(treeView.Nodes);
            treeView.EndUpdate();
        }

        private void revert(RadTreeNodeCollection nodes)
        {
            foreach (RadTreeNode node in nodes)
            {
                bool expanded;
                if (expansionStates.TryGetValue(node, out expanded) && node.Expanded != expanded)
                {
                    node.Expanded = expanded;
                }
                revert(node.Nodes);
            }
        }

        public void Dispose()
        {
            expansionStates.Clear();
            treeView = null;
        }
    }
}
