/*
 * Text filter that searches the user annotation of QC history entries, leaving the matching itself
 * to ATextFilter.
 */
using GuiTemplates.GenericTreeFiltering.Filtering.AbstractFilter;
using QualityControl.GUI.QCFileSystemNodes;
using System;
using Telerik.WinControls.UI;

namespace QualityControl.GUI.TreeFilter
{
    public class UserTagTextFilter : ATextFilter
    {
        public UserTagTextFilter()
        {
        }

        /// <summary>
        /// Entries without an annotation, and all other nodes, give empty text rather than null.
        /// </summary>
        protected override String getSearchValue(RadTreeNode node, Object value)
        {
            if (node != null && node is HistoryEntryNode && ((HistoryEntryNode)node).Annotation != null)
            {
                return ((HistoryEntryNode)node).Annotation;
            }
            return "";
        }

        /// <summary>
        /// Applies to every node and lets the filter descend into all of them.
        /// </summary>
        public override bool dealsWithThisKindOfNode(RadTreeNode node, Object value)
        {
            return true;
        }

        public override bool allowGoDeeper(RadTreeNode node, Object value)
        {
            return true;
        }

        public override bool AllowsInclusionIfAtLeastAChildFits()
        {
            return true;
        }

        protected override String getName()
        {
            return "User Tag Text Filter";
        }
    }
}
