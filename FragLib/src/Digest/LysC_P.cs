using System;
using FragLib.Digest.Modifications;

namespace FragLib.Digest
{
    /// <summary>
    /// Cleaves after K even when P follows. LysC derives from this class and adds the proline rule.
    /// </summary>
    public class LysC_P : AbstractEnzyme
    {
        public LysC_P() : base("LysC/P", "Cleaves after K also if a Proline is present") { }

        /// <summary>
        /// Lets subclasses such as LysC give their own name and description while reusing the
        /// K-based rules.
        /// </summary>
        protected LysC_P(string name, string shortDesc) : base(name, shortDesc) { }

        /// <summary>
        /// Returns the next K at or after lastI, case-insensitive, or -1 when there is none.
        /// </summary>
        protected override int indexOfNextCleavageSite(string sequence, int lastI)
        {
            return sequence.IndexOf("K", lastI, StringComparison.InvariantCultureIgnoreCase); ;
        }

        /// <summary>
        /// Both termini count as sites; inside the sequence only K or k just before the cut
        /// qualifies.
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
            switch (curr)
            {
                case 'K':
                case 'k':
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The peptide end is specific when its last residue is K, in either case.
        /// </summary>
        protected override bool isPeptideEndCleavageSpecific(string peptide, string proteinSeq)
        {
            return peptide.EndsWith("K", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// With no proline rule, any residue may open a peptide.
        /// </summary>
        protected override bool isPeptideStartCleavageSpecific(string peptide, string proteinSeq)
        {
            return true;
        }
    }
}
