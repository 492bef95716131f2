/*
 * Date filter for the QC history tree that takes each entry's analysis date as the value to
 * compare, leaving the comparison itself to ADateTimeFilter.
 */
using GuiTemplates.GenericTreeFiltering.Filtering.AbstractFilter;
using QualityControl.GUI.QCFileSystemNodes;
using System;
using Telerik.WinControls.UI;

namespace QualityControl.GUI.TreeFilter
{
    public class AnalysisDateFilter : ADateTimeFilter
    {
        /// <summary>
        /// Accepts every node type and lets the filter descend into every node, so entries are
        /// reached at any depth.
        /// </summary>
        public override bool dealsWithThisKindOfNode(RadTreeNode node, Object value)
        {
            return true;
        }

        public override bool allowGoDeeper(RadTreeNode node, Object value)
        {
            return true;
        }

        /// <summary>
        /// A null node, or any node that is not a HistoryEntryNode, gives null, meaning no date to
        /// compare.
        /// </summary>
        protected override DateTime? getFilterBaseValue(RadTreeNode node, Object value)
        {
            if (node != null && node is HistoryEntryNode)
            {
                return ((HistoryEntryNode)node).AnalysisDate;
            }
            return null;
        }

        protected override String getName()
        {
            return "Analysis Date Filter";
        }

        public override String getToolTip()
        {
            return "Filters QC entries based on analysis date";
        }

        public override bool AllowsInclusionIfAtLeastAChildFits()
        {
            return true;
        }
    }
}
