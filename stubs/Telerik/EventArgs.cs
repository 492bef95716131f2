// Stand-in for Telerik UI for WinForms, written from the project's callers: the event arguments
// and delegates of the controls in this folder. The controls fill them from the
// System.Windows.Forms events they translate.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public delegate void TextChangingEventHandler(object sender, TextChangingEventArgs e);

    public class TextChangingEventArgs : CancelEventArgs
    {
        internal TextChangingEventArgs(string oldValue, string newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string OldValue { get; private set; }

        public string NewValue { get; set; }
    }

    /// <summary>
    /// Raised while something is dragged over another control's item; CanDrop allows the drop.
    /// </summary>
    public class RadDragOverEventArgs : EventArgs
    {
        internal RadDragOverEventArgs(object hitTarget)
        {
            HitTarget = hitTarget;
        }

        public object HitTarget { get; private set; }

        public bool CanDrop { get; set; }
    }

    public class RadDropEventArgs : EventArgs
    {
        internal RadDropEventArgs(object hitTarget, object dragInstance)
        {
            HitTarget = hitTarget;
            DragInstance = dragInstance;
        }

        public object HitTarget { get; private set; }

        public object DragInstance { get; private set; }
    }
}

namespace Telerik.WinControls.Data
{
    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        internal NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems)
        {
            Action = action;
            NewItems = newItems;
            OldStartingIndex = -1;
            NewStartingIndex = -1;
        }

        public NotifyCollectionChangedAction Action { get; private set; }

        /// <summary>
        /// The items added, or for a removal the items removed.
        /// </summary>
        public IList NewItems { get; private set; }

        public int OldStartingIndex { get; internal set; }

        public int NewStartingIndex { get; internal set; }
    }
}

namespace Telerik.WinControls.UI.Data
{
    public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);

    public delegate void PositionChangingEventHandler(object sender, PositionChangingCancelEventArgs e);

    public class PositionChangedEventArgs : EventArgs
    {
        internal PositionChangedEventArgs(int position)
        {
            Position = position;
        }

        public int Position { get; private set; }
    }

    public class PositionChangingCancelEventArgs : CancelEventArgs
    {
        internal PositionChangingCancelEventArgs(int position)
        {
            Position = position;
        }

        public int Position { get; private set; }
    }
}

namespace Telerik.WinControls.UI
{
    public class RadTreeViewEventArgs : EventArgs
    {
        internal RadTreeViewEventArgs(RadTreeNode node)
        {
            Node = node;
        }

        public RadTreeNode Node { get; private set; }
    }

    public class RadTreeViewCancelEventArgs : CancelEventArgs
    {
        internal RadTreeViewCancelEventArgs(RadTreeNode node, RadTreeViewAction action)
        {
            Node = node;
            Action = action;
        }

        public RadTreeNode Node { get; private set; }

        public RadTreeViewAction Action { get; private set; }
    }

    public class RadTreeViewDragCancelEventArgs : CancelEventArgs
    {
        internal RadTreeViewDragCancelEventArgs(RadTreeNode node, RadTreeNode targetNode)
        {
            Node = node;
            TargetNode = targetNode;
        }

        public RadTreeNode Node { get; private set; }

        public RadTreeNode TargetNode { get; private set; }

        public DropPosition DropPosition
        {
            // This stub always reports AfterNode, whatever part of the target node the pointer is
            // over. In Telerik the value follows the drop position, which can be before the node,
            // after it or inside it as a child.
            get { return DropPosition.AfterNode; }
        }
    }

    public class RadTreeViewMouseEventArgs : RadTreeViewEventArgs
    {
        internal RadTreeViewMouseEventArgs(RadTreeNode node, MouseEventArgs original) : base(node)
        {
            OriginalEventArgs = original;
        }

        public MouseEventArgs OriginalEventArgs { get; private set; }
    }

    public delegate void TreeNodeCheckedEventHandler(object sender, TreeNodeCheckedEventArgs e);

    public class TreeNodeCheckedEventArgs : RadTreeViewEventArgs
    {
        internal TreeNodeCheckedEventArgs(RadTreeNode node) : base(node)
        {
        }
    }

