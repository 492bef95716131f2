/*
 * Builds the filter tree for a reportable class. A group node looks for a source object among its
 * parent's children, then creates one checkable node per filter or initializer attribute, placed
 * either directly under itself or under category group nodes. Filter and initializer nodes each
 * hold one parameter node per parameter, with optional custom labels and the value range from
 * their metadata. Visibility and check state are adjusted from the software version, the workflow
 * and the saved filter switches. A group stays visible only while some child is visible, and
 * enumerating a group yields its filter nodes, including those inside nested groups.
 */
namespace ReportManager.GUIElements
{
    using GuiTemplates;
    using ReportableInterface;
    using ReportManager.ReportAttributes;
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows.Forms;
    using Telerik.WinControls.UI;

    /// <summary>
    /// Node for one reportable class, or, when built from a label alone, a category container
    /// holding choice nodes.
    /// </summary>
    public class FilterGroupNode : RadTreeNode, IEnumerable<FilterNode> {
        private readonly Reporting.ReportableObject reportableObject;
        private readonly System.Type reportableType;
        private object source;
        private readonly object rootObject;
        private readonly ReportableClass classObject;
        private readonly string classLabel;
        private readonly int classIndex;
        private readonly int softwareVersion;
        private readonly int workflow;
        private readonly ReportableInterface.ReportFormat reportFormat;
        /// <summary>
        /// Saved on/off state per filter id. A matching entry can disable a filter node and uncheck
        /// it, but never checks it.
        /// </summary>
        private Dictionary<String, bool> filterSwitches = new Dictionary<string, bool>();

        public FilterGroupNode(object rootObject, object parentObject, int softwareVersion, int workflow, int currParentObjectIndex, 
            ReportableClass c, Reporting.ReportableObject reportableObject, 
            ReportableInterface.ReportFormat format, Dictionary<String, bool> filterSwitches) {
            classObject = c;
            this.rootObject = rootObject;
            this.softwareVersion = softwareVersion;
            Text = classObject.getClassLabel();
            classLabel = classObject.getClassLabel();
            this.reportableType = c.getSourceType();
            this.reportableObject = reportableObject;
            this.classIndex = currParentObjectIndex;
            // Initial visibility only. initializeNode replaces it with whether any child is
            // visible whenever the parent has children.
            this.Visible = reportableObject.getVisibility();
            CheckType = CheckType.None;
            this.workflow = workflow;
            this.reportFormat = format;
            this.filterSwitches = filterSwitches;

            initializeNode(parentObject);
            
        }

        /// <summary>
        /// Category constructor used by buildFilterNodes. It sets only the label, leaving
        /// reportableType, reportableObject and filterSwitches unset.
        /// </summary>
        public FilterGroupNode(string text) {
            this.Text = text;
            CheckType = CheckType.None;
        }

        IEnumerator IEnumerable.GetEnumerator() {
 	        return GetEnumerator();
        }

        public IEnumerator<FilterNode> GetEnumerator() {
            // Filter nodes inside category groups are included; other node kinds are skipped.
            foreach (RadTreeNode node in Nodes) {
                if (node is FilterNode) {
                    yield return (FilterNode)node;
                } else if (node is FilterGroupNode) {
                    foreach (FilterNode filter in (FilterGroupNode)node) {
                        yield return filter;
                    }
                }
            }
        }

