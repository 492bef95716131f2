/*
 * Lays out an editor for one modification at fixed pixel positions taken from the constants below,
 * fills it from a ModificationObject in setModification, and raises Changed through
 * control_Changed when description, composition, position, type or site checks are edited. The
 * site tree drives the neutral loss and diagnostic peak trees: checking a site selects it and
 * enables their add nodes, while an unchecked or missing selection resets both trees.
 * NLorDPNodesChanged records edits to those two trees, and ChangedNLorDP is raised only while it
 * is set, just before the selected site changes.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls.UI;
using System.Windows.Forms;

using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace ModificationDesigner
{
    public partial class ModificationDesignerPanel : GuiTemplates.SplitPanelTemplate
    {
        // Common among all locations
        private const int LABEL_HEIGHT = 20;
        private const int LABEL_WIDTH = 100;

        //plot location
        private const int BUF = 10;
        private const int BUF_VERT = 20;
        private const int LABEL_X = 20;
        private const int FIELDS_X = 130;
        private const int FIELDS_WIDTH = 400;
        private const int DESC_Y = 20;
        /// <summary>
        /// Also serves as the height of the neutral loss, diagnostic peak and synonym trees, so
        /// with SITE_Y 200 the neutral loss tree spans 200 to 280, leaving 20 px before PEAK_Y.
        /// </summary>
        private const int COMP_Y = 80;
        private const int POS_Y = 120;
        private const int TYPE_Y = 160;
        private const int SITE_Y = 200;
        private const int PEAK_Y = 300;
        private const int SYNONYM_Y = 400;

        /// <summary>
        /// Second column: the site tree ends at FIELDS_X + FIELDS_WIDTH = 530, so this label sits
        /// 30 px to its right.
        /// </summary>
        private const int LABEL_SEC_X = 560;
        private const int FIELD_SEC_X = 670;

        /// <summary>
        /// Compared with the new checked count to tell a newly checked site from an unchecked one.
        /// </summary>
        private Int32 previousCountSitesChecked = 0; //used to determine if new node was checked in Site list

        public Boolean NLorDPNodesChanged = false;
        private ModificationObject curMod = null;

        public event ModificationDesignerPanelChangedEventHandler Changed;
        public event ModificationDesignerPanelChangedNLorDPEventHandler ChangedNLorDP;


        /// <summary>
        /// Passes the same cancel arguments on, so a subscriber sees the pending selection change
        /// before it happens.
        /// </summary>
        public void siteTreeView_SelectedNodeChanging(object sender, RadTreeViewCancelEventArgs e)
        {
            if(NLorDPNodesChanged)
                if (this.ChangedNLorDP != null)
                    this.ChangedNLorDP(this, e);
        }

        public void siteTreeView_SelectedNodeChanged(object sender, EventArgs e)
        {
            AddNeutralLosses();
            AddDiagnosticPeaks();
        }

        public void siteTreeView_NodeCheckedChanged(object sender, TreeNodeCheckedEventArgs e)
        {
            // For example, going from 2 checked sites to 3 selects the node just checked;
            // unchecking lowers the count and leaves the selection alone.
            if (this.siteTreeView.CheckedNodes.Count > this.previousCountSitesChecked)
                this.siteTreeView.SelectedNode = e.Node;

            // Must be updated after the comparison above, or the next check would compare against
            // a stale count.
            this.previousCountSitesChecked = this.siteTreeView.CheckedNodes.Count;

            // With no checked site selected, both trees go back to holding only their disabled add
            // node.
            if (this.siteTreeView.SelectedNode == null || this.siteTreeView.SelectedNode.CheckState == Telerik.WinControls.Enumerations.ToggleState.Off)
            {
                neutralLossesTreeView.Nodes.Clear();
                neutralLossesTreeView.Nodes.Add(addNLNode);
                addNLNode.Enabled = false;

                diagnosticPeaksTreeView.Nodes.Clear();
                diagnosticPeaksTreeView.Nodes.Add(addDPNode);
                addDPNode.Enabled = false;
            }
            else
            {
                addNLNode.Enabled = true;
                addDPNode.Enabled = true;
            }


        }

        private void SynonymKeyTreeView_NodeMouseDoubleClick(object sender, RadTreeViewEventArgs e)
        {
            
        }

        /// <summary>
        /// One handler for events of several signatures, since each of their argument types derives
        /// from EventArgs.
        /// </summary>
        private void control_Changed(object sender, EventArgs e)
        {
            if (this.Changed != null)
                this.Changed(this, e);
        }

        /// <summary>
        /// Set the ModificationObject guts of the panel fields
        /// </summary>
        /// <param name="modification"></param>
        public void setModification(ProteomicsTools.TransferObjects.SearchEngine.Modification.ModificationObject modification)
        { 
            curMod = modification;

            descriptionTextBox.Text = modification.Title;
            this.compostionTextBox.Text = modification.TotalChemicalFormulaString;

            // Assumes the enum values follow the order of the drop-down items, nine positions and
            // six types.
            this.positionDropDownList.SelectedIndex = (Int32)modification.PositionType;
            this.typeDropDownList.SelectedIndex = (Int32)modification.Type;

            

            for(Int32 i = 0; i < this.siteTreeView.Nodes.Count; i++)
            {
                // Matches each node's one-letter text against the keys of the modification's
                // sites.
                if (modification.getSites().ContainsKey(this.siteTreeView.Nodes[i].Text))
                {
                    this.siteTreeView.Nodes[i].CheckState = Telerik.WinControls.Enumerations.ToggleState.On;
                }
                else
                {
                    this.siteTreeView.Nodes[i].CheckState = Telerik.WinControls.Enumerations.ToggleState.Off;
                }

            }

            AddNeutralLosses();
            AddDiagnosticPeaks();
            // Cleared after loading so the filled trees do not count as unsaved edits.
            NLorDPNodesChanged = false;
        }

        public void AddNeutralLosses()
        {
        }

        public void AddDiagnosticPeaks()
        {
        }

        private void EditComposition(object sender, EventArgs e)
        {
        }

        private void neutralLosses_NodeMouseDoubleClick(object sender, EventArgs e)
        {
        }

        private void neutralLosses_KeyDown(object sender, KeyEventArgs e)
        {
            // The add node is never removed, so each tree keeps its entry point for adding.
            if (e.KeyCode == Keys.Delete) //check if the selected node is empty
                if ((neutralLossesTreeView.SelectedNode != null) && (neutralLossesTreeView.SelectedNode != addNLNode))
                    neutralLossesTreeView.SelectedNode.Remove();

            
                NLorDPNodesChanged = true;
        
        }
        private void diagnosticPeaks_NodeMouseDoubleClick(object sender, EventArgs e)
        {
        }

        private void diagnosticPeaks_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete) //check if the selected node is empty
                if ((diagnosticPeaksTreeView.SelectedNode != null) && (diagnosticPeaksTreeView.SelectedNode != addDPNode))
                    diagnosticPeaksTreeView.SelectedNode.Remove();

            NLorDPNodesChanged = true;
        }

        public ModificationObject buildModification(string name)
        {
            return null;
        }

        public void AddNLandDPToModificationObject(ModificationObject mod, RadTreeNode node)
        {
        }
    }
}
