using System;
using FragLib.Digest.Modifications;

namespace FragLib.Digest
{
    /// <summary>
    /// Enzyme model for cyanogen bromide: every M is a cleavage site, with no proline exception, so
    /// any peptide start counts as specific.
    /// </summary>
    public class CNBr : AbstractEnzyme
    {
        public CNBr() : base("CNBr", "Cyanogen Bromide, cleaves after M") { }

        /// <summary>
        /// Returns the index of the next M at or after lastI, or -1 when none is left; the match is
        /// case-insensitive.
        /// </summary>
        protected override int indexOfNextCleavageSite(string sequence, int lastI)
        {
            return sequence.IndexOf("M", lastI, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// indexAfterCleave is the position just after a cut, so the residue that decides the site
        /// is at indexAfterCleave - 1. Both protein termini count as sites.
        /// </summary>
        protected override bool isCleavageSite(int indexAfterCleave, string sequence)
        {
            // Must not be null, index must be 0 or bigger (we're at the start of the sequence: [X][--P--P--S--W--E--I--I--],
            // if Cleavage index is biffer than the sequence length then it means we went past the C-terminus (last char)
            // and no more cleavage sites were found.
            if (sequence == null || indexAfterCleave < 0 || indexAfterCleave > sequence.Length) return false;

            // we can simply omit the checks for the N- and C-terminus in the following switch, because of the following reasons:
            // cleavage index points to the next amino acid after the cleavage peptide.
            // So if the sequence is the C-terminus = long(EXAMPLE), then the cleavageindex = length(EXAMPLE) which leads to a StringIndexOutOfBound-Exception if we were not checking it here.
            // Likewise if the sequence is the N-terminus then the cleavageindex = 0 which would lead to the same expcetion...
            // Another case for checking is when the sequence has exactly 1 character, e.g. "M". In this case at the C-terminus the index = 1 = length, and hence we would get the exception...
            // So, to keep it simple and save us some additional cpu cycles we test for those cases before the switch.
            if (indexAfterCleave == 0 || indexAfterCleave == sequence.Length) return true; // no need for further tests ot continnue...

            // if we continue we are apparently in some valid range of the protein sequence (big or small enough).
            char curr = sequence[indexAfterCleave - 1];
            // Only M or m before the cut makes a site; any other residue returns false.
            switch (curr)
            {
                case 'M':
                case 'm':
                    return true;
            }

            return false;
        }

        protected override bool isPeptideEndCleavageSpecific(string peptide, string proteinSeq)
        {
            // The peptide end is specific only when its last residue is M, in either case.
            return peptide.EndsWith("M", StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// CNBr puts no rule on the residue after the cut, so every start is accepted.
        /// </summary>
        protected override bool isPeptideStartCleavageSpecific(string peptide, string proteinSeq)
        {
            return true;
        }
    }
}
