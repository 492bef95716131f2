/*
 * Dropdown filter that splits QC history entries into those with and those without a user
 * annotation.
 */
using GuiTemplates.GenericTreeFiltering.Filtering.AbstractFilter;
using QualityControl.GUI.QCFileSystemNodes;
using System.Collections.Generic;
using Telerik.WinControls.UI;

namespace QualityControl.GUI.TreeFilter
{
    public class HasAnnotationFilter : ADropdownFilter
    {
        /// <summary>
        /// The option order matters: "Has No User Tag" comes first and "Has User Tag" second, and
        /// checkFilterOption matches them as itemIndex 1 and 2.
        /// </summary>
        protected override List<RadListDataItem> getFilterOptions()
        {
            return new List<RadListDataItem>() { new RadListDataItem("Has No User Tag"), new RadListDataItem("Has User Tag") };
        }

        /// <summary>
        /// An entry counts as tagged whenever Annotation is non-null, even if it is an empty
        /// string. Tagged entries pass only for itemIndex 2 and untagged ones only for itemIndex 1.
        /// Nodes that are not history entries never pass here.
        /// </summary>
        protected override bool checkFilterOption(RadTreeNode node, object value, RadListDataItem selectedItem, int itemIndex)
        {
            if (node is HistoryEntryNode)
            {
                HistoryEntryNode toCheck = (HistoryEntryNode)node;

                bool state = toCheck.Annotation != null;

                /* has user tag */
                if (state)
                {
                    return itemIndex == 2;
                }
                /* has no user tag */
                else if (!state)
                {
                    return itemIndex == 1;
                }

                return itemIndex == 1;
            }
            return false;
        }

        public override bool dealsWithThisKindOfNode(RadTreeNode node, object value)
        {
            return true;
        }

        public override bool allowGoDeeper(RadTreeNode node, object value)
        {
            return true;
        }

        public override bool AllowsInclusionIfAtLeastAChildFits()
        {
            return true;
        }

        protected override string getName()
        {
            return "User Tag Filter";
        }

        public override string getToolTip()
        {
            return "Filters QC entries based on whether or not they have any user annotation attached";
        }

        /// <summary>
        /// Nothing to set up; the options come from getFilterOptions.
        /// </summary>
        public override void initFilter()
        {
        }
    }
}
