using System.Collections.Generic;
using FragLib.TransferObjects;

namespace ProteomicsTools.Molecule
{
    /// <summary>
    /// A neutral loss given by the formula that leaves the fragment. DeltaMass is its monoisotopic
    /// mass, positive for a loss. Two loss types are equal when their canonical formulas are.
    /// </summary>
    public class LossType
    {
        private readonly ChemicalFormula lossChemicalFormula;
        private readonly string lossChemicalFormulaString;

        public LossType(ChemicalFormula lossChemicalFormula, CommonLossTypes commonLossType)
        {
            this.lossChemicalFormula = lossChemicalFormula;
            this.lossChemicalFormulaString = lossChemicalFormula.CLPPIDString;
            CommonLossType = commonLossType;
            DeltaMass = (float)lossChemicalFormula.getMonoisotopicMass().GetValueOrDefault();
        }

        /// <summary>
        /// A loss made of several losses at once; the formula is their sum.
        /// </summary>
        public LossType(ChemicalFormula lossChemicalFormula, List<LossType> combinedLossTypes)
            : this(lossChemicalFormula, CommonLossTypes.NEW_LOSS)
        {
        }

        public CommonLossTypes CommonLossType { get; private set; }

        public float DeltaMass { get; private set; }

        /// <summary>
        /// A copy, so changing it leaves this loss unchanged.
        /// </summary>
        public ChemicalFormula LossChemicalFormula
        {
            get { return lossChemicalFormula.copy(); }
        }

        /// <summary>
        /// The canonical signed form, e.g. "+H2+O" for water; empty for no loss.
        /// </summary>
        public string LossChemicalFormulaString
        {
            get { return lossChemicalFormulaString; }
        }

        /// <summary>
        /// "NoLoss" for no loss, otherwise the formula, e.g. "H2O".
        /// </summary>
        public string Label
        {
            get { return lossChemicalFormulaString.Length == 0 ? "NoLoss" : lossChemicalFormula.String; }
        }

        public override bool Equals(object obj)
        {
            LossType other = obj as LossType;
            return other != null && other.lossChemicalFormulaString == lossChemicalFormulaString;
        }

        public override int GetHashCode()
        {
            return lossChemicalFormulaString.GetHashCode();
        }

        public override string ToString()
        {
            return Label;
        }
    }
}
