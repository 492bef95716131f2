using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Interfaces;

namespace Digestion
{
    /// <summary>
    /// Finds, for given peptide sequences, the proteins whose digest yields them: the peptide to
    /// protein map that protein inference groups.
    /// </summary>
    public class SelectionBasedExtraction
    {
        private readonly List<IProtein> proteins;
        private readonly string[] peptideSequences;
        private readonly DigestOptions options;
        private List<IProtein>[] peptideProteinMap;

        public SelectionBasedExtraction(List<IProtein> proteins, string[] peptideSequences, DigestOptions options)
        {
            this.proteins = proteins;
            this.peptideSequences = peptideSequences;
            this.options = options;
        }

        /// <summary>
        /// Over all entries of the managed FASTA files.
        /// </summary>
        public SelectionBasedExtraction(List<ManagedFASTAFile> fastaFiles, string[] peptideSequences, DigestOptions options)
            : this(fastaFiles.SelectMany(f => f.Entries).ToList(), peptideSequences, options)
        {
        }

        /// <summary>
        /// Digests every protein and collects the proteins of each requested peptide.
        /// </summary>
        public void digest()
        {
            PeptideSelection selection = new PeptideSelection(peptideSequences);
            HashSet<int>[] hitsPerProtein = new HashSet<int>[proteins.Count];
            Parallel.For(0, proteins.Count, p =>
            {
                string sequence = proteins[p].Sequence;
                HashSet<int> hits = new HashSet<int>();
                DigestTask.forEachPeptide(sequence, options, (offset, length) =>
                {
                    List<int> found = selection.find(sequence, offset, length);
                    if (found != null)
                    {
                        hits.UnionWith(found);
                    }
                });
                hitsPerProtein[p] = hits;
            });

            List<IProtein>[] map = new List<IProtein>[peptideSequences.Length];
            for (int i = 0; i < map.Length; i++)
            {
                map[i] = new List<IProtein>();
            }
            for (int p = 0; p < proteins.Count; p++)
            {
                foreach (int index in hitsPerProtein[p])
                {
                    map[index].Add(proteins[p]);
                }
            }
            peptideProteinMap = map;
        }

        /// <summary>
        /// Entry i holds the proteins (in protein order, each once) that contain peptide i of the
        /// requested sequences under the digest options; empty when none does. Digests first if
        /// digest has not been called.
        /// </summary>
        public List<IProtein>[] getPeptideProteinMap()
        {
            if (peptideProteinMap == null)
            {
                digest();
            }
            return peptideProteinMap;
        }
    }
}
