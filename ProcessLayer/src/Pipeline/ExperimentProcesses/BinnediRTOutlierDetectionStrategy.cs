/*
 * Derives per-run iRT deviation thresholds. Runs are grouped by rounded gradient length. Within
 * each group, every precursor with evidence is taken once, keyed by canonical molecule ID, with
 * the first run in the group winning. These precursors are binned by apex RT as a fraction of the
 * gradient. The 98th percentile of their iRT standard deviations is stored per bin on every run of
 * the group.
 */
using Genesis.TransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using PelbeRex.Stats;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class BinnediRTOutlierDetectionStrategy : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            var runsBasedOnRunTime = new Dictionary<double, List<LcRun>>();
            //bin runs based on their gradient length to account for different gradient lenghts
            foreach (var run in e)
            {
                // Math.Round rounds midpoints to even by default, so 59.5 and 60.5 both become 60
                // and share a group.
                var length = Math.Round(run.GradientLength);
                if (!runsBasedOnRunTime.TryGetValue(length, out _))
                {
                    runsBasedOnRunTime[length] = new List<LcRun>();
                }
                runsBasedOnRunTime[length].Add(run);
            }

            foreach (var kvp in runsBasedOnRunTime)
            {
                var prelimObservations = new List<Precursor>();
                HashSet<string> usedPrecursors = new HashSet<string>();

                //collect each precursor with evidence once for outlier detection
                foreach (var run in kvp.Value)
                {
                    foreach (var p in run)
                    {
                        var ev = p.EvidenceCount;
                        if (ev > 0 && !usedPrecursors.Contains(p.PrimaryIsotopeCanonicalMoleculeID))
                        {
                            prelimObservations.Add(p);
                            usedPrecursors.Add(p.PrimaryIsotopeCanonicalMoleculeID);
                        }
                    }
                }

                //create bins for all precursors of the runs that share similar gradient lengths
                var bins = new Dictionary<int, List<double>>();

                foreach (var po in prelimObservations)
                {
                    // Ten bins span the gradient. Example: gradient 60 with apex 33 gives v = 5.5
                    // and bin 5. Apex 30 gives exactly 5, which is lowered to bin 4, so boundaries
                    // fall into the lower bin. An apex at the gradient end goes to bin 9, and an
                    // apex of 0 stays in bin 0.
                    var v = po.MS1ApexRT / kvp.Key * 10;
                    if (v > 0 && v % 1 == 0)
                        v -= 1;

                    var index = (int)Math.Floor(v);
                    if (!bins.TryGetValue(index, out _))
                    {
                        bins[index] = new List<double>();
                    }
                    bins[index].Add(po.StdeviRT);
                }

                foreach (var kvp2 in bins)
                {
                    // Each bin holds at least one value, since bins are created only when a
                    // precursor is added.
                    var threshold = Stats.quantile(kvp2.Value, 0.98);
                    foreach (var run in kvp.Value)
                    {
                        // Only bins that have precursors get a key; existing values for the same
                        // key are overwritten, and other keys are left as they are.
                        run.binnedRetentionTimeStandardDeviation[kvp2.Key] = threshold;
                    }
                }
            }
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Detecting iRT outliers...";
        }

        public override bool allowBroadcast()
        {
            return true;
        }
    }
}
