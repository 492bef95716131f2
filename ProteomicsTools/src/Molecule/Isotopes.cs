using System.Collections.Generic;

namespace ProteomicsTools.Molecule
{
    /// <summary>
    /// Table of the stable isotopes of the elements that occur in peptides, modifications and their
    /// adducts, with monoisotopic masses. Per element the isotopes are listed from the most to the
    /// least abundant, so the natural rank of an isotope is its place in that list (1 = most
    /// abundant). Unknown elements or isotopes give null.
    /// </summary>
    public class Isotopes
    {
        private static readonly Isotopes instance = new Isotopes();

        /// <summary>
        /// Symbol to its isotopes as (mass number, mass), most abundant first.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<short, double>[]> elements = new Dictionary<string, KeyValuePair<short, double>[]>();

        private Isotopes()
        {
            add("H", 1, 1.00782503207, 2, 2.0141017778);
            add("Li", 7, 7.01600455, 6, 6.015122795);
            add("B", 11, 11.0093054, 10, 10.0129370);
            add("C", 12, 12.0, 13, 13.0033548378);
            add("N", 14, 14.0030740048, 15, 15.0001088982);
            add("O", 16, 15.99491461956, 18, 17.9991610, 17, 16.99913170);
            add("F", 19, 18.99840322);
            add("Na", 23, 22.9897692809);
            add("Mg", 24, 23.985041700, 26, 25.982592929, 25, 24.98583692);
            add("Al", 27, 26.98153863);
            add("Si", 28, 27.9769265325, 29, 28.976494700, 30, 29.97377017);
            add("P", 31, 30.97376163);
            add("S", 32, 31.97207100, 34, 33.96786690, 33, 32.97145876, 36, 35.96708076);
            add("Cl", 35, 34.96885268, 37, 36.96590259);
            add("K", 39, 38.96370668, 41, 40.96182576, 40, 39.96399848);
            add("Ca", 40, 39.96259098, 44, 43.9554818, 42, 41.95861801, 48, 47.952534, 43, 42.9587666, 46, 45.9536926);
            add("Cr", 52, 51.9405075, 53, 52.9406494, 50, 49.9460442, 54, 53.9388804);
            add("Mn", 55, 54.9380451);
            add("Fe", 56, 55.9349375, 54, 53.9396105, 57, 56.9353940, 58, 57.9332756);
            add("Co", 59, 58.9331950);
            add("Ni", 58, 57.9353429, 60, 59.9307864, 62, 61.9283451, 61, 60.9310560, 64, 63.9279660);
            add("Cu", 63, 62.9295975, 65, 64.9277895);
            add("Zn", 64, 63.9291422, 66, 65.9260334, 68, 67.9248442, 67, 66.9271273, 70, 69.9253193);
            add("Se", 80, 79.9165213, 78, 77.9173091, 76, 75.9192136, 82, 81.9166994, 77, 76.9199140, 74, 73.9224764);
            add("Br", 79, 78.9183371, 81, 80.9162906);
            add("Mo", 98, 97.9054082, 96, 95.9046795, 95, 94.9058421, 92, 91.906811, 100, 99.907477, 97, 96.9060215, 94, 93.9050883);
            add("Ag", 107, 106.905097, 109, 108.904752);
            add("I", 127, 126.904473);
            add("Pt", 195, 194.9647911, 194, 193.9626803, 196, 195.9649515, 198, 197.967893, 192, 191.9610380, 190, 189.959932);
            add("Au", 197, 196.9665687);
            add("Hg", 202, 201.970643, 200, 199.968326, 199, 198.9682799, 201, 200.9703023, 198, 197.9667690, 204, 203.9734939, 196, 195.965833);
        }

        /// <summary>
        /// Takes pairs of mass number and mass, most abundant isotope first.
        /// </summary>
        private void add(string symbol, params double[] massNumberAndMass)
        {
            KeyValuePair<short, double>[] isotopes = new KeyValuePair<short, double>[massNumberAndMass.Length / 2];
            for (int i = 0; i < isotopes.Length; i++)
            {
                isotopes[i] = new KeyValuePair<short, double>((short)massNumberAndMass[2 * i], massNumberAndMass[2 * i + 1]);
            }
            elements[symbol] = isotopes;
        }

        public static Isotopes getInstance()
        {
            return instance;
        }

        public short? getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(string symbol)
        {
            KeyValuePair<short, double>[] isotopes;
            if (symbol != null && elements.TryGetValue(symbol, out isotopes))
            {
                return isotopes[0].Key;
            }
            return null;
        }

        public short? getMassNumberOfNaturallyMostAbundantIsotopeByAtomicSymbol(string symbol)
        {
            return getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(symbol);
        }

        /// <summary>
        /// 1 for the most abundant isotope, 2 for the next, and so on.
        /// </summary>
        public int? getNaturalIsotopeRankByMassNumberAndPrimaryIsotopeAtomicSymbol(short massNumber, string symbol)
        {
            KeyValuePair<short, double>[] isotopes;
            if (symbol != null && elements.TryGetValue(symbol, out isotopes))
            {
                for (int i = 0; i < isotopes.Length; i++)
                {
                    if (isotopes[i].Key == massNumber)
                    {
                        return i + 1;
                    }
                }
            }
            return null;
        }

        public double? getIsotopicMassByMassNumberAndPrimaryIsotopeAtomicSymbol(short massNumber, string symbol)
        {
            KeyValuePair<short, double>[] isotopes;
            if (symbol != null && elements.TryGetValue(symbol, out isotopes))
            {
                foreach (KeyValuePair<short, double> isotope in isotopes)
                {
                    if (isotope.Key == massNumber)
                    {
                        return isotope.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The rank is written as letters after the symbol, as in "Cx" or "Nx": none is the most
        /// abundant isotope, "x" the second, "y" the third and "z" the fourth.
        /// </summary>
        public short? getMassNumberByNaturalIsotopeRankandPrimaryIsotopeAtomicSymbol(string rank, string symbol)
        {
            KeyValuePair<short, double>[] isotopes;
            if (symbol == null || !elements.TryGetValue(symbol, out isotopes))
            {
                return null;
            }
            int index = 0;
            if (!string.IsNullOrEmpty(rank))
            {
                index = rank[0] - 'x' + 1;
            }
            if (index < 0 || index >= isotopes.Length)
            {
                return null;
            }
            return isotopes[index].Key;
        }
    }
}
