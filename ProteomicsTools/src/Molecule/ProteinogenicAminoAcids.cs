using System.Collections.Generic;

namespace ProteomicsTools.Molecule
{
    /// <summary>
    /// The twenty amino acids of the standard genetic code with their residue formulas (the free
    /// amino acid minus one water); masses are computed from the formulas.
    /// </summary>
    public static class ProteinogenicAminoAcids
    {
        public static readonly List<AminoAcid> proteinogenicAminoAcids = new List<AminoAcid>()
        {
            build("Alanine", "C3H5NO", "Ala", 'A'),
            build("Arginine", "C6H12N4O", "Arg", 'R'),
            build("Asparagine", "C4H6N2O2", "Asn", 'N'),
            build("Aspartic acid", "C4H5NO3", "Asp", 'D'),
            build("Cysteine", "C3H5NOS", "Cys", 'C'),
            build("Glutamic acid", "C5H7NO3", "Glu", 'E'),
            build("Glutamine", "C5H8N2O2", "Gln", 'Q'),
            build("Glycine", "C2H3NO", "Gly", 'G'),
            build("Histidine", "C6H7N3O", "His", 'H'),
            build("Isoleucine", "C6H11NO", "Ile", 'I'),
            build("Leucine", "C6H11NO", "Leu", 'L'),
            build("Lysine", "C6H12N2O", "Lys", 'K'),
            build("Methionine", "C5H9NOS", "Met", 'M'),
            build("Phenylalanine", "C9H9NO", "Phe", 'F'),
            build("Proline", "C5H7NO", "Pro", 'P'),
            build("Serine", "C3H5NO2", "Ser", 'S'),
            build("Threonine", "C4H7NO2", "Thr", 'T'),
            build("Tryptophan", "C11H10N2O", "Trp", 'W'),
            build("Tyrosine", "C9H9NO2", "Tyr", 'Y'),
            build("Valine", "C5H9NO", "Val", 'V')
        };

        private static AminoAcid build(string name, string residueFormula, string threeLetterCode, char oneLetterCode)
        {
            ChemicalFormula formula = new ChemicalFormula(residueFormula);
            return new AminoAcid(name, formula, threeLetterCode, oneLetterCode, formula.getMonoisotopicMass(), null, true);
        }

        /// <summary>
        /// The amino acid with this one-letter code, or null.
        /// </summary>
        public static AminoAcid getAminoAcid(char oneLetterCode)
        {
            foreach (AminoAcid aa in proteinogenicAminoAcids)
            {
                if (aa.OneLetterCode == oneLetterCode)
                {
                    return aa;
                }
            }
            return null;
        }

        public static List<string> getProteinogenicAminoAcidOneLetterSymbols()
        {
            List<string> symbols = new List<string>();
            foreach (AminoAcid aa in proteinogenicAminoAcids)
            {
                symbols.Add(aa.OneLetterCode.ToString());
            }
            return symbols;
        }

        /// <summary>
        /// A new map from one-letter code to monoisotopic residue mass on every call, so the caller
        /// may add to it.
        /// </summary>
        public static Dictionary<char, double> getAminoAcidMassMap()
        {
            Dictionary<char, double> map = new Dictionary<char, double>();
            foreach (AminoAcid aa in proteinogenicAminoAcids)
            {
                map[aa.OneLetterCode.Value] = aa.MonoisotopicMass.Value;
            }
            return map;
        }
    }
}
