/*
 * Default modification choice, labelled "None". It has no name selection, so getSelectedChoices
 * returns null, and its key marks that no modification filtering was chosen.
 */
using System.Collections.Generic;

namespace ProcessLayer.AnalysisProperties.ModificationFilters
{
    public class None: IStringAutoFillTextFilters
    {
        public List<string> getSelectedChoices()
        {
            return null;
        }
        public string getFilterKey()
        {
            return "NoModificationFilter";
        }

        public override string ToString()
        {
            return "None";
        }
    }
}
