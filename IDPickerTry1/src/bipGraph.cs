using System.Collections.Generic;
using System.Linq;
using ProteomicsTools.TransferObjects.Interfaces;

namespace IDPickerTry1
{
    /// <summary>
    /// Protein grouping on the bipartite graph of peptides and the proteins that contain them.
    /// Proteins of one inference id are one node; nodes with the same peptides form a group;
    /// groups whose peptides all belong to another group with more peptides are dropped; of the
    /// rest, the fewest groups that explain every peptide are kept (greedily, the group explaining
    /// most peptides not yet explained first). Each peptide is then assigned the kept groups that
    /// contain it: one group each with groupOfGroups, otherwise one group holding their proteins.
    /// </summary>
    public class bipGraph
    {
        private readonly List<List<IInferenceGroupingObject>>[] reducedProteinList;

        /// <summary>
        /// peptideProteins[i] holds the proteins that contain peptide i.
        /// </summary>
        public bipGraph(List<IInferenceGroupingObject>[] peptideProteins, bool groupOfGroups)
        {
            // nodes: the proteins and the peptides of each inference id
            Dictionary<string, int> nodeIndex = new Dictionary<string, int>();
            List<List<IInferenceGroupingObject>> nodeProteins = new List<List<IInferenceGroupingObject>>();
            List<SortedSet<int>> nodePeptides = new List<SortedSet<int>>();
            for (int peptide = 0; peptide < peptideProteins.Length; peptide++)
            {
                foreach (IInferenceGroupingObject protein in peptideProteins[peptide])
                {
                    int node;
                    if (!nodeIndex.TryGetValue(protein.InferenceId, out node))
                    {
                        node = nodeProteins.Count;
                        nodeIndex.Add(protein.InferenceId, node);
                        nodeProteins.Add(new List<IInferenceGroupingObject>());
                        nodePeptides.Add(new SortedSet<int>());
                    }
                    if (!nodeProteins[node].Contains(protein))
                    {
                        nodeProteins[node].Add(protein);
                    }
                    nodePeptides[node].Add(peptide);
                }
            }

            // groups: the nodes with the same peptides
            Dictionary<string, int> groupIndex = new Dictionary<string, int>();
            List<List<IInferenceGroupingObject>> groupProteins = new List<List<IInferenceGroupingObject>>();
            List<SortedSet<int>> groupPeptides = new List<SortedSet<int>>();
            for (int node = 0; node < nodeProteins.Count; node++)
            {
                string key = string.Join(",", nodePeptides[node]);
                int group;
                if (!groupIndex.TryGetValue(key, out group))
                {
                    group = groupProteins.Count;
                    groupIndex.Add(key, group);
                    groupProteins.Add(new List<IInferenceGroupingObject>());
                    groupPeptides.Add(nodePeptides[node]);
                }
                groupProteins[group].AddRange(nodeProteins[node]);
            }

            List<int>[] groupsOfPeptide = new List<int>[peptideProteins.Length];
            for (int peptide = 0; peptide < groupsOfPeptide.Length; peptide++)
            {
                groupsOfPeptide[peptide] = new List<int>();
            }
            for (int group = 0; group < groupPeptides.Count; group++)
            {
                foreach (int peptide in groupPeptides[group])
                {
                    groupsOfPeptide[peptide].Add(group);
                }
            }

            // subsumed groups: a group holding all their peptides and more contains their first
            bool[] subsumed = new bool[groupPeptides.Count];
            for (int group = 0; group < groupPeptides.Count; group++)
            {
                subsumed[group] = groupsOfPeptide[groupPeptides[group].Min].Any(other =>
                    groupPeptides[other].Count > groupPeptides[group].Count && groupPeptides[group].IsSubsetOf(groupPeptides[other]));
            }

            // minimal set
            int[] unexplained = groupPeptides.Select(peptides => peptides.Count).ToArray();
            bool[] explained = new bool[peptideProteins.Length];
            List<int> kept = new List<int>();
            while (true)
            {
                int best = -1;
                for (int group = 0; group < unexplained.Length; group++)
                {
                    if (!subsumed[group] && unexplained[group] > 0 && (best < 0 || unexplained[group] > unexplained[best]))
                    {
                        best = group;
                    }
                }
                if (best < 0)
                {
                    break;
                }
                kept.Add(best);
                foreach (int peptide in groupPeptides[best].Where(p => !explained[p]).ToList())
                {
                    explained[peptide] = true;
                    foreach (int group in groupsOfPeptide[peptide])
                    {
                        unexplained[group]--;
                    }
                }
            }

            int[] keptRank = Enumerable.Repeat(-1, groupPeptides.Count).ToArray();
            for (int rank = 0; rank < kept.Count; rank++)
            {
                keptRank[kept[rank]] = rank;
            }
            reducedProteinList = new List<List<IInferenceGroupingObject>>[peptideProteins.Length];
            for (int peptide = 0; peptide < reducedProteinList.Length; peptide++)
            {
                List<List<IInferenceGroupingObject>> groups = groupsOfPeptide[peptide].Where(group => keptRank[group] >= 0)
                    .OrderBy(group => keptRank[group]).Select(group => groupProteins[group]).ToList();
                if (!groupOfGroups && groups.Count > 1)
                {
                    groups = new List<List<IInferenceGroupingObject>> { groups.SelectMany(proteins => proteins).ToList() };
                }
                reducedProteinList[peptide] = groups;
            }
        }

        /// <summary>
        /// Entry i holds the protein groups assigned to peptide i; empty when no protein contains
        /// it.
        /// </summary>
        public List<List<IInferenceGroupingObject>>[] getReducedProteinList()
        {
            return reducedProteinList;
        }
    }
}
