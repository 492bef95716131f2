/*
 * Builds protein groups for protein-level FDR, like ProteinFDR, but takes each decoy precursor's
 * protein candidates from its own ProteinGrouping instead of digesting decoy proteins. Target
 * precursors are first converted by TransformProteinObjects.doTransform into groups keyed by PGID
 * and into the protVersionToPrecursorList map. For every decoy precursor in each super run, each
 * candidate group either exists already, in which case each member gets a decoy under its target
 * protein via addDecoy, or is created with createNewPG. All groups in the PGID map are returned.
 */
using SearchEngine_TransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using Digestion;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngineProcessLayer.Pipeline.PreProcesses.ExperimentPreProcesses;
using SearchEngineProcessLayer.ProteinGrouping;
using ProteomicsTransferObjects;
using ProteomicsTools.TransferObjects.Interfaces;
using ProteomicsTools.TransferObjects;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    public class  ProteinFDR_V2 : AProteinFDR
    {

        public override string getName()
        {
            return "Protein FDR V2...";
        }

        protected override List<AProteinGroup> transformProteinStructures(ref Experiment exp, List<Precursor> targetPrecursors, List<Precursor> decoyPrecursors, List<Fasta> fastas, List<DigestOptions> digestOptions)
        {

            MessageLoggerNS.MessageLogger.getInstance().logLine("PERFORMING PROTEIN FDR V2", MessageLoggerNS.ErrorLevel.ALERT, MessageLoggerNS.MessageType.ALERT, null, exp.getChannel());
            
            Dictionary<string, ProteinGroup> hashToPG = new Dictionary<string, ProteinGroup>();

            SearchEngineProcessLayer.ProteinGrouping.TransformProteinObjects.doTransform(targetPrecursors, out hashToPG, out protVersionToPrecursorList);


            foreach (SuperRun sr in exp)
            {
                Precursor[] precursors= sr.getPrecursors();
  
                // Keeps the run's precursors that also appear in decoyPrecursors.
                List<Precursor> decoymappers = precursors.Where(x => decoyPrecursors.Contains(x)).ToList();

                

                foreach (Precursor dm in decoymappers)
                {

                    // Each inner list is one candidate protein group for this precursor.
                    List<List<IProtein>> tets = dm.ProteinGrouping;


                    foreach (List<IProtein> prots in tets)
                    {

                        // Sorting by InferenceId makes the PGID independent of the order proteins
                        // were listed in.
                        string PGID = SearchEngine_TransferObjects.CachingObjects.ProteinGroup.getPGID(prots.OrderBy(x => x.InferenceId).ToList());

                        if (hashToPG.ContainsKey(PGID))
                        {

                            foreach (IProtein prot in prots)
                            {

                                // Matches both Protein and Decoy keys with this InferenceId.
                                var correctProts = protVersionToPrecursorList.Keys.Where(x => x.InferenceId == prot.InferenceId).ToList();

                                if (correctProts.Count == 0)
                                {
                                    // A protein with no key is reported on the console and
                                    // skipped.
                                    Console.WriteLine("impossible");
                                    continue;
                                }

                                var finalProts = correctProts.Where(x => x is Protein).ToList();

                                if (finalProts.Count == 1)
                                {
                                    // Exactly one target Protein: the decoy takes the candidate's
                                    // sequence, which requires the candidate to be a
                                    // FASTAFileProteinEntry.
                                    Decoy decoy = ((Protein)finalProts[0]).addDecoy(((FASTAFileProteinEntry)prot).Sequence);
                                    addDecoy(decoy, dm);
                                }
                                else if (finalProts.Count == 0)
                                {
                                    // Only Decoy keys matched, so the first one's target receives
                                    // the new decoy.
                                    Decoy decoy = ((Decoy)correctProts[0]).Target.addDecoy(((FASTAFileProteinEntry)prot).Sequence);
                                    addDecoy(decoy, dm);
                                }
                                else {

                                    // Several target Proteins with one InferenceId are only
                                    // reported, and no decoy is added.
                                    Console.WriteLine("impossible");

                                }


                            }

                        }
                        else {

                            // Unlike ProteinFDR, the new group is given the current super run.
                            ProteinGroup PG = createNewPG(dm, PGID, prots.Cast<IInferenceGroupingObject>().ToList(), sr);
                            hashToPG.Add(PGID, PG);

                        }

                    }
                    
                }



            }

            return hashToPG.Values.Cast<AProteinGroup>().ToList();
        }


    }
}
