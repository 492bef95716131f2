/*
 * Finds cut positions for trypsin with no proline rule: every K or R ends a peptide. Trypsin
 * derives from it and tightens each rule.
 */
using System;

namespace FragLib.Digest
{
    public class TrypsinP : AbstractEnzyme
    {
        public TrypsinP() : base("TrypsinP", "Cleaves after K or R")
        {
        }

        /// <summary>
        /// Lets a subclass such as Trypsin pass its own name and description.
        /// </summary>
        protected TrypsinP(string name, string shortDesc) : base(name, shortDesc)
        {
        }

        /// <summary>
        /// Scans one character at a time for an uppercase K or R and returns that residue's own
        /// index, or -1.
        /// </summary>
        protected override int indexOfNextCleavageSite(string sequence, int lastI)
        {
            for (int i = lastI; i < sequence.Length; i++)
            {
                if (sequence[i] == 'K' || sequence[i] == 'R')
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// indexAfterCleave is the position just after the cut. An out-of-range index or a null
        /// sequence gives false, and the two sequence ends give true.
        /// </summary>
        protected override bool isCleavageSite(int indexAfterCleave, string sequence)
        {
            if (sequence == null || indexAfterCleave < 0 || indexAfterCleave > sequence.Length)
            {
                return false;
            }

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
                    return true;

                default:
                    return false;
            }
        }

        protected override bool isPeptideEndCleavageSpecific(string peptide, string proteinSeq)
        {
            return peptide.EndsWith("K", StringComparison.InvariantCultureIgnoreCase)
                || peptide.EndsWith("R", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Every peptide start is accepted here, because this enzyme cuts even before P.
        /// </summary>
        protected override bool isPeptideStartCleavageSpecific(string peptide, string proteinSeq)
        {
            return true;
        }
    }
}
