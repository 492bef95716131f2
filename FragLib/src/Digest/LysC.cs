using FragLib.Digest.Modifications;
using System;

namespace FragLib.Digest
{
    /// <summary>
    /// Same K rule as LysC_P, but a K followed by P is not a site.
    /// </summary>
    public class LysC : LysC_P
    {
        public LysC() : base("LysC", "Cleaves after K but not before P") { }

        protected override int indexOfNextCleavageSite(string sequence, int lastI)
        {
            // Uses indexOfNextNoP so that a K directly before P is skipped while searching.
            int index = indexOfNextNoP(sequence, "K", lastI);
            return index;
        }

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
            // Safe to read: the checks above make indexAfterCleave strictly less than
            // sequence.Length here.
            char next = sequence[indexAfterCleave];
            // For example, in "AKPR" the cut after K (index 2) is rejected because the next
            // residue is P, whereas in "AKR" it is accepted.
            switch (curr)
            {
                case 'K':
                case 'k':
                    // Okay so if next == P we return false and digest won't break at this specific position.
                    // Whereas if next != P we return true and this is a cleavage site.
                    switch (next)
                    {
                        case 'P':
                        case 'p':
                            break;
                        default:    
                            return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// A peptide starting with P cannot come from a LysC cut, because that cut would have
        /// followed a K before P; the protein's first peptide follows no cut. Its end check is
        /// inherited from LysC_P.
        /// </summary>
        protected override bool isPeptideStartCleavageSpecific(string peptide, string proteinSeq)
        {
            return base.isPeptideStartCleavageSpecific(peptide, proteinSeq)
                && (!peptide.StartsWith("P", StringComparison.InvariantCultureIgnoreCase)
                    || (proteinSeq != null && proteinSeq.StartsWith(peptide, StringComparison.InvariantCultureIgnoreCase)));
        }
    }
}
