using FragLib.TransferObjects;
using PropertiesManagerNS;
using System.Collections.Generic;
using System.Linq;

namespace ProcessLayer.AnalysisProperties.IonChargeFilters
{
    public class SpecificIonChargeFilter : IStringAutoFillTextFilters
    {
        public StringAutoFillProperty ionTypeFilter = new StringAutoFillProperty(string.Empty, "Ion Type", "Removes fragment ions that are of specified ion types", "Specify Amino Acids...", EnvironmentVariables.SoftwareVersionType.NONE, null);

        /// <summary>
        /// Constructor
        /// </summary>
        public SpecificIonChargeFilter()
        {
            // Only the B, C and Y enum names can be picked, so every selected choice can be
            // matched back to an IonTypes member by name.
            ionTypeFilter.setPossibleChoices(new List<string> { IonTypes.B.ToString(), IonTypes.C.ToString(), IonTypes.Y.ToString() });
        }

        /// <summary>
        /// Provide the keyword to locate the correct filter
        /// </summary>
        /// <returns></returns>
        public string getFilterKey()
        {
            // This key matches the field name ionTypeFilter.
            return ("ionTypeFilter");
        }

        /// <summary>
        /// Returns a list of selected choices within a string filter
        /// </summary>
        /// <returns></returns>
        public List<string> getSelectedChoices()
        {
            string selectedChoices = ionTypeFilter.get();
            // Splitting on the property's own delimiter turns the stored text back into separate
            // choices. With nothing selected, Split returns one empty string, so the list has one
            // blank entry rather than being empty.
            return (selectedChoices.Split(ionTypeFilter.getDelimiter()).ToList());
        }

        /// <summary>
        /// Override the ToString method
        /// </summary>
        public override string ToString()
        {
            return "Select ion type";
        }
    }
}
