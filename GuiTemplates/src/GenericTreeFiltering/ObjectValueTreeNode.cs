/*
 * Tree node base whose subclasses supply a domain object that TreeFiltering uses instead of the
 * node's Value.
 */
using Telerik.WinControls.UI;

namespace GuiTemplates.GenericTreeFiltering
{
    public abstract class ObjectValueTreeNode : RadTreeNode
    {
        public abstract object getAssociatedObject();


        public ObjectValueTreeNode() : base() { }

        public ObjectValueTreeNode(string txt) : base(txt) { }
    }
}
