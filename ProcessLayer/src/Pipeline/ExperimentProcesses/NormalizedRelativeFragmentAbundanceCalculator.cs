/*
 * When consensus fragment spectra are enabled, this sets normalized relative intensities and ranks
 * on fragment ions, then normalized relative quantities and ranks on precursors. Precursors
 * grouped across runs are split into buckets of about 10,000. For each bucket, the precursors are
 * loaded from cache run by run, and the valid fragment ions of their apex spectra are pooled per
 * molecule key. Each pool is normalized with a group-median strategy, and the bucket is written
 * back to cache before the next one is loaded. A second pass pools significant, non-decoy, valid
 * precursors of all runs by protein accession string and normalizes those pools the same way.
 */
namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    using PelbeRex.Stats.Normalization.RelativeWithinGroup;

    using Genesis.TransferObjects;

    using ProcessLayer.AnalysisProperties;

    using ProteomicsTools.TransferObjects.BasicObjects;
    using ProteomicsTools.SpeclibCaching;

    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using System;
    using System.Collections.Generic;
    using global::EnvironmentVariables;
    using System.Linq;
    using System.Diagnostics;
    /// <remarks>
    /// This process calculates various molecule statistics on the fragment level of an experiment.
    /// </remarks>
    public class NormalizedRelativeFragmentAbundanceCalculator:AbstractExperimentProcess
    {
        internal override void execute(ref Experiment experiment)
        {
            var generateConsensus = ((AnalysisPropertiesProfile)experiment.AnalysisProfile).generateConsensusFragmentSpectra();
            if (!generateConsensus)
            { return; }
            var useOnlyApexPSMForQuantification = ((AnalysisPropertiesProfile)experiment.First().getParent().AnalysisProfile).getUseOnlyApexPSM();
            // The result maps a key to the list of precursors sharing it across runs; buildBuckets
            // splits this map without ever splitting a list.
            var crossRunPrecursors = experiment.groupPrecursorsByPicmidCharge();
            var precursorGroups = buildBuckets(crossRunPrecursors, 10000);
            foreach (var precursors in precursorGroups)
            {

                // Pools are rebuilt for each bucket, so ions are normalized only against ions
                // collected from the same bucket.
                Dictionary<string, List<IGroup<string, long>>> quantificationPools = new Dictionary<string, List<IGroup<string, long>>>();
                // Loading has to come before ApexMs2Spectra is read below, and the matching
                // cachePrecursors call closes the bucket.
                runWisePrecursorLoad(precursors, loadPrecursors);

                foreach (var precs in precursors.Values)
                {
                    foreach (var p in precs)
                    {
                        foreach (var group in p)
                        {
                            
                            // Only the apex spectrum of each fragment group contributes. Ions
                            // flagged Invalid are left out and keep whatever normalized values
                            // they had.
                            var currApex = group.ApexMs2Spectra as APSM;
                            // The key comes from the precursor, so fragment groups of all
                            // precursors with the same molecule-and-charge ID, from any run, share
                            // one pool.
                            var key = p.PrimaryIsotopeCanonicalMoleculeIDWithCharge;
                            if (quantificationPools.TryGetValue(key, out List<IGroup<string, long>> list))
                            {
                                foreach (FragmentIon sion in currApex)
                                {
                                    if (sion.Invalid) { continue; }
                                    list.Add(sion as IGroup<string, long>);     
                                }
                            }
                            else
                            {
                                list = new List<IGroup<string, long>>();
                                foreach (FragmentIon ion in currApex)
                                {
                                    if (ion.Invalid) { continue; }
                                    list.Add(ion as IGroup<string, long>);
                                }

                                quantificationPools.Add(key, list);
                                    
                            }
                        }
                    }
                }
                // With a debugger attached, pools are processed one after another, and each
                // matched ion's theoretical m/z is written to the console. Otherwise the same work
                // runs in parallel.
                if (Debugger.IsAttached)
                {
                    foreach (var kv in quantificationPools)
                    {
                        // Each pool gets its own calculator. setNormalizedBasePeak is called
                        // before the quantity and rank queries, the same order used for every pool
                        // in this method.
                        var calc = new RelativeQuantityCalculator<string, long>();
                        calc.setNormalizedBasePeak(kv.Value);
                        var normalizedQuantity = calc.getScaledRefinedRelativeQuantity(kv.Value, new GroupMedianStrategy());
                        foreach (var fs in kv.Value)
                        {
                            // Ions whose grouping key is missing from the result are left
                            // unchanged.
                            if (normalizedQuantity.TryGetValue(fs.getEntityGroupingKey(true), out double res))
                            {
                                (fs as FragmentIon).NormalizedRelativeIntenisty = (float)res;
                                (fs as FragmentIon).RankByNormalizedRelativeIntensity = (ushort)calc.getRelativeQuantityRank(fs);
                                FragmentIon fI = (FragmentIon) fs;
                                Console.Write(((AFragmentIon)fI).TheoreticalMZ);
                            }
                        }
                        
                    }
                   
                }
                else
                {
                    // Every iteration creates its own calculator and writes only to the ions in
                    // its own list, so parallel iterations share no calculator.
                    Parallel.ForEach(quantificationPools, kv =>
                    {
                        var calc = new RelativeQuantityCalculator<string, long>();
                        calc.setNormalizedBasePeak(kv.Value);
                        var normalizedQuantity = calc.getScaledRefinedRelativeQuantity(kv.Value, new GroupMedianStrategy());
                        foreach (var fs in kv.Value)
                        {
                            if (normalizedQuantity.TryGetValue(fs.getEntityGroupingKey(true), out double res))
                            {
                                (fs as FragmentIon).NormalizedRelativeIntenisty = (float)res;
                                (fs as FragmentIon).RankByNormalizedRelativeIntensity = (ushort)calc.getRelativeQuantityRank(fs);
                            }
                        }
                    });
                }
                // toRunOrder builds fresh per-run lists, so the lists handed to toCache are not
                // the ones stored in crossRunPrecursors.
                runWisePrecursorLoad(precursors, cachePrecursors);
            }
            var precursorQuantPools = new Dictionary<string, List<IGroup<string, long>>>();
            foreach (LcRun run in experiment) //all precursors are by reference! Change member will affect original objects!!
            {
                // Aborted runs contribute no precursors to the protein-level pools.
                if (!run.Abort)
                {
                    foreach (Precursor group in run)
                    {
                        if (group.IsSignificant && !group.IsDecoy && !((APeptideFragmentStorageItem)group).Invalid)
                        {
                            // This uses the static default group type set when protein groups are
                            // built. Precursors with a null or empty accession string are skipped
                            // and keep their earlier RelativeNormalizedQuantity.
                            var accNums = group.getAccessionNumbers(Precursor.defaultProteinGroupType);
                            if (string.IsNullOrEmpty(accNums))
                            {
                                continue;
                            }
                            if (precursorQuantPools.TryGetValue(accNums, out List<IGroup<string, long>> precursorPool))
                            {

                                precursorPool.Add(group as IGroup<string, long>);

                            }
                            else
                            {
                                precursorPool = new List<IGroup<string, long>>();
                                precursorPool.Add(group as IGroup<string, long>);
                                // Interning lets equal accession keys share one string instance.
                                precursorQuantPools.Add(string.Intern(accNums), precursorPool);
                            }
                        }
                    }
                }
            }

            // Precursor pools are normalized sequentially, with the same calculator call order as
            // the fragment pools.
            foreach (var kv in precursorQuantPools)
            {
                var calc = new RelativeQuantityCalculator<string, long>();
                calc.setNormalizedBasePeak(kv.Value);
                var normalizedQuantity = calc.getScaledRefinedRelativeQuantity(kv.Value, new GroupMedianStrategy());
                foreach (var fs in kv.Value)
                {
                    if (normalizedQuantity.TryGetValue(fs.getEntityGroupingKey(true), out double res))
                    {
                        (fs as Precursor).RelativeNormalizedQuantity =(float) res;
                        (fs as Precursor).RelativeNormalizedRank = (ushort)calc.getRelativeQuantityRank(fs);
                    }
                }
            }
            global::EnvironmentVariables.Util.FlushFullGC(true, false);
        }


        /// <summary>
        /// Caches the list of precursors and empties referenced list.
        /// </summary>
        /// <param name="precursors">The precursors.</param>
#pragma warning disable IDE1006 // Benennungsstile
        protected static void cachePrecursors(List<Precursor> precursors)
        {
            // The list is never empty when it comes from toRunOrder, and all its entries share one
            // parent run, so the first element identifies the run.
            Precursor first = precursors[0];
            var lcRun = first.getParent();
            lcRun.toCache(true, false, precursors);
        }
#pragma warning restore IDE1006

        protected static void loadPrecursors(List<Precursor> precursors)
        {
            // As with caching, the run is taken from the first precursor, because toRunOrder
            // groups each list by its parent run.
            Precursor first = precursors[0];
            var lcRun = first.getParent();
            lcRun.loadCache(precursors.Cast<APeptideFragmentStorageItem>().ToList());
        }

        /// <summary>
        /// Executes run wise the provided action on the subset of precursors.
        /// </summary>
        /// <param name="precursors">The precursors.</param>
        /// <param name="method">The action.</param>
        protected void runWisePrecursorLoad(Dictionary<string, List<Precursor>> precursors, Action<List<Precursor>> method)
        {
            var lcOrder = toRunOrder(precursors);
            foreach (var kv in lcOrder)
            {
                method(kv.Value);
            }
        }

        /// <summary>
        /// Regroups a cross-run map by parent run. For example, {"A":[p1(r1), p2(r2)],
        /// "B":[p3(r1)]} becomes {r1:[p1, p3], r2:[p2]}. A list is created only when a precursor is
        /// added, so no list is empty.
        /// </summary>
        protected Dictionary<LcRun, List<Precursor>> toRunOrder(Dictionary<string, List<Precursor>> egs)
        {
            var runs = new Dictionary<LcRun, List<Precursor>>();
            foreach (var pl in egs.Values)
            {
                foreach (var g in pl)
                {
                    if (!runs.ContainsKey(g.getParent()))
                    {
                        runs[g.getParent()] = new List<Precursor>();
                    }

                    runs[g.getParent()].Add(g);
                }
            }
            return runs;
        }



        /// <summary>
        /// Adds whole entries until the running count reaches maxSize, so a bucket can exceed
        /// maxSize by up to one entry's size minus one. With maxSize 10000 and entries of 6000,
        /// 5000 and 3000, the buckets are {6000, 5000} and {3000}. The last subset is always
        /// appended, so empty input, or input that ends exactly on a bucket boundary, adds an empty
        /// bucket; that bucket loads and caches nothing.
        /// </summary>
        private List<Dictionary<string, List<Precursor>>> buildBuckets(Dictionary<string, List<Precursor>> crossRunPrecursors, int maxSize)
        {
            var listGroups = new List<Dictionary<string, List<Precursor>>>();
            Dictionary<string, List<Precursor>> subset = new Dictionary<string, List<Precursor>>();
            int curSize = 0;

            foreach (var kv in crossRunPrecursors)
            {

                subset[kv.Key] = kv.Value;

                curSize += kv.Value.Count;
                if (curSize >= maxSize)
                {
                    listGroups.Add(subset);

                    curSize = 0;
                    subset = new Dictionary<string, List<Precursor>>();
                }
            }

            listGroups.Add(subset);

            return listGroups;
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Building consensus fragment spectra...";
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override bool allowBroadcast()
        {
            // Broadcasting is allowed only from software version AGENT_V8 onward.
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
        }
    }
}
