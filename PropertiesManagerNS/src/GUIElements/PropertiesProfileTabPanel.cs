/*
 * Shows a properties profile as a tree of parameter groups next to an editing panel for the
 * selected group, with an optional schema panel placed before the tree. rebuild fills the tree
 * from the current profile, leaving out groups that are empty for the software version or
 * excluded, sorts them, and selects one. Selecting a group node replaces the right-hand content
 * with a new PropertiesPanel for that group. A schema selection swaps in a new profile, rebuilds
 * the tree and forwards the event. Item-creating events from the inner panel are relayed to this
 * panel's subscribers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using EnvironmentVariables;
using GuiTemplates;
using PropertiesManagerNS;
using Telerik.WinControls;
using Telerik.WinControls.Data;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;

namespace PropertiesManagerNS.GUIElements
{
    /// <summary>
    /// Tab panel of properties editor which shows the input panels for groups of parameters
    /// </summary>
    public class PropertiesProfileTabPanel : NoInternalBordersPanel
    {
        /// <summary>
        /// Split panels are added in order: schema panel (only when shown), then the tree, then the
        /// properties area.
        /// </summary>
        private SplitContainerTemplate splitContainer = new SplitContainerTemplate(Orientation.Vertical);
        private RadTreeView tree = new RadTreeView();
        private RadPanel propPanel = new RadPanel();

        private bool readonlyMode;
        /// <summary>
        /// Used only to force the schema panel read-only when schema creation is not allowed.
        /// </summary>
        private bool allowCreatingSchemas;

        private PropertiesSchemaPanel schemaPanel;

        /// <summary>
        /// Grouping keys that stay editable even in read-only mode; the constructor never leaves
        /// this null.
        /// </summary>
        private HashSet<string> readonlyOverrideExceptions;

        private AbstractPropertiesProfile profile;

        /// <summary>
        /// Passed to isEmpty and to each PropertiesPanel so groups and items can be filtered by
        /// version.
        /// </summary>
        private SoftwareVersionType softwareVersion = SoftwareVersionType.Unknown;

        /// <summary>
        /// Grouping keys whose groups are left out of the tree; starts empty so Contains can be
        /// called without a null check.
        /// </summary>
        private HashSet<string> exclusionList = new HashSet<string>();

        /// <summary>
        /// Constructor for tab panel
        /// </summary>
        /// <param name="profile">Properties profile containing parameter groups to be configured by this panel</param>
        /// <param name="showSchemas">Show schemas as well as properties</param>
        public PropertiesProfileTabPanel(AbstractPropertiesProfile profile, SoftwareVersionType softwareVersion, 
            bool showSchemas, bool allowCreatingSchemas, bool readonlyMode,
            HashSet<string> readonlyOverrideExceptions = null,
            HashSet<string> exclusionList = null)
        {
            this.readonlyMode = readonlyMode;
            if (exclusionList != null)
                this.exclusionList = exclusionList;

            if (readonlyOverrideExceptions != null)
                this.readonlyOverrideExceptions = readonlyOverrideExceptions;
            else
                this.readonlyOverrideExceptions = new HashSet<string>();

            this.allowCreatingSchemas = allowCreatingSchemas;

            // The constructor needs a non-null profile for its name, although rebuild tolerates a
            // null profile later supplied by a schema selection.
            this.Text = profile.getName();
            this.softwareVersion = softwareVersion;
            this.profile = profile;

            this.PanelElement.PanelBorder.Width = 1;
            this.PanelElement.PanelBorder.ForeColor = TemplateColors.BORDER_DARK;

            this.Dock = DockStyle.Fill;
            this.tree.Dock = DockStyle.Fill;
            this.tree.TreeViewElement.BorderColor = TemplateColors.BORDER_DARK;
            this.propPanel.Dock = DockStyle.Fill;
            this.propPanel.Padding = new Padding(1, 0, 1, 5);

            this.propPanel.BackColor = Color.White;
            this.propPanel.PanelElement.PanelBorder.ForeColor = TemplateColors.BORDER_DARK;
            this.BackColor = Color.White;

            this.tree.SelectedNodeChanged += this.tree_AfterSelect;
            this.tree.SelectedNodeChanging += this.tree_BeforeSelect;

            SplitPanel panel = new SplitPanel();
            panel.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Relative;
            // The tree panel takes a quarter of the width relative to the other split panels.
            panel.SizeInfo.RelativeRatio = new SizeF((float)0.25, 1);
            panel.Controls.Add(this.tree);

            SplitPanel panel2 = new SplitPanel();
            panel2.Controls.Add(this.propPanel);

            this.splitContainer.Orientation = Orientation.Vertical;

            if (showSchemas)
            {
                // Added before the tree panel, so the schema panel is shown first.
                SplitPanel panel3 = initSchemaPanel();
                this.splitContainer.SplitPanels.Add(panel3);
            }
            else
            {
                panel.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Relative;
                // Without schemas the tree gets 15% of the width, clamped to 140–240 pixels: at
                // 1200 pixels 15% is 180 and is kept, at 2000 pixels 300 is reduced to 240.
                panel.SizeInfo.RelativeRatio = new SizeF(0.15f, 0.9f);
                panel.SizeInfo.MaximumSize = new Size(240, 0);
                panel.SizeInfo.MinimumSize = new Size(140, 0);
            }
            this.splitContainer.SplitPanels.Add(panel);
            this.splitContainer.SplitPanels.Add(panel2);


            this.splitContainer.EnableTheming = false;
            this.splitContainer.Dock = DockStyle.Fill;

            this.Controls.Add(this.splitContainer);
            // Runs last, after the split container is in place, so the first group can be selected
            // and shown.
            rebuild();
        }

        /// <summary>
        /// Hides the base Dispose; clearing the events drops references to subscribers, but only
        /// when called through this type.
        /// </summary>
        new public void Dispose()
        {
            PropertyCollectionNodeAdded = null;
            PropertyItemCreating = null;

            base.Dispose();
        }

        /// <summary>
        /// Finds the first PropertyCollectionNode with a text matching the given text
        /// </summary>
        /// <returns>Returns PropertyCollectionNode with matching text or null</returns>
        public PropertyCollectionNode FindNodeByText(string text)
        {
            if (this.tree != null && this.tree.Nodes.Count > 0)
            {
                // Only direct children of the root profile node are searched, compared
                // case-insensitively.
                RadTreeNodeCollection nodes = this.tree.Nodes[0].Nodes;
                return (PropertyCollectionNode)nodes.FirstOrDefault(x => x.Text.Equals(text, StringComparison.OrdinalIgnoreCase));
            }
            return null;
        }

        /// <summary>
        /// Finds the first PropertyCollectionNode with a grouping key matching the given key
        /// </summary>
        /// <returns>Returns PropertyCollectionNode with matching grouping key or null</returns>
        public PropertyCollectionNode FindNodeByGroupingKey(string text)
        {
            if (this.tree != null && this.tree.Nodes.Count > 0)
            {
                RadTreeNodeCollection nodes = this.tree.Nodes[0].Nodes;
                // The cast assumes every child is a PropertyCollectionNode, which holds for trees
                // built by rebuild.
                return (PropertyCollectionNode)nodes.FirstOrDefault(x => ((PropertyCollectionNode)x).GroupingKey.Equals(text, StringComparison.OrdinalIgnoreCase));
            }
            return null;
        }

        public bool LoosingFocus()
        {
            // With no schema panel there is nothing to check, so focus may always leave.
            if (schemaPanel == null)
                return true;

            return schemaPanel.LoosingFocus();
        }

        public void save()
        {

            // Saves whichever profile is current, which may be one chosen in the schema panel.
            profile.save();
        }


        private SplitPanelTemplate initSchemaPanel()
        {
            // The schema panel is read-only if the tab is read-only or schema creation is not
            // allowed.
            bool readonlyMode = (this.readonlyMode || !allowCreatingSchemas);
            PropertiesSchemaPanel panel = new PropertiesSchemaPanel(profile, readonlyMode);
            panel.SelectionChanged += new SelectionChangedEventHandler(panel_SelectionChanged);
            // Kept so LoosingFocus and setDefaultSchema can reach it; it stays null when schemas
            // are not shown.
            schemaPanel = panel;
            return panel;
        }

        public void setDefaultSchema(string schema)
        {
            // Does nothing when the tab was built without schemas.
            if (schemaPanel != null)
            {
                schemaPanel.setDefaultSchemaName(schema);
                schemaPanel.selectDefaultSchema();
            }
        }

        private void panel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The profile is replaced before rebuild so the tree shows the newly selected schema,
            // and listeners are told only afterwards.
            this.profile = e.profile;
            rebuild();

            if (SelectedSchemaChanged != null)
                SelectedSchemaChanged(this, e);
        }

        private void tree_BeforeSelect(object sender, RadTreeViewCancelEventArgs e)
        {
            RadTreeNode node = tree.SelectedNode;
        }

        private void tree_AfterSelect(object sender, RadTreeViewEventArgs e)
        {

            // Selecting the root profile node leaves the current properties panel in place.
            if (tree.SelectedNode is PropertyCollectionNode)
            {
                // The area is hidden and its layout suspended while the old panel is replaced and
                // the new one is built.
                propPanel.Visible = false;
                propPanel.SuspendLayout();
                PropertyCollectionNode node = (PropertyCollectionNode)tree.SelectedNode;
                if (propPanel.Controls.Count > 0 && propPanel.Controls[0] is PropertiesPanel)
                {
                    PropertiesPanel oldPanel = (PropertiesPanel)propPanel.Controls[0];
                    propPanel.Controls.Remove(oldPanel);
                    
                    // Unsubscribed before disposal so the discarded panel keeps no reference to
                    // this handler.
                    oldPanel.PropertyItemCreating -= Panel_PropertyItemCreating;

                    oldPanel.ClearItems();
                    oldPanel.Dispose();
                }

                propPanel.Controls.Clear();

                // Read-only per group: with readonlyMode true and the key in
                // readonlyOverrideExceptions the result is false, so that group stays editable.
                bool readonlyMode = this.readonlyMode && !readonlyOverrideExceptions.Contains(node.GroupingKey);
                PropertiesPanel panel = new PropertiesPanel(node.getCollection(), softwareVersion, readonlyMode);
                // Subscribed before rebuild so item-creating events raised during the build reach
                // this panel's listeners.
                panel.PropertyItemCreating += Panel_PropertyItemCreating;
                panel.rebuild();
                propPanel.Controls.Add(panel);
                propPanel.ResumeLayout();
                propPanel.Visible = true;
            }
        }

        private void Panel_PropertyItemCreating(object sender, PropertyCreatingEventArgs e)
        {
            // The inner panel is passed on as sender, not this tab.
            if (PropertyItemCreating != null) PropertyItemCreating(sender, e);
        }

        /// <summary>
        /// Add and build the model for the tree view in the parameter input panel
        /// </summary>
        public void rebuild()
        {
            tree.BeginUpdate();
            // The whole tree is rebuilt from scratch each time.
            tree.Nodes.Clear();

            PropertyProfileNode parentNode = null;
            if (profile != null)
            {
                RadTreeNode firstItem = null;

                // Items are initialised before the profile's groups are enumerated.
                profile.initItems();
                parentNode = new PropertyProfileNode(profile);
                List<PropertyCollectionNode> childNodes = new List<PropertyCollectionNode>();

                foreach (KeyValuePair<string, PropertiesCollection> data in profile)
                {
                    // Groups with nothing to show for this software version, or whose grouping key
                    // is in the exclusion list, get no node.
                    if (data.Value.isEmpty(softwareVersion) || exclusionList.Contains(data.Value.getGroupingKey()))
                        continue;

                    var txtbox = new CustomTextBox();

                    PropertyCollectionNode node = new PropertyCollectionNode(data.Key, data.Value);
                    if (firstItem == null)
                    {
                        firstItem = node;
                    }

                    // Gray marks read-only groups by the same rule used when the group's panel is
                    // created.
                    node.ForeColor = readonlyMode && !readonlyOverrideExceptions.Contains(node.GroupingKey) ? Color.Gray : Color.Black;
                    childNodes.Add(node);
                    // Raised for each node before sorting and before the node is attached to the
                    // tree.
                    OnPropertyCollectionNodeAdded(node);
                }
                // Order comes from PropertyCollectionNode's own comparison, not from the profile's
                // enumeration order.
                childNodes.Sort();
                parentNode.Nodes.AddRange(childNodes);
            }

            tree.Nodes.Add(parentNode);
            // Picks the first enabled group, or the last group if none is enabled; with disabled,
            // enabled, enabled children the index 1 node is selected.
            if (tree.Nodes.Count > 0 && tree.Nodes[0].Nodes.Count > 0)
            {
                RadTreeNode selectedNode = tree.Nodes[0].Nodes[0];
                for (int i = 1; !selectedNode.Enabled && i < tree.Nodes[0].Nodes.Count; i++)
                {
                    selectedNode = tree.Nodes[0].Nodes[i];
                }
                tree.SelectedNode = selectedNode;
            }
            tree.ExpandAll();
            // Closes the BeginUpdate at the start so the tree is redrawn once.
            tree.EndUpdate();
        }

        private void OnPropertyCollectionNodeAdded(PropertyCollectionNode node)
        {
            // Raised only when there are subscribers and the node is not null.
            if (PropertyCollectionNodeAdded != null)
            {
                if (node != null)
                {
                    PropertyCollectionNodeAdded(this, node);
                }
            }
        }

        public AbstractPropertiesProfile getProfile()
        {
            return profile;
        }

        /// <summary>
        /// Raised after the profile has been replaced and the tree rebuilt.
        /// </summary>
        public event SelectionChangedEventHandler SelectedSchemaChanged;
        public event EventHandler<PropertyCollectionNode> PropertyCollectionNodeAdded;
        /// <summary>
        /// Relays PropertyItemCreating from whichever PropertiesPanel is currently shown.
        /// </summary>
        public event EventHandler<PropertyCreatingEventArgs> PropertyItemCreating;

    }

    /// <summary>
    /// Stores data for a changed selection of schema
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {

        /// <summary>
        /// Profile of selected schema
        /// </summary>
        public AbstractPropertiesProfile profile { get; set; }

        /// <summary>
        /// Carries the profile that becomes the tab's current profile in panel_SelectionChanged.
        /// </summary>
        public SelectionChangedEventArgs(AbstractPropertiesProfile profile)
        {
            this.profile = profile;
        }
    }
}
