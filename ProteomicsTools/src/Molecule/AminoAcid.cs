/*
 * Holds descriptive data for one amino acid: name, one- and three-letter codes, masses,
 * isoelectric point, two pK values and a residue chemical formula. The constructor fills
 * everything except the isoelectric point and pK values, which stay null until assigned. Three
 * read-only formulas are computed from the residue formula on each read: the free form with water
 * added, the residue itself, and the side chain with the backbone atoms removed.
 */
using System;

namespace ProteomicsTools.Molecule
{
    // https://en.wikipedia.org/wiki/Proteinogenic_amino_acid
    public class AminoAcid
    {
        #region properties
        private string name = null;
        private ChemicalFormula residueChemicalFormula = null;
        private char? oneLetterCode = null;
        private string threeLetterCode = null;
        private double? monoisotopicMass = null;
        private double? averageMass = null;
        private double? isoelectricPoint = null;
        private double? pK1 = null;
        private double? pK2 = null;
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public ChemicalFormula ResidueChemicalFormula
        {
            get
            {
                return residueChemicalFormula;
            }

            set
            {
                residueChemicalFormula = value;
            }
        }

        public char? OneLetterCode
        {
            get
            {
                return oneLetterCode;
            }

            set
            {
                oneLetterCode = value;
            }
        }

        public string ThreeLetterCode
        {
            get
            {
                return threeLetterCode;
            }

            set
            {
                threeLetterCode = value;
            }
        }
        public double? MonoisotopicMass
        {
            get
            {
                return monoisotopicMass;
            }

            set
            {
                monoisotopicMass = value;
            }
        }
        public double? AverageMass
        {
            get
            {
                return averageMass;
            }

            set
            {
                averageMass = value;
            }
        }

        public double? IsoelectricPoint
        {
            get
            {
                return isoelectricPoint;
            }

            set
            {
                isoelectricPoint = value;
            }
        }

        public double? PK1
        {
            get
            {
                return pK1;
            }

            set
            {
                pK1 = value;
            }
        }

        public double? PK2
        {
            get
            {
                return pK2;
            }

            set
            {
                pK2 = value;
            }
        }
       

        #endregion
        #region constructor
        /// <summary>
        /// Takes the one-letter code as a plain char and stores it in the nullable property, so
        /// OneLetterCode is non-null right after construction. IsoelectricPoint, PK1 and PK2 are
        /// not parameters and remain null here.
        /// </summary>
        public AminoAcid(
            string name, 
            ChemicalFormula residueChemicalFormula, 
            string threeLetterCode,
            char oneLetterCode,
            double? monoisotopicMass,
            double? averageMass,
            bool standardGeneticCode)
        {
            this.Name = name;
            this.ResidueChemicalFormula = residueChemicalFormula;
            this.ThreeLetterCode = threeLetterCode;
            this.OneLetterCode = oneLetterCode;
            this.MonoisotopicMass = monoisotopicMass;
            this.AverageMass = averageMass;
            this.Standard = standardGeneticCode;
        }
        #endregion

        /// <summary>
        /// Set only by the constructor from standardGeneticCode, and the private setter keeps it
        /// fixed afterwards.
        /// </summary>
        public bool Standard { get; private set; }

        /// <summary>
        /// Adds one H2O to the object returned by copy(), not to ResidueChemicalFormula itself. A
        /// null ResidueChemicalFormula makes every read of this and the two properties below throw
        /// NullReferenceException.
        /// </summary>
        public ChemicalFormula PolyPeptideChemicalFormula
        {
            get
            {
                var res = this.ResidueChemicalFormula.copy();
                res.add("H2O");
                return res;
            }
            // The private setter only throws NotImplementedException, so the value comes from the
            // getter alone and any assignment inside the class fails at run time.
            private set
            {
                throw new NotImplementedException("cannot set PolyPeptideElementSumFormula");
            }
        }

        /// <summary>
        /// Returns the result of ResidueChemicalFormula.copy() as is; unlike the other two computed
        /// formulas, no atoms are added or removed.
        /// </summary>
        public ChemicalFormula PolyPeptideResidueChemicalFormula
        {
            get
            {
                var res = this.ResidueChemicalFormula.copy();
                return res;
            }
            private set
            {
                throw new NotImplementedException("cannot set PolyPeptideElementSumFormula");
            }
        }

        /// <summary>
        /// Subtracts C2H2NO, the backbone atoms of a residue, leaving the side chain; for glycine,
        /// whose residue is C2H3NO, the result is a single H.
        /// </summary>
        public ChemicalFormula PolyPeptideSideChainChemicalFormula
        {
            get
            {
                var res = this.ResidueChemicalFormula.copy();
                res.remove("C2H2NO");
                return res;
            }
            private set
            {
                throw new NotImplementedException("cannot set PolyPeptideElementSumFormula");
            }
        }
    }


}
