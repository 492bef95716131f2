/*
 * Shows one list item per import candidate, with the candidates of each conflict sharing one group
 * object, and a drop-down plus an Import link below the list. Selecting an item fills the
 * drop-down with that item's choices and selects its current one. Changing the drop-down writes
 * the choice back into the item's Save and RepositoryAssignedModification and refreshes its
 * display. Import then reads those two values from every item. The settingItem flag keeps the two
 * handlers apart while the drop-down is being refilled.
 */
using GuiTemplates;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;

namespace ModificationDesigner
{
    /// <summary>
    /// Lists the candidates of each import conflict with what becomes of them: not imported,
    /// imported as a new modification, or merged into one of the repository modifications of
    /// the same composition, position and sites. "Import" carries the choices into the
    /// ModificationManager and closes the form; a form closed otherwise imports no candidate.
    /// </summary>
    public class ResolveModConflictPanel : UserControl
    {
        /// <summary>
        /// Drop-down positions follow a fixed layout: 0 is DO_NOT_IMPORT, 1 is CREATE_NEW, and 2
        /// onward are the conflict's repository modifications in list order.
        /// </summary>
        private const string DO_NOT_IMPORT = "Do not import";
        private const string CREATE_NEW = "Create new modification";

        private readonly ModificationSource source;
        private readonly RadListViewTemplate conflictList = new RadListViewTemplate();
        private readonly RadDropDownList assignmentDropDownList = new RadDropDownList();
        private readonly LinkLabelTemplate importLink = new LinkLabelTemplate("Import");
        /// <summary>
        /// True while ConflictList_SelectedItemChanged clears and refills the drop-down, so the
        /// SelectedIndexChanged events that raises do not overwrite the item's choice.
        /// </summary>
        private bool settingItem;

        /// <summary>
        /// Every candidate starts as a new modification.
        /// </summary>
        public ResolveModConflictPanel(Dictionary<string, ModificationConflict> conflictDictionary, ModificationSource source)
        {
            this.source = source;
            BackColor = Color.White;

            foreach (ModificationConflict conflict in conflictDictionary.Values)
            {
                ListViewDataItemGroup group = new ListViewDataItemGroup();
                foreach (ModificationObject candidate in conflict.CandidateNewModifications)
                {
                    ModConflictItem item = new ModConflictItem(true, candidate, group);
                    item.ReferenceConflict = conflict;
                    item.updateVisualization(source);
                    conflictList.Items.Add(item);
                }
            }

            RadLabel infoLabel = new RadLabel();
            infoLabel.Text = "These imported modifications match existing ones. Choose what to import.";
            infoLabel.AutoSize = false;
            infoLabel.Height = 36;
            infoLabel.Dock = DockStyle.Top;

            assignmentDropDownList.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            assignmentDropDownList.Dock = DockStyle.Fill;
            // Stays disabled until a candidate is selected, because it has no choices before then.
            assignmentDropDownList.Enabled = false;
            importLink.AutoSize = false;
            importLink.Width = 60;
            importLink.Dock = DockStyle.Right;

            // The link is docked Right and the drop-down Fill, so the drop-down takes whatever
            // width the 60-pixel link leaves.
            Panel bottomPanel = new Panel();
            bottomPanel.Dock = DockStyle.Bottom;
            bottomPanel.Height = 24;
            bottomPanel.Controls.Add(assignmentDropDownList);
            bottomPanel.Controls.Add(importLink);

            conflictList.ItemSize = new Size(200, 40);
            conflictList.Dock = DockStyle.Fill;
            Controls.Add(conflictList);
            Controls.Add(infoLabel);
            // The list is added first and docked Fill, so it gets the space left between the label
            // at the top and the panel at the bottom.
            Controls.Add(bottomPanel);

            conflictList.SelectedItemChanged += ConflictList_SelectedItemChanged;
            assignmentDropDownList.SelectedIndexChanged += AssignmentDropDownList_SelectedIndexChanged;
            importLink.Click += ImportLink_Click;
        }

        /// <summary>
        /// Offers the choices of the selected candidate: not importing it, importing it as new, or
        /// merging it into one of its conflict's repository modifications.
        /// </summary>
        private void ConflictList_SelectedItemChanged(object sender, EventArgs e)
        {
            ModConflictItem item = conflictList.SelectedItem as ModConflictItem;
            settingItem = true;
            assignmentDropDownList.Items.Clear();
            if (item != null)
            {
                assignmentDropDownList.Items.Add(new RadListDataItem(DO_NOT_IMPORT, null));
                assignmentDropDownList.Items.Add(new RadListDataItem(CREATE_NEW, null));
                foreach (ModificationObject repositoryModification in item.ReferenceConflict.RepositoryModifications)
                {
                    assignmentDropDownList.Items.Add(new RadListDataItem("Merge with " + repositoryModification.Title, repositoryModification));
                }
                // For example, a saved item merged into the second repository modification (index
                // 1) selects 2 + 1 = 3. An unsaved item selects 0, whatever assignment it holds.
                assignmentDropDownList.SelectedIndex = !item.Save ? 0
                    : item.RepositoryAssignedModification == null ? 1
                    : 2 + item.ReferenceConflict.RepositoryModifications.IndexOf(item.RepositoryAssignedModification);
            }
            assignmentDropDownList.Enabled = item != null;
            settingItem = false;
        }

        private void AssignmentDropDownList_SelectedIndexChanged(object sender, PositionChangedEventArgs e)
        {
            ModConflictItem item = conflictList.SelectedItem as ModConflictItem;
            // A position below zero comes from the drop-down being cleared, and there is no choice
            // to store then.
            if (settingItem || item == null || e.Position < 0)
            {
                return;
            }
            // The first two entries carry a null value, so position 0 gives Save false with no
            // assignment and position 1 gives Save true with no assignment, which means a new
            // modification. Positions 2 and higher carry the repository modification itself.
            item.Save = e.Position > 0;
            item.RepositoryAssignedModification = assignmentDropDownList.SelectedItem.Value as ModificationObject;
            item.updateVisualization(source);
        }

        /// <summary>
        /// A new modification gets a title no other modification has; a merge adds the
        /// candidate's source entry and synonyms to the repository modification, as a matching
        /// import does.
        /// </summary>
        private void ImportLink_Click(object sender, EventArgs e)
        {
            ModificationManager manager = ModificationManager.getInstance();
            // Collects the titles given to new modifications in this loop and passes them to the
            // title check, so two candidates imported together cannot end up with the same title.
            HashSet<string> newTitles = new HashSet<string>();
            foreach (ModConflictItem item in conflictList.Items.OfType<ModConflictItem>())
            {
                ModificationObject candidate = item.CandidateModification;
                if (!item.Save)
                {
                    continue;
                }
                if (item.RepositoryAssignedModification == null)
                {
                    manager.validateNewModificationTitle(candidate, newTitles);
                    // Added after the check, so the set records the title the candidate actually
                    // keeps.
                    newTitles.Add(candidate.Title);
                    manager.saveModification(candidate, false);
                }
                else
                {
                    item.RepositoryAssignedModification.addSourceInfo(source, candidate.getSourceInfo(source));
                    item.RepositoryAssignedModification.addSynonyms(candidate.Synonyms.ToList());
                }
            }
            // Runs only after every item is handled. The panel must be hosted in a form for
            // FindForm to find one to close.
            FindForm().Close();
        }
    }
}
