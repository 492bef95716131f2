/*
 * Lets the user pair each synonym string from the map with one modification, using a synonym list
 * on the left and a modification tree on the right. The constructor fills both sides through
 * generateSynonymItems and then attaches the handlers; synonyms with exactly one candidate start
 * out assigned. Selecting a synonym refills the shared "Matching Synonyms" node with its
 * candidates, and a double-click, a Telerik tree drag, or a WinForms drop stores a modification in
 * the selected or hovered SynonymInfo. The Apply link checks for unassigned entries, calls
 * ModificationManager.flush and closes the host form with OK. The caller then reads the results
 * through getAssignedModifications.
 */
using ModificationDesigner.Properties;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace ModificationDesigner
{
    public partial class AssignModificationsPanel : UserControl
    {
        /// <summary>
        /// Only changes the wording of the warning shown by ApplyLink_Click; closing is allowed
        /// either way.
        /// </summary>
        private bool allowWeakDefinition = true;
        /// <summary>
        /// One top-level node that stays in the tree, and SynonymList_SelectedItemChanged empties
        /// and refills its children on every selection change.
        /// </summary>
        private RadTreeNode matchingSynonymsNode = new RadTreeNode("Matching Synonyms");
        /// <summary>
        /// Shared placeholder with no Value, so the double-click handler ignores it. Because it is
        /// a single instance, it is removed by each Clear and added again when needed.
        /// </summary>
        private RadTreeNode noMatchingSynonymsFound = new RadTreeNode("No matching modifications found");

        /// <summary>
        /// Initialize the synonym based UI
        /// </summary>
        /// <param name="synonymMap"></param>
        /// <param name="modRepository"></param>
        public AssignModificationsPanel(Dictionary<string, List<ModificationObject>> synonymMap, ModificationObject[] modRepository, bool allowWeakDefinition = true)
        {
            // Must come first, because every control field used below stays null until the
            // designer code creates it.
            this.InitializeComponent();

            this.allowWeakDefinition = allowWeakDefinition;

            // Fills the list and tree before any handler is attached.
            this.generateSynonymItems(synonymMap, modRepository);

            this.synonymList.DragDrop += this.SynonymList_DragDrop;
            this.synonymList.DragOver += this.SynonymList_DragOver;
            this.synonymList.AllowEdit = false;
            this.synonymList.AllowRemove = false;
            this.synonymList.AllowDragDrop = true;
            this.synonymList.AllowDrop = true;
            this.allModificationsTree.AllowDragDrop = true;
            this.allModificationsTree.NodeMouseDoubleClick += this.RadTreeView1_NodeMouseDoubleClick;
            this.applyLink.Click += this.ApplyLink_Click;
            this.showOnlyUnAssignedModificationsCheckBox.CheckStateChanged += this.ShowOnlyUnAssignedModificationsCheckBox_CheckStateChanged;
            this.synonymList.KeyDown += SynonymList_KeyDown;
            this.synonymList.ItemMouseDoubleClick += SynonymList_ItemMouseDoubleClick;
            this.synonymSearchTextBox.TextChanged += SynonymSearchTextBox_TextChanged;
            this.modificationSearchTextBox.TextChanged += ModificationSearchTextBox_TextChanged;
            this.synonymList.ListViewElement.AllowDrop = true;

            ((RadDragDropService)this.allModificationsTree.TreeViewElement.DragDropService).PreviewDragDrop += DragDropService_PreviewDragDrop;
            ((RadDragDropService)this.allModificationsTree.TreeViewElement.DragDropService).PreviewDragOver += DragDropService_PreviewDragOver;
            this.synonymList.ToolTipTextNeeded += SynonymList_ToolTipTextNeeded;
            this.allModificationsTree.ShowNodeToolTips = true;
            this.synonymList.SelectedItemChanged += SynonymList_SelectedItemChanged;

            // Expanded here so the candidates show as soon as a selection fills the node.
            this.matchingSynonymsNode.Expand();
        }


        


        private void SynonymList_SelectedItemChanged(object sender, EventArgs e)
        {
            // Cleared first so the candidates of the previous selection do not pile up. With
            // nothing selected, the node stays empty.
            matchingSynonymsNode.Nodes.Clear();
            if (this.synonymList.SelectedItem != null)
            {
                SynonymInfo item = (SynonymInfo)this.synonymList.SelectedItem;
                // This happens when the map gave the key an empty list. Then only the placeholder
                // shows and the loop below adds nothing.
                if (item.ModList.Count == 0)
                {
                    this.matchingSynonymsNode.Nodes.Add(this.noMatchingSynonymsFound);
                }

                foreach (ModificationObject modification in item.ModList)
                {
                    RadTreeNode match = new RadTreeNode(modification.Title);
                    // Storing the ModificationObject as Value is what lets double-click and drag
                    // handlers accept this node.
                    match.Value = modification;
                    this.matchingSynonymsNode.Nodes.Add(match);
                    match.ToolTipText = modification.getTooltipText();
                }
            }
        }

        private void SynonymList_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
        {
            // The sender is the visual item under the pointer. Tooltips appear only for synonyms
            // that already have an assignment; otherwise ToolTipText is left as it was.
            SimpleListViewVisualItem item = sender as SimpleListViewVisualItem;
            if (item != null && item.Data is SynonymInfo)
            {
                var synInfo = (SynonymInfo)item.Data;
                if (synInfo.AssignedModification != null)
                {
                    e.ToolTipText = synInfo.AssignedModification.getTooltipText();
                }
            }
        }

        private void DragDropService_PreviewDragOver(object sender, Telerik.WinControls.RadDragOverEventArgs e)
        {
            // Allows the drop only over a synonym row; any other target keeps the service's
            // default decision.
            if (e.HitTarget is Telerik.WinControls.UI.SimpleListViewVisualItem)
            {
                e.CanDrop = true;
            }
        }

        private void DragDropService_PreviewDragDrop(object sender, Telerik.WinControls.RadDropEventArgs e)
        {
            // Both casts can fail, for example when the drop lands outside a row or the drag comes
            // from something other than a tree node, and the handler then does nothing.
            var item = e.HitTarget as Telerik.WinControls.UI.SimpleListViewVisualItem;
            var element = e.DragInstance as Telerik.WinControls.UI.TreeNodeElement;
            if (item == null || element == null)
            {
                return;
            }
            // Unlike SynonymList_DragDrop, this assigns to the row under the pointer, which need
            // not be the selected row.
            ListViewDataItem sourceModification = item.Data;
            RadTreeNode moveNode = element.Data;

            if (sourceModification is SynonymInfo && moveNode.Value is ModificationObject) //Item is a synonym
            {
                SynonymInfo itemSynonymInfo = (SynonymInfo)sourceModification;
                var modificationObject = (ModificationObject)moveNode.Value;
                itemSynonymInfo.AssignedModification = modificationObject;
                // The assignment is kept whether the user answers Yes or No below. Yes only
                // decides whether the key is also stored as a permanent synonym.
                itemSynonymInfo.updateVisualization();
                string message2 = "Do you want to add " + itemSynonymInfo.Key + " as a synonym for " + itemSynonymInfo.AssignedModification.Title;

                if (RadMessageBox.Show(this.FindForm(), message2, "Add New Synonym", MessageBoxButtons.YesNo, RadMessageIcon.Question) == DialogResult.Yes)
                {
                    ModificationManager.getInstance().addSynonyms(itemSynonymInfo.AssignedModification, itemSynonymInfo.ModificationSynonymeString);
                }

                //Synonymeliste aktualisieren
                this.synonymList.Refresh();
            }
        }

        private void ModificationSearchTextBox_TextChanged(object sender, EventArgs e)
        {
            // BeginUpdate/EndUpdate wrap the whole recursive pass so the tree repaints once rather
            // than per node.
            this.allModificationsTree.BeginUpdate();
            this.applyFilterTextRecursive(this.modificationSearchTextBox.Text.ToLower(), this.allModificationsTree.Nodes);
            this.allModificationsTree.EndUpdate();
        }

        /// <summary>
        /// Returns true when any node in nodeList ends up visible. A node with children is shown
        /// only if some descendant leaf matches; its own text is not tested. For example, filter
        /// "phos" over "All modifications" with children "Phospho" and "Oxidation" hides Oxidation,
        /// keeps Phospho and the group visible, and expands the group. A group that is currently
        /// empty, such as "Recently used modifications" with no entries, is treated as a leaf and
        /// matched by its own title.
        /// </summary>
        private bool applyFilterTextRecursive(string filterText, RadTreeNodeCollection nodeList)
        {
            bool foundValue = false;

            foreach (RadTreeNode node in nodeList)
            {
                if (node.Nodes.Count > 0)
                {
                    node.Visible = this.applyFilterTextRecursive(filterText, node.Nodes);
                    if (!foundValue)
                    {
                        // foundValue only ever turns from false to true, so the result is the OR
                        // of all node visibilities at this level.
                        foundValue = node.Visible;
                    }
                }
                else
                {
                    // An empty filter shows every leaf, which restores the full tree when the
                    // search box is cleared.
                    node.Visible = node.Text.ToLower().Contains(filterText) || filterText.Equals("");
                    if (!foundValue)
                    {
                        foundValue = node.Visible;
                    }
                }

                // Groups are expanded only while a filter is active. Clearing the filter leaves
                // them in whatever state they were in.
                if (node.Visible && node.Nodes.Count > 0 && !string.IsNullOrEmpty(filterText))
                {
                    node.Expand();
                }
            }
            return foundValue;
        }

        private void SynonymSearchTextBox_TextChanged(object sender, EventArgs e)
        {
            this.synonymList.BeginUpdate();

            foreach (ListViewDataItem item in this.synonymList.Items)
            {
                // Case-insensitive substring match on the row text. After a WinForms drop that
                // text also holds the modification title, so titles can match too. The checkbox
                // handler also writes Visible, and whichever handler runs last decides.
                item.Visible = item.Text.ToLower().Contains(this.synonymSearchTextBox.Text.ToLower());
            }
 
            this.synonymList.EndUpdate();
        }

        public void initialGUI()
        {

        }

        private void SynonymList_ItemMouseDoubleClick(object sender, ListViewItemEventArgs e)
        {
            if (this.synonymList.SelectedItem != null)
            {
                // Acts on the selected item rather than e.Item.
                SynonymInfo item = (SynonymInfo)this.synonymList.SelectedItem;
                if (item.AssignedModification != null)
                {
                    string message2 = "Do you want to remove " + item.Key + " as a synonym for " + item.AssignedModification.Title;
                    // The question is asked only when the key is already among the modification's
                    // synonyms, because && short-circuits. Without that, the assignment is cleared
                    // without any prompt.
                    if (item.AssignedModification.Synonyms.Contains(item.Key) && RadMessageBox.Show(this.FindForm(), message2, "Remove Synonym", MessageBoxButtons.YesNo, RadMessageIcon.Question) == DialogResult.Yes)
                    {
                        ModificationManager.getInstance().removeSynonym(item.AssignedModification, item.ModificationSynonymeString);
                    }
                    // Cleared whatever the answer was, so the row becomes unassigned even if the
                    // stored synonym is kept.
                    item.AssignedModification = null;
                    item.updateVisualization();
                }
            }
        }

        private void SynonymList_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete only clears the assignment in this panel. Unlike the double-click, it never
            // removes a stored synonym through ModificationManager.
            if (e.KeyCode == Keys.Delete && this.synonymList.SelectedItem != null)
            {
                SynonymInfo item = (SynonymInfo)this.synonymList.SelectedItem;
                item.AssignedModification = null;
                item.updateVisualization();
            }
        }

        private void ShowOnlyUnAssignedModificationsCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            foreach (ListViewDataItem item in this.synonymList.Items)
            {
                var synItem = (SynonymInfo)item;
                if (synItem != null)
                {
                    // Unassigned rows are always shown, and assigned rows are shown only while the
                    // box is unchecked. This overwrites any hiding done by the synonym search.
                    item.Visible = synItem.AssignedModification == null || !this.showOnlyUnAssignedModificationsCheckBox.Checked;
                }
            }
        }

        private void ApplyLink_Click(object sender, EventArgs e)
        {
            var unassignedModifications = this.getUnassignedModifications();

            if (unassignedModifications.Count > 0)
            {
                // For example, with three rows unassigned the text starts "3 modifications are
                // unassigned."
                string message = unassignedModifications.Count + " modifications are unassigned.";

                if (this.allowWeakDefinition)
                {
                    message += "\nIt is highly recommended to assign all modifications.";
                }
                else
                {
                    message += "\nAll peptides with unassigned modifications will be removed from the list";
                }

                message += "\nDo you want to still continue?";

                // Answering No leaves the form open and nothing is flushed. Yes goes down the same
                // path as the branch with zero unassigned rows.
                if (RadMessageBox.Show(this.FindForm(), message, "Unassigned modifications", MessageBoxButtons.YesNo, RadMessageIcon.Question) == DialogResult.Yes)
                {
                    ModificationManager.getInstance().flush();
                    // Setting DialogResult before Close lets the caller of ShowDialog see OK.
                    this.FindForm().DialogResult = DialogResult.OK;
                    this.FindForm().Close();
                }
            }
            else
            {
                ModificationManager.getInstance().flush();
                this.FindForm().DialogResult = DialogResult.OK;
                this.FindForm().Close();
            }
        }

        private List<SynonymInfo> getUnassignedModifications()
        {
            // Rows still showing an assignment count as assigned, including those filled
            // automatically in generateSynonymItems because they had a single candidate.
            List<SynonymInfo> unassignedList = new List<SynonymInfo>();
            foreach (ListViewDataItem item in this.synonymList.Items)
            {
                var synItem = (SynonymInfo)item;
                if (synItem != null && synItem.AssignedModification == null)
                {
                    unassignedList.Add(synItem);
                }
            }

            return unassignedList;
        }

        /// <summary>
        /// Tries to assign all synonyms within the tree structure to modification object.
        /// 
        /// </summary>
        /// <param name="synonymToModificationMap"></param>
        /// <returns>
        /// returns true if all modification are correctly assigned otherwise returns false.
        /// </returns>
        public bool getAssignedModifications(ref Dictionary<string, ModificationObject> synonymToModificationMap)
        {
            // Starts true and becomes false at the first unassigned row. The loop still continues,
            // so every assigned row is saved and mapped.
            bool isAllAssigned = true;
            foreach (ListViewDataItem item in this.synonymList.Items)
            {
                var synItem = (SynonymInfo)item;
                if (synItem != null && synItem.AssignedModification != null)
                {
                    // Each assigned modification is stamped with the current time and saved before
                    // it is written to the map.
                    synItem.AssignedModification.LastUsed = DateTime.Now;
                    ModificationManager.getInstance().saveModification(synItem.AssignedModification, true);
                    // Indexer assignment overwrites any entry the caller already had for this key.
                    // Unassigned keys are not added and are not removed.
                    synonymToModificationMap[synItem.Key] = synItem.AssignedModification;
                }
                else
                {
                    isAllAssigned = false;
                }
            }
            return isAllAssigned;
        }

        private void SynonymList_DragOver(object sender, DragEventArgs e)
        {
            if (this.synonymList.SelectedItem != null)
            {
                // Only a RadTreeNode whose Value is a ModificationObject can be dropped. The
                // assignment to the selected item happens on drop, not while hovering.
                RadTreeNode dragNode = e.Data.GetData(typeof(RadTreeNode)) as RadTreeNode;
                e.Effect = dragNode != null && dragNode.Value is ModificationObject ? e.AllowedEffect : DragDropEffects.None;
            }
        }

       

        private void RadTreeView1_NodeMouseDoubleClick(object sender, RadTreeViewEventArgs e)
        {
            // The placeholder node has no ModificationObject as its Value, so it is excluded here.
            // Group nodes such as "Matching Synonyms" or "All modifications" have no
            // ModificationObject Value either and are excluded as well.
            if (this.synonymList.SelectedItem != null && !ReferenceEquals(e.Node, this.noMatchingSynonymsFound) && e.Node.Value is ModificationObject)
            {
                // Assigns to the selected synonym, whichever tree group the node came from.
                SynonymInfo item = (SynonymInfo)this.synonymList.SelectedItem;
                ModificationObject modification = (ModificationObject)e.Node.Value;                
                item.AssignedModification = modification;
                item.updateVisualization();

                string message = "Do you want to add " + item.Key + " as a synonym for " + item.AssignedModification.Title;

                // As with a tree drag, the assignment stays even on No. Yes also records the key
                // as a synonym through ModificationManager.
                if (RadMessageBox.Show(this.FindForm(), message, "Add New Synonym", MessageBoxButtons.YesNo, RadMessageIcon.Question) == DialogResult.Yes)
                {
                    ModificationManager.getInstance().addSynonyms(item.AssignedModification, item.ModificationSynonymeString);
                }

                //Synonymeliste aktualisieren
                this.synonymList.Refresh();
            }
        }

        private void SynonymList_DragDrop(object sender, DragEventArgs e)
        {
            // A plain WinForms drop gives the target to the selected row, not the row under the
            // pointer, and it never asks about adding a synonym.
            RadTreeNode dropNode = e.Data.GetData(typeof(RadTreeNode)) as RadTreeNode;
            if (this.synonymList.SelectedItem != null && dropNode != null && dropNode.Value is ModificationObject)
            {
                SynonymInfo item = (SynonymInfo)this.synonymList.SelectedItem;
                ModificationObject modification = (ModificationObject)dropNode.Value;
                // Sets the row's text and image directly instead of calling updateVisualization.
                // For a key "Ox" and title "Oxidation" the row reads "Ox" over "Oxidation".
                item.Text = item.Key + "\n" + modification.Title;
                item.AssignedModification = modification;
                item.Image = Resources._checked.ToBitmap();
                this.synonymList.Refresh();
            }
        }

        private void generateSynonymItems(Dictionary<string, List<ModificationObject>> synonymMap, ModificationObject[] modRepository)
        {
            // Any exception stops population at that point. Items and nodes already added stay,
            // and the constructor goes on normally.
            try
            {
                foreach (KeyValuePair<string, List<ModificationObject>> pair in synonymMap)
                {
                    SynonymInfo item;
                    
                    // Exactly one candidate is assigned right away. Zero or several candidates
                    // leave the row unassigned, so the user has to choose.
                    if (pair.Value.Count == 1)
                    {
                        ModificationObject mod = pair.Value[0];
                        item = new SynonymInfo(pair.Key, "");
                        item.AssignedModification = mod;
                        item.ModList.Add(mod);
                    }
                    else
                    {
                        item = new SynonymInfo(pair.Key, "");
                        // Plain reference assignment, so the row shares the list object held in
                        // synonymMap rather than a copy.
                        item.ModList = pair.Value;
                    }

                    item.updateVisualization();
                    item.ImageAlignment = ContentAlignment.MiddleRight;
                    item.TextImageRelation = TextImageRelation.TextBeforeImage;
                    this.synonymList.Items.Add(item);

                }

                // Order of the top-level groups: matching synonyms, common, recently used, then
                // all modifications.
                this.allModificationsTree.Nodes.Add(this.matchingSynonymsNode);

                RadTreeNode recent = new RadTreeNode("Common modifications");
                this.allModificationsTree.Nodes.Add(recent);

                RadTreeNode recentUsed = new RadTreeNode("Recently used modifications");
                this.allModificationsTree.Nodes.Add(recentUsed);

                List<ModificationObject> dateTimeSorted = ModificationManager.getInstance().getDateTimeSortedModifications();

                // Takes at most the first five entries, in the order
                // getDateTimeSortedModifications returns them.
                for (int i = 0; i < dateTimeSorted.Count && i < 5; i++)
                {
                    ModificationObject mod = dateTimeSorted[i];
                    RadTreeNode node = new RadTreeNode(mod.Title);
                    node.ToolTipText = mod.getTooltipText();
                    node.Value = mod;
                    recentUsed.Nodes.Add(node);
                }

                if (recentUsed.Nodes.Count > 0)
                {
                    recentUsed.Expand();
                }

                int resultCount = 0;
                // resultCount is filled through ref by the manager. The placeholder below depends
                // on it, not on favoriteList.Count.
                List<ModificationObject> favoriteList = ModificationManager.getInstance().getCategoryFilteredModifications(new List<string>() { "common" }, ref resultCount).ToList();
                for (int i = 0; i < favoriteList.Count(); i++)
                {

                    ModificationObject fav = favoriteList[i];
                    RadTreeNode node = new RadTreeNode(fav.Title);
                    node.ToolTipText = fav.getTooltipText();
                    node.Value = fav;
                    recent.Nodes.Add(node);
                }

                if (resultCount == 0)
                {
                    // Added by its text alone, so the node has no Value and cannot be assigned by
                    // double-click or drop.
                    recent.Nodes.Add("No favorites found (Specify modification as favorite in settings)");
                }

                // The second argument creates this group expanded, so the whole repository is
                // visible at start.
                RadTreeNode general = new RadTreeNode("All modifications", true);
                this.allModificationsTree.Nodes.Add(general);


                // Adds one leaf per repository entry, in array order. An empty array leaves the
                // group with no children.
                for (int i = 0; i < modRepository.Length; i++)
                {
                    ModificationObject mod = modRepository[i];
                    RadTreeNode node = new RadTreeNode(mod.Title);
                    node.ToolTipText = mod.getTooltipText();
                    node.Value = mod;
                    general.Nodes.Add(node);
                }
            }
            catch (Exception)
            {
                Console.Write("");
            }

        }

    }
}
