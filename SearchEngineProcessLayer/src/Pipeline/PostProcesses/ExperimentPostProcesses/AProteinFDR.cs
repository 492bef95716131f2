/*
 * Turns the precursors of every super run in an experiment into protein groups, scores them and
 * marks which precursors fall inside the protein FDR cutoff. A subclass builds the groups in
 * transformProteinStructures and fills protVersionToPrecursorList, mostly through createNewPG and
 * addDecoy. The base class then runs a fixed chain: scoring each protein version from its
 * precursors, letting each group pick versions, computing group q-values and flagging precursors.
 * Each step reads what the step before it wrote, so execute must keep this order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Digestion;
using PelbeRex.Stats;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngineProcessLayer.Settings;
using ProteomicsTools.TransferObjects;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    /// <summary>
    /// Adds transformation into protein structures, protein scoring and protein FDR steps to the query result.
    /// </summary>
    public abstract class AProteinFDR : AExperimentPostProcess
    {
        /// <summary>
        /// Maps each protein version, target or decoy, to the precursors that support it;
        /// calculateScores later scores every key from its list.
        /// </summary>
        protected Dictionary<AProtein, List<Precursor>> protVersionToPrecursorList = new Dictionary<AProtein, List<Precursor>>();

        /// <summary>
        /// Must return the groups whose Score, IsDecoy and QValue the later steps read, and must
        /// fill protVersionToPrecursorList before calculateScores runs.
        /// </summary>
        protected abstract List<AProteinGroup> transformProteinStructures(ref Experiment exp, List<Precursor> targetPrecursors, List<Precursor> decoyPrecursors, List<Fasta> fastas, List<DigestOptions> digestOptions);

        internal override void execute(ref Experiment exp)
        {
            Stopwatch sw = Stopwatch.StartNew();

            List<Precursor> targetPrecursors;
            List<Precursor> decoyPrecursors;
            List<Fasta> fastas;
            List<DigestOptions> digestOptions;
            getTargetAndDecoyPrecursors(exp, out targetPrecursors, out decoyPrecursors, out fastas, out digestOptions);

            List<AProteinGroup> proteinGroups = transformProteinStructures(ref exp, targetPrecursors, decoyPrecursors, fastas, digestOptions);

            calculateScores();

            pickVersions(proteinGroups);

            calculateProteinQValues(proteinGroups);

            removePrecursorsOutsideProteinFDR(ref exp, proteinGroups);

            sw.Stop();
            // Stored in seconds, measured over the whole chain from collecting precursors to
            // flagging them.
            exp.ExecutionTimeProteinFDR = sw.Elapsed.TotalSeconds;

            notifyAll(new ExperimentSummaryUpdatedMessage(exp, this));
        }

        protected virtual void getTargetAndDecoyPrecursors(Experiment exp, out List<Precursor> targetPrecursors, out List<Precursor> decoyPrecursors, out List<Fasta> fastas, out List<DigestOptions> digestOptions)
        {
            targetPrecursors = new List<Precursor>();
            decoyPrecursors = new List<Precursor>();
            fastas = new List<Fasta>();
            digestOptions = new List<DigestOptions>();

            // Each super run adds exactly one DigestOptions and one Fasta, so both lists line up
            // by index with the super runs.
            foreach (SuperRun superrun in exp)
            {
                Precursor[] expPrec = superrun.getPrecursors().ToArray();
                targetPrecursors.AddRange(expPrec.Where(x => !x.IsDecoy));
                decoyPrecursors.AddRange(expPrec.Where(x => x.IsDecoy));

                // Throws InvalidCastException if the run's analysis profile is not
                // SearchEngineAnalysisSettings.
                SearchEngineAnalysisSettings sett = (SearchEngineAnalysisSettings)superrun.mainSearchAnalysisProfile;
                DigestOptions digestOption = new DigestOptions(sett.getEnzymeList(), sett.getDigestionMode(), sett.getMissedCleavages(), sett.getMinLength(), sett.getMaxLength(), sett.getToggleMethionine());
                digestOptions.Add(digestOption);

                fastas.Add(superrun.mainSearchFasta);
            }
        }

        protected ProteinGroup createNewPG(Precursor prec, string key, List<ProteomicsTools.TransferObjects.Interfaces.IInferenceGroupingObject> pg, SuperRun superrun = null)
        {
            ProteinGroup newPG = new ProteinGroup(key);

            foreach (FASTAFileProteinEntry prot in pg)
            {
                // Finds an existing target protein with the entry's InferenceId; with one match
                // the decoy is attached to that protein rather than a new one.
                List<AProtein> foundProts = protVersionToPrecursorList.Keys.Where(x => x is Protein).Where(x => ((Protein)x).InferenceId == prot.InferenceId).ToList();

                if (foundProts.Count == 1)
                {
                    Decoy decoy = ((Protein)foundProts[0]).addDecoy(prot.Sequence);

                    if (!protVersionToPrecursorList.ContainsKey(decoy))
                    {
                        // The key is added once, so precursors from several calls collect under
                        // the same decoy.
                        protVersionToPrecursorList.Add(decoy, new List<Precursor>());
                    }

                    protVersionToPrecursorList[decoy].Add(prec);
                    newPG.addProtein((Protein)foundProts[0]);
                }
                else if (foundProts.Count == 0)
                {
                    ManagedFASTAFile fasta = prot.FASTAFile;
                    int proteinId = prot.FASTAFile.ProteinIDMap[prot.InferenceId];
                    // A new target is built from the entry's FASTA file and its id in that file's
                    // ProteinIDMap; ProteinIDMap throws KeyNotFoundException if the InferenceId is
                    // absent.
                    Protein target = new Protein(fasta, proteinId);

                    //Decoy has not been created yet, because this protein was not found in the database. So, create it now.
                    Decoy newDecoy;

                    //When a multisearch is performed, a protein can be identified by one subsearch, but another protein in an other subsearch. This protein is not part of
                    //the fasta database of this subsearch, so the decoy needs to be retrieved from the fasta database of the searchspace index which identified this protein.
                    if (superrun == null)
                    {
                        newDecoy = target.addDecoy(prot.Sequence);
                    }
                    else
                    {
                        // Takes the first decoy entry with the same InferenceId in the super run's
                        // main search FASTA; with no such entry, indexing [0] throws
                        // ArgumentOutOfRangeException.
                        newDecoy = target.addDecoy(superrun.mainSearchFasta.Proteins.Where(x => x.InferenceId == prot.InferenceId && x.IsDecoy).ToList()[0].Sequence);
                    }

                    if (!protVersionToPrecursorList.ContainsKey(newDecoy))
                    {
                        protVersionToPrecursorList.Add(newDecoy, new List<Precursor>());
                    }

                    protVersionToPrecursorList[newDecoy].Add(prec);
                    newPG.addProtein(target);
                }
                else
                {
                    Console.WriteLine("impossible!!!!!");
                }
            }

            return newPG;
        }

        protected void addDecoy(Decoy decoy, Precursor prec)
        {
            if (!protVersionToPrecursorList.ContainsKey(decoy))
            {
                protVersionToPrecursorList.Add(decoy, new List<Precursor>());
            }

            protVersionToPrecursorList[decoy].Add(prec);
        }

        protected void calculateScores()
        {
            // Entries are scored in parallel, so calculateScore runs on many keys at once while
            // the dictionary itself is only read.
            Parallel.ForEach(protVersionToPrecursorList, (entry) =>
                {
                    entry.Key.calculateScore(entry.Value);
                });
        }

        /// <summary>
        /// Lets every protein group pick its protein versions.
        /// </summary>
        /// <param name="pgList"></param>
        protected void pickVersions(List<AProteinGroup> pgList)
        {
            foreach (AProteinGroup pg in pgList)
            {
                pg.pick();
            }
        }

        protected void calculateProteinQValues(List<AProteinGroup> pgList)
        {
            // One observation per group, in the same order as pgList; decoy groups are classified
            // Decoy and all others Target.
            List<Observation> observations = new List<Observation>(pgList.Count);

            foreach (AProteinGroup pg in pgList)
            {
                Classification classification = (pg.IsDecoy) ? (Classification.Decoy) : (Classification.Target);
                observations.Add(new Observation(pg.Score, classification));
            }

            List<Observation> sortedObservations = FDR.CalculateFDR(observations);

            for (int i = 0; i < pgList.Count; i++)
            {
                // Assigns the q-value by index from the list FDR.CalculateFDR returns.
                pgList[i].QValue = sortedObservations[i].QValue;
            }
        }

        protected void removePrecursorsOutsideProteinFDR(ref Experiment exp, List<AProteinGroup> pgList)
        {
            double cutoff = SearchEngineGlobalSettings.getInstance().getProteinFDRcutoff();
            pgList = pgList.OrderBy(pg => pg.QValue).ThenByDescending(pg => pg.Score).ThenByDescending(pg => pg.IsDecoy).ToList();
            // Groups at exactly the cutoff are kept: with a cutoff of 0.01, a group with QValue
            // 0.01 passes and one with 0.011 does not.
            List<AProteinGroup> cutoffpgs = pgList.Where(pg => pg.QValue <= cutoff). ToList();

            foreach (SuperRun sr in exp)
            {
                foreach (Precursor prec in sr.getPrecursors())
                {
                    // A precursor is flagged if any of its protein groups passed the cutoff; other
                    // precursors keep whatever WithinProteinFDR value they already had.
                    if (cutoffpgs.Where(x => prec.Meta.ProteinGroups.Contains(x)).ToList().Count > 0) 
                    {
                        prec.Meta.WithinProteinFDR = true;
                    }
                }
            }
        }

        public override void abort()
        {
        }
    }
}
