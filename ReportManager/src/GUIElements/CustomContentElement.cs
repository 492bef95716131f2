using System.Collections.Generic;
using System.Linq;
using Telerik.WinControls.UI;

namespace ReportManager.GUIElements
{
    /// <summary>
    /// The content of a WHERE_IN parameter node: the chosen strings as ';'-separated tokens.
    /// </summary>
    public class CustomContentElement : TreeNodeContentElement
    {
        /// <summary>
        /// Shows the node's current values; called on every formatting pass, also while a schema
        /// is being applied (loadingSchema), when the values come from the schema.
        /// </summary>
        public void updateAutoCompleteBox(bool loadingSchema)
        {
            ParameterNode node = NodeElement != null ? NodeElement.Data as ParameterNode : null;
            IEnumerable<string> values = node != null ? node.ParameterValue as IEnumerable<string> : null;
            Text = values != null ? string.Join(";", values.OrderBy(v => v)) : "";
        }
    }
}