    public delegate void TreeNodeEditingEventHandler(object sender, TreeNodeEditingEventArgs e);

    public class TreeNodeEditingEventArgs : CancelEventArgs
    {
        internal TreeNodeEditingEventArgs(RadTreeNode node)
        {
            Node = node;
        }

        public RadTreeNode Node { get; private set; }
    }

    public delegate void TreeNodeEditorInitializedEventHandler(object sender, TreeNodeEditorInitializedEventArgs e);

    public class TreeNodeEditorInitializedEventArgs : EventArgs
    {
        internal TreeNodeEditorInitializedEventArgs(RadTreeNode node, BaseTextBoxEditor editor)
        {
            Node = node;
            Editor = editor;
        }

        public RadTreeNode Node { get; private set; }

        public BaseTextBoxEditor Editor { get; private set; }
    }

    public delegate void TreeNodeValidatingEventHandler(object sender, TreeNodeValidatingEventArgs e);

    public class TreeNodeValidatingEventArgs : CancelEventArgs
    {
        internal TreeNodeValidatingEventArgs(RadTreeNode node, object newValue)
        {
            Node = node;
            NewValue = newValue;
        }

        public RadTreeNode Node { get; private set; }

        public object NewValue { get; set; }
    }

    public delegate void TreeNodeValueChangedEventHandler(object sender, TreeNodeValueChangedEventArgs e);

    public class TreeNodeValueChangedEventArgs : RadTreeViewEventArgs
    {
        internal TreeNodeValueChangedEventArgs(RadTreeNode node) : base(node)
        {
        }
    }

    public delegate void TreeNodeEditedEventHandler(object sender, TreeNodeEditedEventArgs e);

    public class TreeNodeEditedEventArgs : RadTreeViewEventArgs
    {
        internal TreeNodeEditedEventArgs(RadTreeNode node) : base(node)
        {
        }
    }

    public class TreeNodeEditorRequiredEventArgs : EventArgs
    {
        /// <summary>
        /// These arguments carry nothing in this stub, so a handler cannot pick an editor. In
        /// Telerik the handler can set the type of editor that RadTreeView opens for the node.
        /// </summary>
        internal TreeNodeEditorRequiredEventArgs()
        {
        }
    }

    public delegate void TreeNodeFormattingEventHandler(object sender, TreeNodeFormattingEventArgs e);

    public class TreeNodeFormattingEventArgs : EventArgs
    {
        internal TreeNodeFormattingEventArgs(TreeNodeElement nodeElement)
        {
            NodeElement = nodeElement;
        }

        public TreeNodeElement NodeElement { get; private set; }

        public RadTreeNode Node
        {
            get { return NodeElement.Data; }
        }
    }

    public delegate void CreateTreeNodeElementEventHandler(object sender, CreateTreeNodeElementEventArgs e);

    public class CreateTreeNodeElementEventArgs : EventArgs
    {
        internal CreateTreeNodeElementEventArgs(RadTreeNode node)
        {
            Node = node;
        }

        public RadTreeNode Node { get; private set; }

        public TreeNodeElement NodeElement { get; set; }
    }

    public delegate void ToolTipTextNeededEventHandler(object sender, ToolTipTextNeededEventArgs e);

    /// <summary>
    /// Asks for the tool tip of the item under the pointer; ToolTip is the tool tip that shows it.
    /// </summary>
    public class ToolTipTextNeededEventArgs : EventArgs
    {
        internal ToolTipTextNeededEventArgs(ToolTip toolTip, string toolTipText)
        {
            ToolTip = toolTip;
            ToolTipText = toolTipText;
        }

        public ToolTip ToolTip { get; private set; }

        public string ToolTipText { get; set; }
    }

    public class RadPageViewCancelEventArgs : CancelEventArgs
    {
        /// <summary>
        /// No page is carried here. Telerik's RadPageViewCancelEventArgs also names the page the
        /// change concerns.
        /// </summary>
        internal RadPageViewCancelEventArgs()
        {
        }
    }
}
