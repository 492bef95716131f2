using System.Collections.Generic;
using System.Linq;
using ReportableInterface;
using ReportManager.ReportAttributes;
using ReportManager.Reporting;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;

namespace ReportManager.GUIElements
{
    /// <summary>
    /// A top node of the column tree. It holds a column node (ReportableColumnNode) for each
    /// reportable value of the classes added to it, grouped under category nodes.
    /// </summary>
    public abstract class AbstractReportableContainerNode : RadTreeNode
    {
        /// <summary>
        /// The index of the deepest class in the data tree whose columns this node holds; the
        /// root class is 0.
        /// </summary>
        public abstract int getDeepestClassIndex();

        public abstract ReportableClass getDeepestClass();

        public abstract void addReportableClass(object source, ReportableObject reportableObject, ReportValueType reportValueType);

        /// <summary>
        /// Adds a column node for each simple reportable value of the class: all of them for
        /// Data, else those of the given value type. A collection value gives one column per key
        /// of its sample, e.g. one per run. Values newer than the software version stay hidden.
        /// With categorization, values sharing a category go under one node of that name.
        /// </summary>
        protected void buildChildren(object source, ReportFormat format, ReportValueType reportValueType, ReportableObject reportableObject, bool allowCategorization, int softwareVersion)
        {
            Dictionary<string, RadTreeNode> categories = new Dictionary<string, RadTreeNode>();
            foreach (ReportableAttribute attribute in reportableObject.getSimpleValuesAttributes())
            {
                ReportableValue meta = attribute.getMetaAttribute() as ReportableValue;
                if (meta == null || (reportValueType != ReportValueType.Data && meta.ValueType != reportValueType))
                {
                    continue;
                }
                RadTreeNode parent = this;
                string category = meta.getCategoryName();
                if (allowCategorization && category != null)
                {
                    if (!categories.TryGetValue(category, out parent))
                    {
                        parent = new RadTreeNode(category);
                        categories[category] = parent;
                        Nodes.Add(parent);
                    }
                }
                List<string> labels = meta.isACollection() ? attribute.getCollectionKeys() : new List<string>() { "" };
                foreach (string label in labels)
                {
                    ReportableColumnNode column = new ReportableColumnNode(meta, format, reportableObject, softwareVersion, reportableObject.getVisibility(), label);
                    column.Visible = (int)meta.getVersionNumber() <= softwareVersion;
                    parent.Nodes.Add(column);
                }
            }
        }

        /// <summary>
        /// Gives every node below a check box and each group the check state of its columns: on
        /// when all are on, off when all are off, otherwise indeterminate.
        /// </summary>
        protected void initializeChildNodes()
        {
            initializeCheckState(this);
        }

        private static void initializeCheckState(RadTreeNode node)
        {
            node.CheckType = CheckType.CheckBox;
            if (node.Nodes.Count == 0)
            {
                return;
            }
            foreach (RadTreeNode child in node.Nodes)
            {
                initializeCheckState(child);
            }
            List<ToggleState> states = node.Nodes.Select(n => n.CheckState).Distinct().ToList();
            node.CheckState = states.Count == 1 ? states[0] : ToggleState.Indeterminate;
        }
    }
}
