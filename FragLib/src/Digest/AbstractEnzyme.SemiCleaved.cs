using System.Collections.Generic;
using FragLib.TransferObjects;

namespace FragLib.Digest
{
    /// <summary>
    /// The semi-specific digest: peptides that need only one end at a cleavage site.
    /// </summary>
    public abstract partial class AbstractEnzyme
    {
        /// <summary>
        /// Cuts the sequence into its fully cleaved pieces with up to MaxMissedCleavageSites
        /// missed sites, and adds every piece together with all its prefixes (the start is a
        /// cleavage site) and all its suffixes (the end is one). Each stretch of the sequence is
        /// added once; the length and mass filters of the options apply as in the other digests.
        /// </summary>
        private HashSet<Peptide> doDigestWithSemiCleaved(string sequence, DigestOptions options)
        {
            Dictionary<Peptide, Peptide> peptides = new Dictionary<Peptide, Peptide>();

            // Starts of the fully cleaved pieces, then the sequence end. A site on the last
            // residue adds no border, because the sequence ends there anyway.
            List<int> borders = new List<int>() { 0 };
            int lastI = 0;
            int nextI = indexOfNextCleavageSite(sequence, lastI);
            while (nextI >= lastI && nextI < sequence.Length - 1)
            {
                borders.Add(nextI + 1);
                lastI = nextI + 1;
                nextI = indexOfNextCleavageSite(sequence, lastI);
            }
            borders.Add(sequence.Length);

            HashSet<long> added = new HashSet<long>();
            for (int i = 0; i < borders.Count - 1; i++)
            {
                for (int j = i + 1; j < borders.Count && j - i - 1 <= options.MaxMissedCleavageSites; j++)
                {
                    int start = borders[i];
                    int end = borders[j];
                    for (int len = 1; len <= end - start; len++)
                    {
                        addSemiCleaved(ref peptides, added, options, sequence, start, len);
                        addSemiCleaved(ref peptides, added, options, sequence, end - len, len);
                    }
                }
            }
            return new HashSet<Peptide>(peptides.Keys);
        }

        private void addSemiCleaved(ref Dictionary<Peptide, Peptide> peptides, HashSet<long> added, DigestOptions options, string sequence, int start, int len)
        {
            if (options.isPeptideLengthOk(len) && added.Add(((long)start << 32) | (uint)len))
            {
                addPeptidesIfOkWithLengthCheck(ref peptides, options, sequence.Substring(start, len), start == 0, start + len == sequence.Length);
            }
        }
    }
}
