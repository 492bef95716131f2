/*
 * Describes a modification's diagnostic peak by a key and a net chemical formula, together with
 * its monoisotopic mass. The add/subtract constructor computes the formula, its string and the
 * mass at once. The other constructors store only the string, and TotalChemicalFormula and
 * DeltaMass build and cache their values from it on first read.
 */
using ProteomicsTools.Molecule;
using System;

namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    [Serializable]
    public class ModificationDiagnosticPeakType
    {
        private String AddChemicalFormula;
        private String SubtractChemicalFormula;

        public string TotalChemicalFormulaString;
        public ChemicalFormula totalChemicalFormula;
        public double? mass;

        public ModificationDiagnosticPeakType(string Key, string addChemicalFormula, string subtractChemicalFormula)
        {
            this.Key = Key;
            this.AddChemicalFormula = addChemicalFormula;
            this.SubtractChemicalFormula = subtractChemicalFormula;
            ChemicalFormula cf = new ChemicalFormula(AddChemicalFormula);
            cf.subtract(SubtractChemicalFormula);
            // The string is stored next to the object because both getters rebuild their cached
            // values from it.
            TotalChemicalFormulaString = cf.CLPPIDString;
            DeltaMass = cf.getMonoisotopicMass();
            TotalChemicalFormula = cf;
        }
        
        public ChemicalFormula TotalChemicalFormula
        {
            get
            {
                // With no cached object and a null or empty string, this returns null.
                if (totalChemicalFormula == null && !String.IsNullOrEmpty(TotalChemicalFormulaString))
                {
                    totalChemicalFormula = new ChemicalFormula(TotalChemicalFormulaString);
                }

                return totalChemicalFormula;
            }
            set
            {
                totalChemicalFormula = value;
            }
        }

        public ModificationDiagnosticPeakType(string Key, string totalChemicalFormula)
        {
            this.Key = Key;
            this.TotalChemicalFormulaString = totalChemicalFormula;
        }
        
        /// <summary>
        /// Only the key and formula string are copied, so the copy recomputes the formula and mass
        /// on first access.
        /// </summary>
        public ModificationDiagnosticPeakType(ModificationDiagnosticPeakType dp)
        {
            this.Key = dp.Key;
            this.TotalChemicalFormulaString = dp.TotalChemicalFormulaString;
        }

        public String Key { get; set; }

        public double? DeltaMass
        {
            get
            {
                // The mass is computed only once; later changes to TotalChemicalFormulaString are
                // not reflected unless the setter resets it.
                if (!mass.HasValue)
                {
                    ChemicalFormula cf = new ChemicalFormula(TotalChemicalFormulaString);
                    if (cf != null)
                    {
                        mass = cf.getMonoisotopicMass();
                    }
                }

                return mass;
            }
            set
            {
                mass = value;
            }
        }
    }
}
