using System.Collections.Generic;
using System.Linq;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// Sorting of sibling tree nodes, either a list being built or the nodes of a tree.
    /// </summary>
    public static class TreeNodeListExtensions
    {
        /// <summary>
        /// Sorts the nodes in place with the comparer; nodes that compare equal keep their order.
        /// With recursive set the children of every node are sorted too.
        /// </summary>
        public static void SortTree(this IList<RadTreeNode> nodes, IComparer<RadTreeNode> comparer, bool recursive = false)
        {
            if (nodes.Count == 0)
            {
                return;
            }
            RadTreeNode parent = nodes[0].Parent;
            if (nodes is RadTreeNodeCollection && parent != null)
            {
                parent.Sort(comparer);
            }
            else if (nodes is RadTreeNodeCollection && recursive && nodes[0].TreeView != null)
            {
                // The root nodes of a tree: the tree sorts every level itself.
                nodes[0].TreeView.Sort(comparer);
                return;
            }
            else
            {
                List<RadTreeNode> sorted = nodes.Select((node, index) => new KeyValuePair<int, RadTreeNode>(index, node))
                    .OrderBy(p => p.Value, comparer).ThenBy(p => p.Key).Select(p => p.Value).ToList();
                for (int i = 0; i < sorted.Count; i++)
                {
                    if (!ReferenceEquals(nodes[i], sorted[i]))
                    {
                        nodes.Remove(sorted[i]);
                        nodes.Insert(i, sorted[i]);
                    }
                }
            }
            if (recursive)
            {
                foreach (RadTreeNode node in nodes)
                {
                    node.Nodes.SortTree(comparer, true);
                }
            }
        }
    }
}
