/*
 * Choice-list option "Keep if exclusive", which inherits the autocomplete modification selection
 * from its base and supplies only its filter key and label.
 */
namespace  ProcessLayer.AnalysisProperties.ModificationFilters
{
    public class KeepIfOnlySelectedPresent:ALibraryPeptideModificationFilter
    {
        public override string getFilterKey()
        {
            return "ModFilterKeepIfOnlyOneOfThesePresent";
        }

        public override string ToString()
        {
            return "Keep if exclusive";
        }
    }
}
