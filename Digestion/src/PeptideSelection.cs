using System.Collections.Generic;
using ProteomicsTools.TransferObjects.Digest;

namespace Digestion
{
    /// <summary>
    /// A set of peptide sequences that stretches of protein sequences are looked up in without
    /// cutting them out. The lookups may run on several threads at once.
    /// </summary>
    internal class PeptideSelection
    {
        private readonly string[] sequences;
        private readonly DJB2 hash = new DJB2();
        private readonly Dictionary<long, List<int>> indicesByHash = new Dictionary<long, List<int>>();

        internal PeptideSelection(string[] sequences)
        {
            this.sequences = sequences;
            for (int i = 0; i < sequences.Length; i++)
            {
                if (string.IsNullOrEmpty(sequences[i]))
                {
                    continue;
                }
                long key = hash.computeHash(sequences[i]);
                List<int> indices;
                if (!indicesByHash.TryGetValue(key, out indices))
                {
                    indices = new List<int>(1);
                    indicesByHash[key] = indices;
                }
                indices.Add(i);
            }
        }

        /// <summary>
        /// The indices of the selected sequences equal to proteinSequence[offset, offset + length),
        /// or null when there is none.
        /// </summary>
        internal List<int> find(string proteinSequence, int offset, int length)
        {
            List<int> candidates;
            if (!indicesByHash.TryGetValue(hash.computeHash(proteinSequence, offset, length), out candidates))
            {
                return null;
            }
            List<int> found = null;
            foreach (int index in candidates)
            {
                string candidate = sequences[index];
                if (candidate.Length == length && string.CompareOrdinal(proteinSequence, offset, candidate, 0, length) == 0)
                {
                    if (found == null)
                    {
                        found = new List<int>(1);
                    }
                    found.Add(index);
                }
            }
            return found;
        }
    }
}
