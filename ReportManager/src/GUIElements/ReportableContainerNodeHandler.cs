using ReportableInterface;
using ReportManager.ReportAttributes;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;

namespace ReportManager.GUIElements
{
    /// <summary>
    /// Reads the column tree: how deep into the data tree the checked columns reach.
    /// </summary>
    public static class ReportableContainerNodeHandler
    {
        /// <summary>
        /// Finds, among the top nodes with a checked column, the one holding the deepest class,
        /// and gives its class and class index. Returns false when no column is checked.
        /// </summary>
        public static bool getDeepestActiveReportableAttributes(RadTreeNodeCollection nodes, ReportFormat format, ref ReportableClass deepestClass, ref int deepestIndex)
        {
            bool found = false;
            foreach (RadTreeNode node in nodes)
            {
                AbstractReportableContainerNode container = node as AbstractReportableContainerNode;
                if (container != null && container.CheckState != ToggleState.Off && container.getDeepestClassIndex() > deepestIndex)
                {
                    deepestIndex = container.getDeepestClassIndex();
                    deepestClass = container.getDeepestClass();
                    found = true;
                }
            }
            return found;
        }
    }
}
