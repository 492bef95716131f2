using Telerik.WinControls.UI;

namespace ReportManager.Schema
{
    /// <summary>
    /// a tree node that contains a report schema object for the report manager tree view
    /// </summary>
    public class ReportSchemaNode : RadTreeNode
    {
        public ReportSchemaNode(string label, string key, ReportSchema rs)
            : base(label)
        {
            // Text is set again after the base constructor already received the label.
            Text = label;
            // The node Key can differ from Schema.Key, since both are set separately and are not
            // kept in sync.
            Key = key;
            Schema = rs;
        }
        #region parameters
        /// <summary>
        /// gets or sets the valuable key for the report schema node. the key is a label that defines the report template that this report schema uses
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// gets or sets the actualy report schema for this report schema node
        /// </summary>
        public ReportSchema Schema { get; set; }
        #endregion
    }
}
