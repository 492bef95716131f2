/*
 * Derives per-run and experiment-wide identification counts from the significant, valid, non-decoy
 * precursors and significant fragment groups of each non-aborted run. The work runs in two passes
 * over the runs. The first pass fills molecule-ID, stripped-sequence and proteotypic counts, plus
 * an optional benchmark m/z median. The second pass counts protein groups and accession IDs from
 * most-abundant precursors only. Experiment-level HashSets live across all runs, so their sizes
 * become the experiment totals, while per-run sets are rebuilt for each run. Two dictionaries
 * collect the distinct charged molecule IDs seen for each protein-group ID, and after the second
 * pass these decide how many groups are single hits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProcessLayer.SpectraSearch;
using Genesis.TransferObjects;
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.TransferObjects.BasicObjects;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.Molecule;
using PelbeRex.Stats;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class CalculateBasicRunSummaryStatistics : AbstractExperimentProcess
    {
        /// <summary>
        /// Mutates the experiment and its runs in place; the ref parameter is not reassigned here.
        /// Each experiment-wide set below feeds the experiment property named in the comment above
        /// it, and each is filled across every run before being counted.
        /// </summary>
        internal override void execute(ref Genesis.TransferObjects.Experiment e)
        {
            //e.UniquePICMIDWithChargeCount
            HashSet<string> uniqueIdsPI = new HashSet<string>();
            //e.UniquePICMIDCount
            HashSet<string> uniqueIdsC = new HashSet<string>();
            //e.UniqueCMIDWithChargeCount
            HashSet<string> uniqueIds = new HashSet<string>();
            //e.UniqueCMIDCount
            HashSet<string> uniqueIdsP = new HashSet<string>();
            //e.ProteotypicStrippedSequenceCount 
            HashSet<string> uniqueProteotypic = new HashSet<string>();
            //e.StrippedSequenceCount
            HashSet<string> uniqueStrippedSequenceCount = new HashSet<string>();
            //e.SEUniqueProteinGroupCount
            HashSet<string> uniqueSEproteinGroup = new HashSet<string>();
            //e.SEUniqueAccessionIdCount
            HashSet<string> uniqueSEaccessionIds = new HashSet<string>();
            //e.bgsUniqueProteinGroupCount
            HashSet<string> uniqueBGSproteinGroup = new HashSet<string>();
            //e.bgsUniqueAccessionIdCount
            HashSet<string> uniqueBGSaccessionIds = new HashSet<string>();
            // Keyed by Default protein-group ID. Each value collects the distinct
            // CanonicalMoleculeIDWithCharge strings seen for that group over all runs in the
            // second pass, so a group whose set ends with exactly one entry counts as a single
            // hit.
            Dictionary<string, HashSet<string>> proteinGroupToCmidCharge = new Dictionary<String, HashSet<string>>();
            // Same as the map above, but keyed by the InferenceId of Inference protein groups.
            Dictionary<string, HashSet<string>> inferenceGroupToCmidCharge = new Dictionary<String, HashSet<string>>();
            // Advances only for runs that pass the abort check, so FlushFullGC is called on the
            // 1st, 21st, 41st and later processed runs.
            int runIx = 0;
            foreach (Genesis.TransferObjects.LcRun r in e)
            {
                if (r.Abort)
                {
                    continue;
                }

                // In the first pass, each run's cache is loaded here and its storage items are
                // cleared at the end of the loop body.
                r.loadCache();
                HashSet<string> uniqueIdsPI_run = new HashSet<string>();
                HashSet<string> uniqueIdsC_run = new HashSet<string>();
                HashSet<string> uniqueIdsP_run = new HashSet<string>();
                HashSet<string> uniqueSEproteinGroup_run = new HashSet<string>();
                HashSet<string> uniqueStrippedSequenceCount_run = new HashSet<string>();
                HashSet<string> uniqueProteotypic_run = new HashSet<string>();
                HashSet<string> uniqueProteinGroup_run = new HashSet<string>();
                // Receives the MonoisotopicMz of each significant fragment group in a benchmark
                // experiment whose precursor has RtInfo; one precursor can add several entries,
                // one per fragment group.
                List<double> FirstPrecursorMz = new List<double>();
                int fragmentCount = 0;
                int fragmentCount_ref = 0;
                foreach (Genesis.TransferObjects.Precursor p in r)
                {
                    // A precursor counts only when it is significant, not invalid and not a decoy;
                    // the second pass repeats these checks and adds MostAbundant.
                    if (!p.IsSignificant)
                    {
                        continue;
                    }
                    if (p.Invalid)
                    {
                        continue;
                    }
                    if (p.IsDecoy)
                    {
                        continue;
                    }
                    foreach (Genesis.TransferObjects.FragmentGroup fg in p)
                    {
                        if (!fg.IsSignificant)
                        {
                            continue;
                        }
                        if (p.RtInfo != null && e.IsBenchmark)
                        {
                            FirstPrecursorMz.Add(fg.MonoisotopicMz);
                        }
                        fragmentCount_ref++;
                        // Every ID goes into both the run's set and the experiment set, so an ID
                        // seen in two runs raises each run's count but the experiment count only
                        // once.
                        uniqueIdsP_run.Add(fg.CanonicalMoleculeID);
                        uniqueIdsP.Add(fg.CanonicalMoleculeID);
                        uniqueIdsC.Add(p.PrimaryIsotopeCanonicalMoleculeID);
                        uniqueIdsC_run.Add(p.PrimaryIsotopeCanonicalMoleculeID);
                        uniqueIdsPI.Add(p.PrimaryIsotopeCanonicalMoleculeIDWithCharge);
                        uniqueIdsPI_run.Add(p.PrimaryIsotopeCanonicalMoleculeIDWithCharge);
                        uniqueIds.Add(fg.CanonicalMoleculeIDWithCharge);
                        // fragmentCount adds the apex MS2 spectrum count only for the first
                        // fragment group seen with a given CanonicalMoleculeIDWithCharge in this
                        // run. For example, two groups sharing one ID with 3 and 4 apex spectra
                        // add 3, not 7. This set's size is also reported as the run's
                        // UniqueCMIDWithChargeCount.
                        if (!uniqueProteinGroup_run.Contains(fg.CanonicalMoleculeIDWithCharge))
                        {
                            uniqueProteinGroup_run.Add(fg.CanonicalMoleculeIDWithCharge);
                            fragmentCount += fg.ApexMs2Spectra.Count();
                        }

                        // Proteotypic precursors contribute their stripped sequence and the IDs of
                        // their protein groups of defaultProteinGroupType; the number of those IDs
                        // becomes UniqueProteotypicProteinCount.
                        if (p.isProteoTypic == true)
                        {
                            uniqueProteotypic_run.Add(p.StrippedSequence);
                            uniqueProteotypic.Add(p.StrippedSequence);
                            foreach (Genesis.TransferObjects.ProteinGroup pg in p.getProteinGroupList(Genesis.TransferObjects.Precursor.defaultProteinGroupType))
                            {
                                uniqueSEproteinGroup_run.Add(pg.ProteinGroupId);
                            }
                        }


                        // Stripped sequences are recorded whether or not the precursor is
                        // proteotypic.
                        uniqueStrippedSequenceCount_run.Add(p.StrippedSequence);
                        uniqueStrippedSequenceCount.Add(p.StrippedSequence);
                    }
                }

                r.UniqueProteotypicProteinCount = uniqueSEproteinGroup_run.Count;
                r.UniquePICMIDCount = uniqueIdsC_run.Count;
                r.UniquePICMIDWithChargeCount = uniqueIdsPI_run.Count;
                r.UniqueCMIDWithChargeCount = uniqueProteinGroup_run.Count;
                r.UniqueCMIDCount = uniqueIdsP_run.Count;
                r.UniqueStrippedSequenceCount = uniqueStrippedSequenceCount_run.Count;
                r.FragmentCount = fragmentCount;
                r.ProteotypicStrippedSequenceCount = uniqueProteotypic_run.Count;
                // The m/z median is computed only for benchmark experiments with at least four
                // collected values; otherwise RefPeptideMedianQ1 keeps its previous value.
                if (FirstPrecursorMz.Count > 3 && e.IsBenchmark)
                {
                    r.RefPeptideMedianQ1 = Stats.quantile(FirstPrecursorMz, 0.5);
                    MessageLoggerNS.MessageLogger.getInstance().logLine("RefPeptideMedianQ1: " + r.RefPeptideMedianQ1, MessageLoggerNS.ErrorLevel.INFO, MessageLoggerNS.MessageType.CONSOLE, null, e.getMessageChannel());
                }

                if (runIx % 20 == 0)
                {
                    EnvironmentVariables.Util.FlushFullGC();
                }
                runIx++;

                // Releases the run's storage items once its first-pass counts are stored.
                r.clearStorageItems();
            }
            // Experiment-wide totals from the first pass; each set is emptied as soon as its count
            // is stored, before the second pass starts.
            e.UniquePICMIDCount = uniqueIdsC.Count;
            uniqueIdsC.Clear();
            e.UniquePICMIDWithChargeCount = uniqueIdsPI.Count;
            uniqueIdsPI.Clear();
            e.UniqueCMIDWithChargeCount = uniqueIds.Count;
            uniqueIds.Clear();
            e.UniqueCMIDCount = uniqueIdsP.Count;
            uniqueIdsP.Clear();
            e.StrippedSequenceCount = uniqueStrippedSequenceCount.Count;
            uniqueStrippedSequenceCount.Clear();
            e.ProteotypicStrippedSequenceCount = uniqueProteotypic.Count;
            uniqueProteotypic.Clear();
            EnvironmentVariables.Util.FlushFullGC();


            // The second pass loads no cache. It takes protein-group and accession counts only
            // from precursors flagged MostAbundant, so it can see fewer precursors than the first
            // pass.
            foreach (Genesis.TransferObjects.LcRun r in e)
            {
                if (r.Abort)
                {
                    continue;
                }

                HashSet<string> uniqueSEproteinGroup_run = new HashSet<string>();
                HashSet<string> uniqueSEaccessionIds_run = new HashSet<string>();
                HashSet<string> uniqueBGSproteinGroup_run = new HashSet<string>();
                HashSet<string> uniqueBGSaccessionIds_run = new HashSet<string>();
                foreach (Genesis.TransferObjects.Precursor p in r)
                {
                    if (!p.IsSignificant)
                    {
                        continue;
                    }
                    if (p.Invalid)
                    {
                        continue;
                    }
                    if (p.IsDecoy)
                    {
                        continue;
                    }
                    if (!p.MostAbundant)
                    {
                        continue;
                    }
                    foreach (Genesis.TransferObjects.FragmentGroup fg in p)
                    {
                        if (!fg.IsSignificant)
                        {
                            continue;
                        }
                        // Each Default protein group adds its ProteinGroupId and the AccessionId
                        // of each listed protein to both the run sets and the experiment sets.
                        foreach (Genesis.TransferObjects.ProteinGroup pg in p.getProteinGroupList(Genesis.TransferObjects.ProteinGroupType.Default))
                        {
                            string proteinId = pg.ProteinGroupId;
                            uniqueSEproteinGroup_run.Add(proteinId);
                            uniqueSEproteinGroup.Add(proteinId);
                            foreach (Protein prot in pg.ProteinList)
                            {
                                uniqueSEaccessionIds_run.Add(prot.AccessionId);
                                uniqueSEaccessionIds.Add(prot.AccessionId);
                            }
                            // Null or empty group IDs still enter the unique sets above but are
                            // kept out of the single-hit map.
                            if (!String.IsNullOrEmpty(proteinId))
                            {
                                HashSet<string> set = new HashSet<string>();
                                // Creates the group's set the first time the group ID appears,
                                // then adds this fragment group's charged molecule ID to it.
                                if (!proteinGroupToCmidCharge.TryGetValue(proteinId, out set))
                                {
                                    proteinGroupToCmidCharge[proteinId] = new HashSet<string>();
                                }
                                proteinGroupToCmidCharge[proteinId].Add(fg.CanonicalMoleculeIDWithCharge);
                            }
                        }

                        // Inference groups are handled the same way but keyed by InferenceId; they
                        // feed the bgs per-run counts and the telvotro experiment counts.
                        foreach (Genesis.TransferObjects.ProteinGroup pg in p.getProteinGroupList(Genesis.TransferObjects.ProteinGroupType.Inference))
                        {
                            string proteinId = pg.InferenceId;
                            uniqueBGSproteinGroup_run.Add(proteinId);
                            uniqueBGSproteinGroup.Add(proteinId);
                            foreach (Protein prot in pg.ProteinList)
                            {
                                uniqueBGSaccessionIds_run.Add(prot.AccessionId);
                                uniqueBGSaccessionIds.Add(prot.AccessionId);
                            }
                            if (!String.IsNullOrEmpty(proteinId))
                            {
                                HashSet<string> set = new HashSet<string>();
                                if (!inferenceGroupToCmidCharge.TryGetValue(proteinId, out set))
                                {
                                    inferenceGroupToCmidCharge[proteinId] = new HashSet<string>();
                                }
                                inferenceGroupToCmidCharge[proteinId].Add(fg.CanonicalMoleculeIDWithCharge);
                            }
                        }
                    }
                }

                // Per-run protein and accession counts; the experiment-wide sets keep growing
                // through the next runs.
                r.bgsUniqueProteinGroupCount = uniqueBGSproteinGroup_run.Count;
                r.SEUniqueProteinGroupCount = uniqueSEproteinGroup_run.Count;
                r.bgsUniqueAccessionIdCount = uniqueBGSaccessionIds_run.Count;
                r.SEUniqueAccessionIdCount = uniqueSEaccessionIds_run.Count;
            }

            // Pools charged molecule IDs over all runs before counting. For example, a group seen
            // with the same charged peptide in three runs still has a one-entry set and counts as
            // one single hit.
            int seSingleHitProteinGroupCount = 0;
            int bgsSingleHitProteinGroupCount = 0;
            foreach (var cmidSet in proteinGroupToCmidCharge.Values)
            {
                if (cmidSet.Count == 1)
                    seSingleHitProteinGroupCount++;
            }
            proteinGroupToCmidCharge.Clear();

            foreach (var cmidSet in inferenceGroupToCmidCharge.Values)
            {
                if (cmidSet.Count == 1)
                    bgsSingleHitProteinGroupCount++;
            }
            inferenceGroupToCmidCharge.Clear();

            e.SEUniqueProteinGroupCount = uniqueSEproteinGroup.Count;
            uniqueSEproteinGroup.Clear();
            e.SEUniqueAccessionIdCount = uniqueSEaccessionIds.Count;
            uniqueSEaccessionIds.Clear();
            // The Inference (bgs) experiment totals are stored in the telvotro-named properties.
            e.telvotroUniqueProteinGroupCount = uniqueBGSproteinGroup.Count;
            uniqueBGSproteinGroup.Clear();
            e.telvotroUniqueAccessionIdCount = uniqueBGSaccessionIds.Count;
            uniqueBGSaccessionIds.Clear();
            e.SeSingleHitProteinCount = seSingleHitProteinGroupCount;
            e.TelvotroSingleHitProteinCount = bgsSingleHitProteinGroupCount;

            uniqueBGSaccessionIds.Clear();
            uniqueSEproteinGroup.Clear();
            uniqueSEaccessionIds.Clear();
            EnvironmentVariables.Util.FlushFullGC();
        }


        public override void abort()
        {
        }

        public override string getName()
        {
            return "Calculating Summary Statistics...";
        }

        public override bool allowBroadcast()
        {
            // Broadcasting is allowed only when the configured software version is at least
            // AGENT_V8.
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= EnvironmentVariables.SoftwareVersionType.AGENT_V8 ? true : false;
        }
    }
}
