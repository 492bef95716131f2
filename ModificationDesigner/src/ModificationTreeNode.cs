using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;

namespace ModificationDesigner
{
    /// <summary>
    /// Telerik TreeView node that links to the associated Modification Object
    /// </summary>
    public class ModificationTreeNode:Telerik.WinControls.UI.RadTreeNode
    {
       /// <param name="mo">modification object used to construct this node's telerik treeview tooltip</param>
        public ModificationTreeNode(ModificationObject mo)
        {
            // Text is the title at construction time; a later change to the modification's Title
            // does not update the node's label or tooltip.
            this.Text = mo.Title;
            this.MyModification = mo;
            this.ToolTipText = mo.getTooltipText();
        }
        /// <summary>
        /// Modification object associated with this treeview node
        /// </summary>
        public ModificationObject MyModification
        {
            // Holds the same object that was passed in, so edits made through this node reach that
            // modification object.
            get;
            set;
        }
    }
}
