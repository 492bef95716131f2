/*
 * Choice-list option "Remove if exclusive", which inherits the autocomplete modification selection
 * from its base and supplies only its filter key and label.
 */
namespace ProcessLayer.AnalysisProperties.ModificationFilters
{
    public class RemoveIfOnlySelectedPresent:ALibraryPeptideModificationFilter
    {
        public override string getFilterKey()
        {
            return "ModFilterRemoveIfOnlyOneOfThesePresent";
        }

        public override string ToString()
        {
            return "Remove if exclusive";
        }
    }
}
