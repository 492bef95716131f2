/*
 * Option labelled "Keep", reusing the base class's modification name selection and adding only its
 * filter key and display text.
 */
namespace ProcessLayer.AnalysisProperties.ModificationFilters
{
    public class KeepModificationFilter:ALibraryPeptideModificationFilter
    {
        public override string getFilterKey()
        {
            return "ModFilterKeepIfPresent";
        }
        public override string ToString()
        {
            return "Keep";
        }

    }
}