        /// <summary>
        /// Picks as source the first child of the parent, or of the root when there is no parent,
        /// that is shown in the report and has a non-empty child list. source stays null if no
        /// child qualifies, and the children are still built.
        /// </summary>
        private void initializeNode(object parentObject) {
            object parentChildObjects = null;
            object currObjectChildObjects = null;

            if (parentObject != null) {
                parentChildObjects = ReportableInterfaceHandler.getChildObjects(parentObject, ReportableConsumer.REPORT_MANAGER);
            } else {
                parentChildObjects = ReportableInterfaceHandler.getChildObjects(rootObject, ReportableConsumer.REPORT_MANAGER);
            }

            if (parentChildObjects != null) {
                List<Object> parentChildList = parentChildObjects as List<Object>;

                if (parentChildList != null && parentChildList.Count > 0) {
                    for (int i = 0; i < parentChildList.Count; i++) {
                        if (ReportableInterfaceHandler.showInReport(parentChildList[i], ReportableConsumer.REPORT_MANAGER)) {
                            currObjectChildObjects = ReportableInterfaceHandler.getChildObjects(parentChildList[i], ReportableConsumer.REPORT_MANAGER);

                            if (currObjectChildObjects != null && ((List<Object>) currObjectChildObjects).Count > 0) {
                                source = parentChildList[i];
                                break;
                            }
                        }
                    }
                    buildChildren();

                    // The group is visible only if at least one built child is visible, overriding
                    // the value set in the constructor.
                    this.Visible = false;
                    foreach (var child in Nodes) {
                        if (child.Visible) {
                            this.Visible = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Node order is uncategorized filters, filter categories, uncategorized initializers, then
        /// initializer categories. buildFilterNodes adds uncategorized nodes during the call, and
        /// the categories are added after it returns.
        /// </summary>
        private void buildChildren(bool allowCategorization = true) {
            // first build filters
            Dictionary<String, FilterGroupNode> filterCategories = buildFilterNodes(allowCategorization, reportableObject.getFilterAttributes());

            // A category with no visible child is hidden but still added.
            foreach(KeyValuePair<String, FilterGroupNode> group in filterCategories) {
                group.Value.Visible = false;
                foreach (var child in group.Value.Nodes) {
                    if (child.Visible) {
                        group.Value.Visible = true;
                        break;
                    }
                }
                this.Nodes.Add(group.Value);
            }

            // then builds initializers
            Dictionary<String, FilterGroupNode> initializerCategories = buildFilterNodes(allowCategorization, reportableObject.getInitializerAttributes());
            
            foreach (KeyValuePair<String, FilterGroupNode> group in initializerCategories) {
                group.Value.Visible = false;
                foreach (var child in group.Value.Nodes) {
                    if (child.Visible) {
                        group.Value.Visible = true;
                        break;
                    }
                }
                this.Nodes.Add(group.Value);
            }
        }

        /// <summary>
        /// Only attributes whose format matches this node's format, or is DONT_CARE, produce nodes.
        /// </summary>
        private Dictionary<String, FilterGroupNode> buildFilterNodes(bool allowCategorization, List<ReportableAttribute> currAttributes) {
            Dictionary<String, FilterGroupNode> categories = new Dictionary<string, FilterGroupNode>();
            foreach (ReportableAttribute attribute in currAttributes) {
                IReportableValue reportableFilter = (IReportableValue)attribute.getMetaAttribute();

                if (reportableFilter != null) {
                    if (reportableFilter.ReportFormat == reportFormat || reportableFilter.ReportFormat == ReportableInterface.ReportFormat.DONT_CARE) {
                        int version = (int)reportableFilter.getVersionNumber();
                        // This local workflow is the attribute's requirement; the node's own value
                        // is this.workflow.
                        int workflow = reportableFilter.getWorkflow();
                        string category = reportableFilter.Category;
                        FilterGroupNode currCategoryNode = null;

                        // A category seen for the first time gets a new expanded group, and a
                        // known one is fetched by TryGetValue. With categorization off,
                        // currCategoryNode stays null and the node goes directly under this group.
                        if (!string.IsNullOrEmpty(category) && !categories.TryGetValue(category, out currCategoryNode)) {
                            if (allowCategorization) {
                                currCategoryNode = new FilterGroupNode(category);
                                currCategoryNode.Expand();
                                categories.Add(category, currCategoryNode);
                            } 
                        }

                        RadTreeNode reportableNode = null;

                        if (reportableFilter is ReportableFilter) {
                            reportableNode = new FilterNode((ReportableFilter)reportableFilter, attribute, reportableObject.getVisibility());

                            bool filterState = true;
                            // Example: a filter checked by default whose switch is false ends up
                            // disabled and unchecked. A switch of true enables it but leaves an
                            // unchecked filter unchecked.
                            if (filterSwitches.TryGetValue(((ReportableFilter)reportableFilter).getReportableId(), out filterState)) {
                                reportableNode.Enabled = filterState;
                                reportableNode.Checked = !reportableNode.Checked ? false : filterState;
                            }
                        } else if (reportableFilter is ReportableInitializer) {
                            reportableNode = new InitializerNode((ReportableInitializer)reportableFilter, attribute, reportableObject.getVisibility());
                        }

                        if (reportableNode != null) {
                            // Nodes that need a newer software version than this node's are
                            // hidden.
                            if (softwareVersion < version) {
                                reportableNode.Visible = false;
                            } 
                            // A workflow-specific attribute that does not match is unchecked and
                            // hidden, but a node with workflow 0 shows it again, still unchecked.
                            // Example: attribute workflow 2 is hidden on a workflow 1 node, and
                            // visible but unchecked on a workflow 0 node.
                            if (workflow != 0 && workflow != this.workflow) {
                                reportableNode.Checked = false;
                                reportableNode.Visible = false;
                                if (this.workflow == 0) {
                                    reportableNode.Visible = true;
                                }
                            } 
                           
                            // Checked nodes are expanded so their parameter nodes show.
                            if (reportableNode.Checked) {
                                
                                reportableNode.Expand();
                            }
                            
                            if (currCategoryNode != null) {
                                // Choices inside a category are shown as radio buttons instead of
                                // check boxes.
                                reportableNode.CheckType = CheckType.RadioButton;
                                currCategoryNode.Nodes.Add(reportableNode);
                            } else {
                                this.Nodes.Add(reportableNode);
                            }
                        }
                    }
                }
            }
            // Categories are returned for buildChildren to attach; uncategorized nodes have
            // already been added.
            return categories;
        }


        /// <summary>
        /// Null when initializeNode found no qualifying child.
        /// </summary>
        public object getSource() {
            return source;
        }

        /// <summary>
        /// Exact type match against the class's source type; derived types do not match.
        /// </summary>
        public bool isType(Type t){
            return reportableType.Equals(t);
        }
    }

    /// <summary>
    /// Tree node for one initializer attribute, with a ParameterNode child for each of its
    /// parameters.
    /// </summary>
    public class InitializerNode : RadTreeNode, IEnumerable<ParameterNode> {
        public bool Invalid { get; set; }
        public ReportableInitializer InitializerMeta { get; set; }
        public ReportableAttribute InitializerAttribute { get; set; }

        public InitializerNode(ReportableInitializer metaAttribute, ReportableAttribute attributes, bool parentVisible) {
            Text = metaAttribute.getInitializerName();
            ToolTipText = metaAttribute.getReportableToolTip();
            Checked = metaAttribute.isChecked();
            InitializerMeta = metaAttribute;
            InitializerAttribute = attributes;

            // The metadata check state holds only when the parent object is visible; otherwise the
            // node starts unchecked.
            if (parentVisible) {
                Checked = metaAttribute.isChecked();
            } else {
                Checked = false;
            }

            buildChildren();
        }

        private void buildChildren() {
            string[] paramLabels = InitializerMeta.getParameterLabels();
            // Custom labels are used only when their count equals the parameter count; otherwise
            // every ParameterNode gets a null label. Example: 3 parameters and 2 labels give no
            // custom labels at all.
            Boolean customLabels = paramLabels != null && InitializerAttribute.getParameters().Count == paramLabels.Length;
            int i = 0;
            foreach(ParameterInfo param in InitializerAttribute.getParameters()) {
                string pLabel = null;
                if(customLabels) {
                    pLabel = InitializerMeta.getParameterLabels()[i];
                }
                // Initializer parameters get the metadata's value range but no filter type.
                Nodes.Add(new ParameterNode(param, pLabel, InitializerMeta.getMinValue(), InitializerMeta.getMaxValue(), FilterType.NO_FILTER));
                i++;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// Casts every child to ParameterNode; buildChildren adds only nodes of that type.
        /// </summary>
        public IEnumerator<ParameterNode> GetEnumerator() {
            return Nodes.Cast<ParameterNode>().GetEnumerator();
        }
    }

    /// <summary>
    /// Tree node for one filter attribute. Its children are ParameterNode items carrying the
    /// filter's type and value range.
    /// </summary>
    public class FilterNode : RadTreeNode, IEnumerable<ParameterNode>
    {
        public bool Invalid { get; set; }
        public ReportableFilter FilterMeta { get; set; }
        public ReportableAttribute FilterAttribute { get; set; }
        public FilterType FilterType { get; private set; }

        public FilterNode(ReportableFilter metaAttribute, ReportableAttribute attributes, bool parentVisible)
        {
           
            Text = metaAttribute.getFilterName();
            ToolTipText = metaAttribute.getReportableToolTip();
            Checked = metaAttribute.isChecked();
            FilterMeta = metaAttribute;
            FilterAttribute = attributes;
            FilterType = metaAttribute.filterType;

            // As for initializers, the metadata check state applies only under a visible parent.
            if(parentVisible) {
                Checked = metaAttribute.isChecked();
            } else {
                Checked = false;
            }

            buildChildren();
        }

        private void buildChildren() {
            string[] paramLabels = FilterMeta.getParameterLabels();
            // Same label rule as InitializerNode: labels apply only when the counts match exactly.
            Boolean customLabels = paramLabels != null && FilterAttribute.getParameters().Count == paramLabels.Length;
            int i = 0;
            foreach (ParameterInfo param in FilterAttribute.getParameters()) {
                string pLabel = null;
                if (customLabels) {
                    pLabel = FilterMeta.getParameterLabels()[i];
                }
                Nodes.Add(new ParameterNode(param, pLabel, FilterMeta.getMinValue(), FilterMeta.getMaxValue(), FilterType));
                i++;
            }
        }

        /// <summary>
        /// Candidate values for parameter autocompletion, or null when the filter defines no
        /// autocomplete initializer.
        /// </summary>
        public System.Collections.ICollection ChoicePool {
            get {
                if(FilterMeta.ParamAutoCompleteBoxInitializer != null) {
                    return FilterMeta.ParamAutoCompleteBoxInitializer.pool;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns true when l equals one of the filter's former names, compared exactly and
        /// case-sensitively. A null name list gives false.
        /// </summary>
        public Boolean findDeprecatedName(String l) {
            String[] possibleDeprecatedNames = FilterMeta.getDeprecatedNames();
            if (possibleDeprecatedNames != null) {
                foreach (String dName in possibleDeprecatedNames) {
                    if (l.Equals(dName)) {
                        return true;
                    }
                }
            }
            return false;
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public IEnumerator<ParameterNode> GetEnumerator() {
            return Nodes.Cast<ParameterNode>().GetEnumerator();
        }
    }
}
