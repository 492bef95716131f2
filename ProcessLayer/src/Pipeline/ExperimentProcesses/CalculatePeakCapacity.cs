/*
 * Computes a peak capacity for each significant non-decoy precursor from its run's gradient length
 * and its own retention length. It then stores two per-run medians of those values, split by the
 * precursor's irtFilter result. Runs are copied into a list and processed concurrently with
 * Parallel.ForEach, one calculatePeakCapacity call per run, and the abort flag is checked only
 * when a run starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelbeRex.Stats;
using Genesis.TransferObjects;
using ProcessLayer.AnalysisProperties;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class CalculatePeakCapacity : AbstractExperimentProcess
    {
        private bool abortProcess = false;

        internal override void execute(ref Genesis.TransferObjects.Experiment e)
        {
            var runs = new List<LcRun>();
            foreach (var r in e)
            {
                runs.Add(r);
            }

            Parallel.ForEach(runs, calculatePeakCapacity);
        }

        private void calculatePeakCapacity(Genesis.TransferObjects.LcRun run)
        {
            // Both results stay NaN when their list is empty, and NaN is then written to the run
            // as a float.
            double meanPeakCapacity = double.NaN;
            double medianPeakCapacity = double.NaN;
            // Runs with a NaN GradientLength are skipped, and their peak-capacity properties are
            // left untouched.
            if (abortProcess || double.IsNaN(run.GradientLength))
            {
                return;
            }

            var peakWidths = new List<double>();
            var peakCapacitiesIrts = new List<double>();

            foreach (Precursor prec in run)
            {
                if (!prec.IsSignificant || prec.IsDecoy)
                {
                    continue;
                }
                // Example: GradientLength 60 and RetentionLength 0.5 give (0.2842 - 0.0709) *
                // 1.6949 ≈ 0.3615, and 60 / 0.3615 ≈ 166, so PeakCapacity ≈ 167. Math.Abs keeps
                // the result positive when the divisor turns negative, which happens for
                // RetentionLength below about 0.1247.
                prec.PeakCapacity = (float)Math.Abs(1 + (run.GradientLength / ((0.5684 * prec.RetentionLength - 0.0709) * 1.6949)));

                // Precursors that pass irtFilter (those not from the HRM kit) feed the endogenous
                // median, and the kit's reference peptides feed the reference-peptide median.
                if (prec.irtFilter())
                {
                    peakCapacitiesIrts.Add(prec.PeakCapacity);
                }
                else
                {
                    peakWidths.Add(prec.PeakCapacity);
                }
         }

            // The 0.5 quantile assigned last is the value that reaches the run.
            if (peakWidths.Count > 0)
            {
                medianPeakCapacity = peakWidths.Average();
                medianPeakCapacity = Stats.quantile(peakWidths, 0.5);
            }

            if (peakCapacitiesIrts.Count > 0)
            {
                meanPeakCapacity = peakCapacitiesIrts.Average();
                meanPeakCapacity = Stats.quantile(peakCapacitiesIrts, 0.5);
            }

            // The median of precursors passing irtFilter goes to EndogenousPeakCapacity; the
            // median of the others goes to FensatixReferencePeptidesPeakCapacity.
            run.EndogenousPeakCapacity = (float)meanPeakCapacity;
            run.FensatixReferencePeptidesPeakCapacity = (float)medianPeakCapacity;
        }

        public override void abort()
        {
            // Runs already in progress finish; runs that have not yet started return at once.
            this.abortProcess = true;
        }

        public override string getName()
        {
            return "Calculating peak capacity...";
        }

        public override bool allowBroadcast()
        {
            return true;
        }
    }
}
