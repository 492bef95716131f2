/*
 * Builds the protein groups used for protein-level FDR and ties decoy precursors to them. Target
 * precursors are first turned into protein groups and the protVersionToPrecursorList map by
 * TransformProteinObjects.doTransform. For each super run, the decoy precursors are matched to the
 * run's decoy FASTA proteins by digestion. Each is attached, through addDecoy, to the target
 * Protein with the same InferenceId. Precursors whose decoy proteins have no target counterpart go
 * through a second protein inference against the supplied fastas. They either extend an existing
 * group with decoys or start a new group via createNewPG.
 */
using SearchEngine_TransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using SearchEngineProcessLayer.ProteinGrouping;
using SearchEngine_TransferObjects.CachingObjects;
using ProteomicsTransferObjects;
using Digestion;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Interfaces;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses {
    public class ProteinFDR : AProteinFDR {

        public override string getName()
        {
            return "Protein FDR..";
        }

        protected override List<AProteinGroup> transformProteinStructures(ref Experiment exp, List<Precursor> targetPrecursors, List<Precursor> decoyPrecursors, List<Fasta> fastas, List<DigestOptions> digestOptions)
        {
            MessageLoggerNS.MessageLogger.getInstance().logLine("PERFORMING PROTEIN FDR V1", MessageLoggerNS.ErrorLevel.ALERT, MessageLoggerNS.MessageType.ALERT, null, exp.getChannel());
          
            // Decoy precursors with at least one decoy protein that has no target Protein of the
            // same InferenceId; each precursor is kept once.
            List<Precursor> unassignedPrecursors = new List<Precursor>();
            // doTransform's out argument replaces this instance before it is used.
            Dictionary<string, ProteinGroup> hashToPG = new Dictionary<string, ProteinGroup>();

            TransformProteinObjects.doTransform(targetPrecursors, out hashToPG, out protVersionToPrecursorList);

            foreach (SuperRun sr in exp)
            {
                Precursor[] precursorizer = sr.getPrecursors();
  
                // Keeps the run's precursors that also appear in decoyPrecursors; Contains scans
                // that list once per precursor.
                List<Precursor> decoyMapperPrecursors = precursorizer.Where(x => decoyPrecursors.Contains(x)).ToList();

                Dictionary<string, List<Precursor>> decoyMapperPeptideHash = new Dictionary<string, List<Precursor>>();

                foreach (var val in decoyMapperPrecursors)
                {
                    List<Precursor> tmp;
                    // Several precursors with the same stripped sequence share one entry, so each
                    // peptide is digested and looked up once.
                    if (!decoyMapperPeptideHash.TryGetValue(val.StrippedSequence, out tmp))
                    {
                        tmp = new List<Precursor>();
                        decoyMapperPeptideHash.Add(val.StrippedSequence, tmp);
                    }
                    tmp.Add(val);
                }

                //Digest the decoy proteins for the decoymapper peptides

                var analysis = (SearchEngineProcessLayer.Settings.SearchEngineAnalysisSettings)(object)sr.mainSearchAnalysisProfile;
                // Built from this run's analysis settings, not from the digestOptions parameter.
                var options = new DigestOptions(analysis.getEnzymeList(), analysis.getDigestionMode(), analysis.getMissedCleavages(), analysis.getMinLength(), analysis.getMaxLength(), analysis.getToggleMethionine());

                List<IProtein> decoyMapperOriginalProteins = sr.mainSearchFasta.Proteins.Where(x => x.IsDecoy).ToList();

                // Peptides are passed in sorted order. Results are later read by a peptide's
                // position in that same order, so both sorts must agree.
                var decoyMapperPeptideSet = new SelectionBasedExtraction(decoyMapperOriginalProteins, decoyMapperPeptideHash.Keys.OrderBy(x=>x).ToArray(), options);
                decoyMapperPeptideSet.digest();

                foreach (Precursor pre in decoyMapperPrecursors)
                {

                    // Re-sorts the keys to find the position. For example, keys "PEPK" and "AAK"
                    // sort to ["AAK", "PEPK"], so "PEPK" reads entry 1 of the peptide-protein map.
                    int index = decoyMapperPeptideHash.Keys.OrderBy(x => x).ToList().IndexOf(pre.StrippedSequence);

                    var proteins = decoyMapperPeptideSet.getPeptideProteinMap()[index];

                    foreach (IProtein prot in proteins)
                    {

                        // Finds target Protein keys with this decoy protein's InferenceId; at most
                        // one is expected.
                        var protGpList = protVersionToPrecursorList.Keys.Where(x => x is Protein).Where(x => ((Protein)x).InferenceId == prot.InferenceId).ToList();

                        if (protGpList.Count == 1)
                        {
                            // The decoy keeps the decoy protein's sequence and is hung under the
                            // matched target protein.
                            Decoy decoy = ((Protein)protGpList[0]).addDecoy(prot.Sequence);
                            addDecoy(decoy, pre);
                        }
                        else if (protGpList.Count == 0)
                        {
                            // A precursor hitting several unmapped decoy proteins is added once
                            // only, so it appears here at most once.
                            if (!unassignedPrecursors.Contains(pre))
                                unassignedPrecursors.Add(pre);
                        }
                        else
                        {
                            // More than one match is only reported on the console, and the
                            // precursor gets no decoy for this protein.
                            Console.WriteLine("impossible!!!!!");
                        }

                    }

                }

            }

            //do protein grouping on the decoys that cannot be mapped onto the target structure

            Dictionary<string, List<Precursor>> unreachedPeptideHash = new Dictionary<string, List <Precursor>>();

            // Regroups the unassigned precursors by stripped sequence so each peptide enters
            // inference once.
            foreach (var val in unassignedPrecursors)
            {
                List<Precursor> tmp;

                if (!unreachedPeptideHash.TryGetValue(val.StrippedSequence, out tmp))
                {
                    tmp = new List<Precursor>();
                    unreachedPeptideHash.Add(val.StrippedSequence, tmp);
                }

                tmp.Add(val);
            }

            // Inference runs on the sorted sequences against the method's fastas and digestOptions
            // rather than the per-run settings.
            var list = PerformProteinInference.DoProteinInference(unreachedPeptideHash.Keys.OrderBy(x => x).ToArray(), fastas, digestOptions, false);

            List<List<IInferenceGroupingObject>>[] reducedProteinList = list.reducedProteinList;

            foreach (Precursor pre in unassignedPrecursors)
            {

                // Same sorted-position lookup as for the digestion map, now into the reduced
                // protein list.
                List<List<IInferenceGroupingObject>> proteins = reducedProteinList[unreachedPeptideHash.Keys.OrderBy(x => x).ToList().IndexOf(pre.StrippedSequence)];

                foreach (List<IInferenceGroupingObject> proteinGroupingList in proteins)
                {

                    // Members are sorted by InferenceId so the same set of proteins always yields
                    // the same PGID, whatever order inference returns them in.
                    string PGID = ProteinGroup.getPGID(proteinGroupingList.OrderBy(x => x.InferenceId).ToList());


                    if (hashToPG.ContainsKey(PGID))
                    {

                        foreach (IInferenceGroupingObject prot in proteinGroupingList)
                        {

                            // Needs at least one Decoy key whose target has this InferenceId; the
                            // first one's target receives the new decoy, and an empty match list
                            // makes the index throw.
                            var ourProts = protVersionToPrecursorList.Keys.Where(x => x is Decoy).Where(x => ((Decoy)x).Target.InferenceId == prot.InferenceId).ToList();

                            Decoy decoy = ((Decoy)ourProts[0]).Target.addDecoy(((FASTAFileProteinEntry)prot).Sequence);
                            addDecoy(decoy, pre);

                        }

                    }
                    else {

                        // A group seen for the first time is created from this precursor alone,
                        // with no super run passed.
                        ProteinGroup PG = createNewPG(pre, PGID, proteinGroupingList, null);
                        hashToPG.Add(PGID, PG);

                    }

                }

            }


            // Includes groups from the target transform and those created here for unmapped
            // decoys.
            return hashToPG.Values.Cast<AProteinGroup>().ToList();

        }


    }
}
