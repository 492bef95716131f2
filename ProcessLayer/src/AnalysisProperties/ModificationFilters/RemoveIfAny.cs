/*
 * Option labelled "Remove if any" in the modification choice list, told apart by its filter key.
 * It has no name selection, so getSelectedChoices returns null and callers must not enumerate it.
 */
using System.Collections.Generic;

namespace  ProcessLayer.AnalysisProperties.ModificationFilters
{
    public class RemoveIfAny : IStringAutoFillTextFilters
    {
        public List<string> getSelectedChoices()
        {
            return null;
        }
        public string getFilterKey()
        {
            return "ModFilterRemoveIfAnyPresent";
        }

        public override string ToString()
        {
            return "Remove if any";
        }
    }
}
