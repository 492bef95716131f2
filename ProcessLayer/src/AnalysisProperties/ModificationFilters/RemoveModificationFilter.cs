/*
 * Option labelled "Remove", reusing the base class's modification name selection and adding only
 * its filter key and display text.
 */
namespace ProcessLayer.AnalysisProperties.ModificationFilters
{
    public class RemoveModificationFilter:ALibraryPeptideModificationFilter
    {
        public override string getFilterKey()
        {
            return "ModFilterRemoveIfPresent";
        }

        public override string ToString()
        {
            return "Remove";
        }

    }
}
