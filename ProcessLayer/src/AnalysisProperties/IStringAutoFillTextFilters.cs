/*
 * Contract pairing a filter key with its currently selected string choices.
 */
using System.Collections.Generic;

namespace ProcessLayer.AnalysisProperties
{
    public interface IStringAutoFillTextFilters
    {
        string getFilterKey();
        List<string> getSelectedChoices();
    }
}
