using ProteomicsTools.Molecule;
using System;

namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    /// <summary>
    /// A neutral loss of a modified residue: the formula that leaves the fragment, written either
    /// as an added and a removed part or as one signed total.
    /// </summary>
    [Serializable]
    public class ModificationNeutralLossType
    {
        private ChemicalFormula totalChemicalFormula;
        private double? mass;

        public ModificationNeutralLossType(string key, string addChemicalFormula, string subtractChemicalFormula)
        {
            Key = key;
            AddChemicalFormula = addChemicalFormula;
            SubtractChemicalFormula = subtractChemicalFormula;
            ChemicalFormula cf = new ChemicalFormula(addChemicalFormula ?? "");
            cf.subtract(subtractChemicalFormula ?? "");
            TotalChemicalFormulaString = cf.CLPPIDString;
            totalChemicalFormula = cf;
        }

        /// <summary>
        /// The total is kept as given and read as the added part.
        /// </summary>
        public ModificationNeutralLossType(string key, string totalChemicalFormula)
        {
            Key = key;
            AddChemicalFormula = totalChemicalFormula;
            TotalChemicalFormulaString = totalChemicalFormula;
        }

        public string Key { get; set; }

        public string AddChemicalFormula { get; set; }

        public string SubtractChemicalFormula { get; set; }

        public string TotalChemicalFormulaString { get; set; }

        /// <summary>
        /// Built from TotalChemicalFormulaString on first read when it was not given.
        /// </summary>
        public ChemicalFormula TotalChemicalFormula
        {
            get
            {
                if (totalChemicalFormula == null && !String.IsNullOrEmpty(TotalChemicalFormulaString))
                {
                    totalChemicalFormula = new ChemicalFormula(TotalChemicalFormulaString);
                }
                return totalChemicalFormula;
            }
            set
            {
                totalChemicalFormula = value;
                mass = null;
            }
        }

        /// <summary>
        /// The monoisotopic mass of the loss, computed once.
        /// </summary>
        public double? DeltaMass
        {
            get
            {
                if (!mass.HasValue && TotalChemicalFormula != null)
                {
                    mass = TotalChemicalFormula.getMonoisotopicMass();
                }
                return mass;
            }
        }
    }
}
