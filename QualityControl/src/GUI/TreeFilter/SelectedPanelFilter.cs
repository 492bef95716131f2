/*
 * Filter without an input form of its own that keeps QC history entries in which a given panel was
 * measured. The panel is set from code through SelectedPanel.
 */
using GuiTemplates.FileSystemTree;
using QualityControl.GUI.QCFileSystemNodes;
using Telerik.WinControls.UI;

namespace QualityControl.GUI.TreeFilter
{
    public class SelectedPanelFilter : GuiTemplates.GenericTreeFiltering.AbstractFilterMethod
    {
        private string selectedPanel;

        public SelectedPanelFilter()
        {
            Available = true;
        }

        /// <summary>
        /// Always reports available; the setter ignores any value, including the one assigned in
        /// the constructor.
        /// </summary>
        public override bool Available {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Tests history entries and folders that have children. Descent is allowed into folders
        /// only, so entries are reached through their folder nodes.
        /// </summary>
        public override bool dealsWithThisKindOfNode(RadTreeNode node, object value)
        {
            return node is HistoryEntryNode || (node is FolderNode && node.Nodes.Count > 0);
        }

        public override bool allowGoDeeper(RadTreeNode node, object value)
        {
            return node is FolderNode;
        }

        public override bool AllowsInclusionIfAtLeastAChildFits()
        {
            return true;
        }

        protected override bool checkAvailablity()
        {
            return true;
        }

        /// <summary>
        /// With no panel selected, every entry passes. Any other node passes only when it has no
        /// children, so a non-empty folder fails on its own.
        /// </summary>
        public override bool doFilter(RadTreeNode node, object value)
        {
            if (node is HistoryEntryNode)
            {
                return (selectedPanel == null || (((HistoryEntryNode)node).wasPanelMeassured(selectedPanel)));
            }
            return node.Nodes.Count == 0;
        }

        /// <summary>
        /// Hidden from the filter dropdown, and getFilterInputForm supplies no form.
        /// </summary>
        public override bool showInDropDown()
        {
            return false;
        }

        /// <summary>
        /// Assigning a panel name, or null to clear it, raises FilterChanged at once.
        /// </summary>
        public string SelectedPanel {
            set {
                selectedPanel = value;
                OnFilterChanged(new GuiTemplates.GenericTreeFiltering.FilterChangedEventArgs());
            }
        }

        public override Telerik.WinControls.UI.RadPanel getFilterInputForm()
        {
            return null;
        }

        public override void initFilter()
        {
        }

        protected override string getName()
        {
            return "Selected Panel";
        }

        public override void clear()
        {
        }

        public override string getToolTip()
        {
            return null;
        }
    }
}
