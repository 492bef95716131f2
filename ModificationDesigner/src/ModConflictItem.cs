using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ModificationDesigner
{

    /// <summary>
    /// One list entry per candidate modification; Save and RepositoryAssignedModification together
    /// decide which of three states it shows.
    /// </summary>
    public class ModConflictItem : ListViewDataItem
    {
        /// <summary>
        /// A candidate modification in the modification conflict
        /// </summary>
        /// <param name="selected">an indicator for whether this candidate modification has been selected to be either imported into the repository or exported into xml</param>
        /// <param name="modobject">a list of candidate modifications</param>
        /// <param name="group">the group this item is asigned since it does not automatically fall out</param>
        public ModConflictItem(bool selected, ModificationObject modobject, ListViewDataItemGroup group)
        {
            Save = selected;
            CandidateModification = modobject;
            Group = group;
            // Places the status icon to the right of the two-line text so the title stays
            // left-aligned.
            ImageAlignment = ContentAlignment.MiddleRight;
            TextImageRelation = TextImageRelation.TextBeforeImage;
        }

        /// <summary>
        /// the candidate modification of the conflict
        /// </summary>
        public ModificationObject CandidateModification { get; set; }

        /// <summary>
        /// the repository modification selected to merge with the modification conflict
        /// </summary>
        public ModificationObject RepositoryAssignedModification { get; set; }

        /// <summary>
        /// data value if to save the candidate modification
        /// </summary>
        public bool Save { get; set; }

        /// <summary>
        /// updates visualization via a <see cref="ModificationSource"/> parameter; names the modification accodring to its source and assigns a green check deciding the modification will be saved
        /// </summary>
        /// <param name="source">source of the candidate modification which will be used to update the container items text</param>
        public void updateVisualization(ModificationSource source)
        {
            // Rejection takes precedence: a non-null RepositoryAssignedModification is ignored
            // while Save is false.
            if (!Save)
            {
                // The line break puts the status on a second line under the title.
                Text = CandidateModification.Title + "\nDo not import";
                Image = (Image)ModificationDesigner.Properties.Resources.rejected.ToBitmap();
            }
            else
            {
                // Null means no repository entry was chosen, so a saved candidate becomes a new
                // modification.
                if (RepositoryAssignedModification == null)
                {
                    Text = CandidateModification.Title + "\nCreate new modification";
                }
                else
                {
                    // Both titles are read here, so CandidateModification and the assigned
                    // modification must be non-null.
                    Text = CandidateModification.Title + "\n Merge with " + this.RepositoryAssignedModification.Title;
                }
                // Shared by create and merge; only the text tells these two states apart.
                Image = (Image)ModificationDesigner.Properties.Resources._checked.ToBitmap();
            }
        }

        /// <summary>
        /// A modification conflict must be passed in it's containing <see cref="ModificationConflicts"/> class prefereably the candididate modification should come from one of those as well.
        /// </summary>
        public ModificationConflict ReferenceConflict { get; internal set; }
    }
}
