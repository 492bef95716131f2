using System;
using Telerik.WinControls.UI;

namespace GuiTemplates.GenericTreeFiltering
{
    /// <summary>
    /// EventArgs supporting the NodeProcessedEventHandler
    /// </summary>
    [Serializable]
    public class NodeProcessedEventArgs : EventArgs
    {
        /// <summary>
        /// The Node that was processed in this event
        /// </summary>
        public RadTreeNode Node { get; set; }

        /// <summary>
        /// The object associated with the node, or the node's value
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Create NodeProcessed EventArgs
        /// </summary>
        /// <param name="node">Node processed</param>
        /// <param name="value">extracted prop from node</param>
        public NodeProcessedEventArgs(RadTreeNode node, object value)
        {
            // Value is resolved by the caller, either the associated object or the node's own
            // Value.
            Node = node;
            Value = value;
        }
    }
}
