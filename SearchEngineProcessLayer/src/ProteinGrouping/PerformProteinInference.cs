/*
 * Finds which FASTA proteins contain each stripped peptide sequence and groups them. Each FASTA is
 * digested with its own options and the per-sequence hits are appended into one array aligned with
 * the sequence array. MakeGroups then feeds these lists to a bipartite-graph reduction to get
 * protein groups per sequence. DoProteinInferenceAndFillInPrecursor sorts the dictionary keys,
 * runs inference and writes the groups and a proteotypic flag into every precursor of each
 * sequence.
 */
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Interfaces;
using Digestion;
using SearchEngine_TransferObjects.CachingObjects;
using System.Collections.Generic;
using System.Linq;

namespace SearchEngineProcessLayer.ProteinGrouping
{
    public class PerformProteinInference
    {

        /// <summary>
        /// Both arrays use the same index as the sequence array passed to inference.
        /// </summary>
        public class ProteinInferenceResults
        {
            public List<IProtein>[] digestedProteinList;
            public List<List<IInferenceGroupingObject>>[] reducedProteinList;

            public ProteinInferenceResults(List<IProtein>[] digestedProteinList,
                List<List<IInferenceGroupingObject>>[] reducedProteinList)
            {
                this.digestedProteinList = digestedProteinList;
                this.reducedProteinList = reducedProteinList;
            }
        }

        public static ProteinInferenceResults DoProteinInference(string[] strippedSeqTargets, List<Fasta> fastas,
            List<DigestOptions> digestOptions, bool useTargetsOnly)
        {
            // digestOptions is matched to fastas by index, so it needs at least fastas.Count
            // entries.
            var digestedProteinList = new List<IProtein>[strippedSeqTargets.Length];
            for (var i = 0; i < fastas.Count; i++)
            {
                List<IProtein> prots = new List<IProtein>();
                // True keeps only non-decoy proteins; false keeps only decoys.
                if (useTargetsOnly)
                {
                    prots = fastas[i].Proteins.Where(x => !x.IsDecoy).ToList();
                }
                else
                {
                    prots = fastas[i].Proteins.Where(x => x.IsDecoy).ToList();
                }
                digestedProteinList = DigestAndMerge(digestedProteinList, prots, strippedSeqTargets, digestOptions[i]);
            }
            return MakeGroups(digestedProteinList);
        }

        public static ProteinInferenceResults DoProteinInference(string[] strippedSeqTargetsAndDecoys,
            List<Fasta> fastas, List<DigestOptions> digestOptions)
        {
            // Uses every protein of each FASTA, decoys included.
            var digestedProteinList = new List<IProtein>[strippedSeqTargetsAndDecoys.Length];
            for (var i = 0; i < fastas.Count; i++)
            {
                List<IProtein> prots = fastas[i].Proteins.ToList();
                digestedProteinList = DigestAndMerge(digestedProteinList, prots, strippedSeqTargetsAndDecoys,
                    digestOptions[i]);
            }
            return MakeGroups(digestedProteinList);
        }

        public static void DoProteinInferenceAndFillInPrecursor(
            Dictionary<string, List<Precursor>> strippedSeqToPrecTargets, List<Fasta> fastas,
            List<DigestOptions> digestOptions, bool useTargetsAndDecoys = false)
        {
            // Sorting fixes the order so index i in the results maps back to strippedSeqs[i].
            var strippedSeqs = strippedSeqToPrecTargets.Keys.OrderBy(x => x).ToArray();

            // When useTargetsAndDecoys is false, the overload is called with true, so only target
            // proteins are searched.
            var pinfRes = useTargetsAndDecoys
                ? DoProteinInference(strippedSeqs, fastas, digestOptions)
                : DoProteinInference(strippedSeqs, fastas, digestOptions, true);

            var reducedProteinList = pinfRes.reducedProteinList;
            for (var i = 0; i < strippedSeqs.Length; i++)
            {
                //turn tupelList into proteinList
                var groupProtList = new List<List<IProtein>>();
                foreach (var inferenceGroup in reducedProteinList[i])
                {
                    var protList = new List<IProtein>();
                    foreach (var reducedProt in inferenceGroup)
                    {
                        // The cast requires every grouped object to be an IProtein.
                        protList.Add((IProtein) reducedProt);
                    }
                    groupProtList.Add(protList);
                }
                var digProtList = pinfRes.digestedProteinList[i];

                // Stops after two distinct ids, since only "exactly one" matters: ids A, A, B give
                // a count of 2, so not proteotypic.
                HashSet<string> inferenceIdHS = new HashSet<string>();
                foreach (var prot in digProtList)
                {
                    inferenceIdHS.Add(prot.InferenceId);
                    if (inferenceIdHS.Count > 1)
                    {
                        break;
                    }
                }

                foreach (var precTarget in strippedSeqToPrecTargets[strippedSeqs[i]])
                {
                    // Every precursor of this sequence gets the same list instance.
                    precTarget.ProteinGrouping = groupProtList;
                    // With no matching protein the existing IsProteotypic value is left untouched.
                    if (inferenceIdHS.Count > 0)
                    {
                        precTarget.Meta.IsProteotypic = (inferenceIdHS.Count == 1);
                    }
                }
            }
        }

        private static ProteinInferenceResults MakeGroups(List<IProtein>[] digestedProteinList)
        {
            // An empty sequence array returns empty results without building the graph.
            if (digestedProteinList.Length == 0)
            {
                return new ProteinInferenceResults(digestedProteinList,
                    new List<List<IInferenceGroupingObject>>[0]);
            }
            //turn proteins into proteinGroups
            List<IInferenceGroupingObject>[] digestedProteinList2 = new List<IInferenceGroupingObject>[digestedProteinList.Length];
            var i = 0;
            for (; i < digestedProteinList.Length; i++)
            {
                // With no FASTA files no merge has run, so every slot is still null until this
                // line.
                digestedProteinList[i] = digestedProteinList[i] ?? new List<IProtein>();
                digestedProteinList2[i] =
                    new List<IInferenceGroupingObject>(digestedProteinList[i]);
            }
            // The graph's behaviour depends on the global group-of-groups setting.
            IDPickerTry1.bipGraph inferenceComputation =
                new IDPickerTry1.bipGraph(digestedProteinList2,
                    SearchEngineProcessLayer.Settings.SearchEngineGlobalSettings.getInstance().getGroupOfGroups());

            return new ProteinInferenceResults(digestedProteinList, inferenceComputation.getReducedProteinList());
        }

        private static List<IProtein>[] DigestAndMerge(List<IProtein>[] digestedProteinList,
            List<IProtein> proteins, string[] strippedSequences, DigestOptions options)
        {
            // The returned peptide-protein map must be aligned with strippedSequences and at least
            // as long.
            var dig = new SelectionBasedExtraction(proteins, strippedSequences, options);

            dig.digest();

            var overallMap = mergeResults(digestedProteinList, dig.getPeptideProteinMap());

            return overallMap;
        }

        private static List<IProtein>[] mergeResults(List<IProtein>[] overallResults, List<IProtein>[] subResults)
        {
            for (var i = 0; i < overallResults.Length; i++)
            {
                if (overallResults[i] == null)
                {
                    overallResults[i] = new List<IProtein>();
                }

                // Fills the overall array in place and returns that same array.
                overallResults[i].AddRange(subResults[i]);
            }

            return overallResults;
        }
    }
}
