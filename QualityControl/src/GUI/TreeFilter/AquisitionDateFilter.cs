/*
 * Reuses the analysis date filter but compares each entry's acquisition date instead; node
 * handling and inclusion rules are inherited.
 */
using QualityControl.GUI.QCFileSystemNodes;
using System;
using Telerik.WinControls.UI;

namespace QualityControl.GUI.TreeFilter
{
    public class AquisitionDateFilter : AnalysisDateFilter
    {
        /// <summary>
        /// Gives null for any node that is not a HistoryEntryNode.
        /// </summary>
        protected override DateTime? getFilterBaseValue(RadTreeNode node, object value)
        {
            if (node != null && node is HistoryEntryNode)
            {
                return ((HistoryEntryNode)node).AquisitionDate;
            }
            return null;
        }

        protected override String getName()
        {
            return "Acquisition Date Filter";
        }

        public override String getToolTip()
        {
            return "Filters QC entries based on acquisition date";
        }
    }
}
