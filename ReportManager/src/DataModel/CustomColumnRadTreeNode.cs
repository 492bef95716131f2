using Telerik.WinControls.UI;

namespace ReportManager.DataModel
{
    /// <summary>
    /// A node of the report's column tree.
    /// </summary>
    public class CustomColumnRadTreeNode : RadTreeNode
    {
    }
}
