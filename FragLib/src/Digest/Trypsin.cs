/*
 * Finds trypsin cut positions in a protein sequence: a cut follows K or R unless the next residue
 * is P. It keeps the TrypsinP base and overrides its site search, its site test and its
 * peptide-start test to add this proline rule.
 */
using System;

namespace FragLib.Digest
{
    public class Trypsin : TrypsinP
    {
        public Trypsin() : base("Trypsin", "Cleaves after K or R, but not before P")
        {
        }

        /// <summary>
        /// Takes the nearer of the next R and the next K that are not followed by P. When only one
        /// exists, Math.Max picks it over the other's -1, and -1 means neither exists. Example: in
        /// AKPR from 0, the K at 1 is skipped and R gives 3.
        /// </summary>
        protected override int indexOfNextCleavageSite(string sequence, int lastI)
        {
            int indR = indexOfNextNoP(sequence, "R", lastI);
            int indK = indexOfNextNoP(sequence, "K", lastI);
            if (indR >= 0 && indK >= 0)
            {
                return Math.Min(indR, indK);
            }
            else
            {
                return Math.Max(indR, indK);
            }
        }

        protected override bool isCleavageSite(int indexAfterCleave, string sequence)
        {
            if (sequence == null || indexAfterCleave < 0 || indexAfterCleave > sequence.Length)
            {
                return false;
            }

            // An index of 0 or of the full length marks a sequence end, which always counts as a
            // site.
            if (indexAfterCleave == 0 || indexAfterCleave == sequence.Length)
            {
                return true;
            }

            switch (sequence[indexAfterCleave - 1])
            {
                case 'R':
                case 'K':
                case 'r':
                case 'k':
                    switch (sequence[indexAfterCleave])
                    {
                        case 'P':
                        case 'p':
                            return false;
                    }
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the first index of aa at or after lastI whose next character is not an uppercase
        /// P. A match in the last position counts, since nothing follows it.
        /// </summary>
        private int indexOfNextNoP(string sequence, string aa, int lastI)
        {
            int ind = sequence.IndexOf(aa, lastI);

            for (; ind >= 0; ind = sequence.IndexOf(aa, ind + 1))
            {
                if (ind + 1 >= sequence.Length || !sequence[ind + 1].Equals('P'))
                {
                    break;
                }
            }
            return ind;
        }

        protected override bool isPeptideStartCleavageSpecific(string peptide, string proteinSeq)
        {
            // A peptide starting with P cannot follow a cut, because K or R before P is never
            // cleaved, unless it opens the protein.
            return !peptide.StartsWith("P", StringComparison.InvariantCultureIgnoreCase)
                || (proteinSeq != null && proteinSeq.StartsWith(peptide, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
