using ReportableInterface;
using ReportManager.ReportAttributes;
using ReportManager.Reporting;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;

namespace ReportManager.GUIElements
{
    /// <summary>
    /// A top node of the pivot report's column tree ("Row Labels" or "Cell Values") that takes
    /// the columns of every class of the data tree.
    /// </summary>
    public class PivotReportableContainer : AbstractReportableContainerNode
    {
        private readonly int softwareVersion;

        public PivotReportableContainer(string label, ReportValueType reportValueType, int softwareVersion)
        {
            this.Text = label;
            this.softwareVersion = softwareVersion;
        }

        public override void addReportableClass(object source, ReportableObject reportableObject, ReportValueType reportValueType)
        {
            buildChildren(source, ReportFormat.PivotReport, reportValueType, reportableObject, true, softwareVersion);
            initializeChildNodes();
        }

        /// <summary>
        /// The deepest class with a checked column, or -1 when no column is checked.
        /// </summary>
        public override int getDeepestClassIndex()
        {
            ReportableObject deepest = getDeepestCheckedClass(Nodes, null);
            return deepest != null ? deepest.ClassIndex : -1;
        }

        public override ReportableClass getDeepestClass()
        {
            ReportableObject deepest = getDeepestCheckedClass(Nodes, null);
            return deepest != null ? deepest.ReportableClass : null;
        }

        private static ReportableObject getDeepestCheckedClass(RadTreeNodeCollection nodes, ReportableObject deepest)
        {
            foreach (RadTreeNode node in nodes)
            {
                ReportableColumnNode column = node as ReportableColumnNode;
                if (column != null && column.CheckState == ToggleState.On && (deepest == null || column.ReportableClassObject.ClassIndex > deepest.ClassIndex))
                {
                    deepest = column.ReportableClassObject;
                }
                deepest = getDeepestCheckedClass(node.Nodes, deepest);
            }
            return deepest;
        }
    }
}
