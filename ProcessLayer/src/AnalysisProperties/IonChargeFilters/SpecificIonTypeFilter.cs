/*
 * Wraps an auto-fill text property for picking fragment ion types, offering b, y and Other as
 * choices, and splits the typed text on the property's delimiter to return the selected types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvironmentVariables;
using FragLib.TransferObjects;
using PropertiesManagerNS;

namespace ProcessLayer.AnalysisProperties.IonChargeFilters
{
    public class SpecificIonTypeFilter : IStringAutoFillTextFilters
    {
        public StringAutoFillProperty ionTypeFilter = new StringAutoFillProperty(string.Empty, "Ion Type",
                "Removes fragment ions that are of specified ion types", "Type here to specify the ion type (eg. b or y)...", SoftwareVersionType.INVALID_VERSION);

        public SpecificIonTypeFilter()
        {
            updateChoices();
        }

        public string getFilterKey()
        {
            return "ionTypeFilter";
        }

        public void updateChoices()
        {
            ionTypeFilter.setPossibleChoices(new List<string> { IonTypes.b.ToString(), IonTypes.y.ToString(), IonTypes.Other.ToString() });
        }

        public List<string> getSelectedChoices()
        {
            string selectedIonTypes = ionTypeFilter.get();
            // Empty text splits into a list holding one empty string, not an empty list; a null
            // value throws NullReferenceException.
            return selectedIonTypes.Split(ionTypeFilter.getDelimiter()).ToList();
        }

        public override string ToString()
        {
            return "Select ion type";
        }
    }
}
