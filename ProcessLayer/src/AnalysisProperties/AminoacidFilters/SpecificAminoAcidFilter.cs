/*
 * Wraps an auto-fill text property for choosing amino acids by one-letter symbol, loading the
 * proteinogenic symbols as its possible choices when built and again whenever updateChoices is
 * called. The typed text is split on the property's delimiter to produce the selected symbols.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvironmentVariables;
using ProteomicsTools.Molecule;
using PropertiesManagerNS;

namespace ProcessLayer.AnalysisProperties.AminoacidFilters
{
    public class SpecificAminoAcidFilter : IStringAutoFillTextFilters
    {
        public StringAutoFillProperty aminoAcidFilter = new StringAutoFillProperty(string.Empty, "Amino acid",
                "Removes peptides with specified amino acid", "Type here to specify the amino acids (e.g. A, G, or R)…", SoftwareVersionType.INVALID_VERSION);

        public SpecificAminoAcidFilter()
        {
            updateChoices();
        }

        public string getFilterKey()
        {
            return "AminoAcidFilter";
        }

        public void updateChoices()
        {
            aminoAcidFilter.setPossibleChoices(ProteinogenicAminoAcids.getProteinogenicAminoAcidOneLetterSymbols());
        }

        public List<string> getSelectedChoices()
        {
            string selectedAminoAcids = aminoAcidFilter.get();

            // Empty or null text yields an empty list instead of the single blank entry that
            // splitting an empty string would give.
            if (!string.IsNullOrEmpty(selectedAminoAcids))
            {
                return selectedAminoAcids.Split(aminoAcidFilter.getDelimiter()).ToList();
            }
            else
            {
                return new List<string>();
            }
        }

        public override string ToString()

        {
            return "Select ion type";
        }
    }
}
