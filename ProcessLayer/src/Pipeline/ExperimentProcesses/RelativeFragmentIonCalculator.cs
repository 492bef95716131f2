/*
 * Loads each run's cache, then processes that run's precursors in parallel. Each valid fragment
 * group gets the summed intensity of its apex spectrum, and every spectrum in the group gets its
 * most intense ion as its base peak. The run's storage items are cleared afterwards, including for
 * runs marked as aborted.
 */
namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    using ProcessLayer.Pipeline;
    using ProteomicsTools.Molecule;
    using ProteomicsTools.TransferObjects.BasicObjects;
    using Genesis.TransferObjects;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using GenesisEnvironmentUtil;
    using FragmentIon = Genesis.TransferObjects.FragmentIon;

    internal class RelativeFragmentIonCalculator : AbstractExperimentProcess
    {
        private bool abortProcess = false;

        internal override void execute(ref Experiment e)
        {
            // The delegate is built for the first run that is not aborted and reused for all later
            // runs.
            Action<Precursor> action = null;
            foreach (LcRun run in e)
            {
                run.loadCache(null);
                if (!run.Abort)
                {
                    List<Precursor> precursors = run.getPrecursors();
                    if (action == null)
                    {
                        action = delegate (Precursor p) {
                            // The abort flag and the precursor's Invalid flag are checked once, at
                            // the start of each precursor's work.
                            if (!this.abortProcess && !p.Invalid)
                            {
                                foreach (FragmentGroup group in p)
                                {
                                    float num;
                                    // Only significant, valid groups with an apex spectrum get a
                                    // real sum. All others get NaN, so "no value" stays distinct
                                    // from a sum of zero.
                                    if (group.IsSignificant && !group.Invalid && (group.ApexMs2Spectra != null))
                                    {
                                        num = 0f;
                                        foreach (FragmentIon ion in group.ApexMs2Spectra)
                                        {
                                            // NaN and invalid ions are left out: intensities 10,
                                            // NaN, 5 (invalid) and 3 give 13.
                                            if (!float.IsNaN(ion.Intensity) && !ion.Invalid)
                                            {
                                                num += ion.Intensity;
                                            }
                                        }
                                        group.SumFragmentIntensity = num;
                                    }
                                    else
                                    {
                                        group.SumFragmentIntensity = float.NaN;
                                    }
                                    foreach (MS2Spectra spectra in group)
                                    {
                                        // Starting at NaN makes the first ion always taken, and
                                        // strict greater-than keeps the earliest ion on ties. For
                                        // intensities NaN, 5 and 3, the 5 ion ends as base peak.
                                        // Ions are not filtered by Invalid here. An empty spectrum
                                        // keeps whatever BasePeak it had.
                                        double num2 = double.NaN;
                                        foreach (FragmentIon ion2 in spectra)
                                        {
                                            if (double.IsNaN(num2) || (ion2.Intensity > num2))
                                            {
                                                num2 = ion2.Intensity;
                                                spectra.BasePeak = ion2;
                                            }
                                        }
                                    }
                                }
                            }
                        };
                    }
                    // Parallel.ForEach returns only after every precursor of this run is done, so
                    // clearing storage below never overlaps the work.
                    Parallel.ForEach<Precursor>(precursors, action);
                }
                // Runs after the abort check, so storage loaded above is released for skipped runs
                // too.
                run.clearStorageItems();
            }
        }

        public override void abort()
        {
            this.abortProcess = true;
        }

        public override string getName()
        {
            return "Calculating fragment relative abundance...";
        }

        public override bool allowBroadcast()
        {
            return (int)GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= 5;
        }
    }
}
