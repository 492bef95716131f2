using System;
using System.Collections.Generic;

namespace SSRCalc
{
    /// <summary>
    /// Predicts a peptide's retention in reversed-phase chromatography from its sequence: the
    /// sequence-specific hydrophobicity index (sum of the residues' retention coefficients, the
    /// first three N-terminal residues weighted again by 0.42, 0.22 and 0.05, corrected for short
    /// and long peptides and flattened above 38), or the same mapped onto the iRT scale.
    /// </summary>
    public class SSRCalculator
    {
        /// <summary>
        /// Retention coefficients of the residues; letters not listed (unknown or modified
        /// residues) count 0.
        /// </summary>
        private static readonly Dictionary<char, double> RC = new Dictionary<char, double>
        {
            { 'W', 11.0 }, { 'F', 10.5 }, { 'L', 9.6 }, { 'I', 8.4 }, { 'M', 5.8 }, { 'V', 5.0 },
            { 'Y', 4.0 }, { 'A', 0.8 }, { 'T', 0.4 }, { 'P', 0.2 }, { 'E', 0.0 }, { 'D', -0.5 },
            { 'C', -0.8 }, { 'S', -0.8 }, { 'Q', -0.9 }, { 'G', -0.9 }, { 'N', -1.2 }, { 'R', -1.3 },
            { 'H', -1.3 }, { 'K', -1.9 }
        };

        private static readonly double[] NTERMINAL_WEIGHTS = { 0.42, 0.22, 0.05 };

        /// <summary>
        /// The line that maps the hydrophobicity index onto the iRT scale.
        /// </summary>
        private const double IRT_SLOPE = 3.0;
        private const double IRT_INTERCEPT = -64.6;

        /// <param name="sequence">The stripped sequence, one letter per residue.</param>
        /// <param name="iRT">True for the prediction on the iRT scale.</param>
        public double calcRT(string sequence, bool iRT)
        {
            if (string.IsNullOrEmpty(sequence))
            {
                throw new ArgumentException("No sequence given.");
            }
            string seq = sequence.ToUpperInvariant();
            double h = 0;
            foreach (char residue in seq)
            {
                h += coefficient(residue);
            }
            for (int i = 0; i < NTERMINAL_WEIGHTS.Length && i < seq.Length; i++)
            {
                h += NTERMINAL_WEIGHTS[i] * coefficient(seq[i]);
            }
            int n = seq.Length;
            if (n < 10)
            {
                h *= 1 - 0.027 * (10 - n);
            }
            else if (n > 20)
            {
                h *= 1 - 0.014 * (n - 20);
            }
            if (h >= 38)
            {
                h -= 0.3 * (h - 38);
            }
            return iRT ? IRT_SLOPE * h + IRT_INTERCEPT : h;
        }

        private static double coefficient(char residue)
        {
            double rc;
            return RC.TryGetValue(residue, out rc) ? rc : 0;
        }
    }
}
