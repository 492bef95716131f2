/*
 * Searches each node's own text, treating a null node or null text as empty, and keeps the descent
 * going through the whole tree.
 */
using System;
using Telerik.WinControls.UI;



namespace GuiTemplates.GenericTreeFiltering.Filtering.AbstractFilter
{
    public class BasicNodeTextFilter : ATextFilter
    {
        public BasicNodeTextFilter() : base() { }
        public override bool dealsWithThisKindOfNode(RadTreeNode node, Object value)
        {
            return true;
        }

        #region AdvancedAbstractFilterMethod methods
        protected override String getSearchValue(RadTreeNode node, Object value)
        {
            if (node != null && node.Text != null)
            {
                return node.Text;
            }
            else {
                return "";
            }
            
        }
        #endregion


        /// <summary>
        /// Both overrides return true where the base would return false, so every sub-tree is
        /// visited and a node may be kept when one of its children fits.
        /// </summary>
        public override Boolean allowGoDeeper(RadTreeNode node, Object value)
        {
            return true;
        }

        public override Boolean AllowsInclusionIfAtLeastAChildFits()
        {
            return true;
        }
    }
}
