/*
 * Option labelled "Keep if any" in the modification choice list, told apart by its filter key. It
 * has no name selection, so getSelectedChoices returns null and callers must not enumerate it.
 */
using System.Collections.Generic;

namespace ProcessLayer.AnalysisProperties.ModificationFilters
{
    public class KeepIfAny: IStringAutoFillTextFilters
    {
        public List<string> getSelectedChoices()
        {
            return null;
        }
        public string getFilterKey()
        {
            return "ModFilterKeepIfAnyPresent";
        }

        public override string ToString()
        {
            return "Keep if any";
        }
    }
}
