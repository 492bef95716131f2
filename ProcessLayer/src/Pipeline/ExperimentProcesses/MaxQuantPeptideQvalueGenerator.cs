/*
 * Computes a q-value for every peptide spectrum in an experiment with a target-decoy FDR
 * calculation. execute flattens the hierarchy of run, precursor, fragment group and spectrum into
 * one Observation per spectrum. In the same pass it fills a parallel list of spectra, so index i
 * of the FDR result maps back to spectrum i.
 */
namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    using PelbeRex.Stats;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Genesis.TransferObjects;
    using ProcessLayer.AnalysisProperties;
    using System;

    public class MaxQuantPeptideQvalueGenerator : AbstractExperimentProcess
    {
        private Comparison<Peptide> sortStrategy;

        public MaxQuantPeptideQvalueGenerator(Comparison<Peptide> sortStrategy)
        {
            this.sortStrategy = sortStrategy;
        }

        internal override void execute(ref Experiment experiment)
        {

            var observations = new List<Observation>();
            var ce = new List<MS2Spectra>();
            foreach (LcRun t in experiment)
            {
                foreach (Precursor eg in t)
                {
                    foreach (FragmentGroup fragmentGroup in eg)
                    {
                        foreach (MS2Spectra peptide in fragmentGroup)
                        {
                            // The score is 1 minus ProbabilisticScore, so a probability of 0.95
                            // becomes 0.05. Decoy peptides are labelled DECOY and all others
                            // TARGET.
                            var p = new Observation(1 - ((Peptide) peptide).ProbabilisticScore, ((Peptide) peptide).isDecoy ? Classification.DECOY : Classification.TARGET);
                            observations.Add(p);
                            ce.Add(peptide);
                        }
                    }
                }
            }
            // Results are read by position, so CalculateFDR must return one entry per observation,
            // in input order. Each q-value is narrowed from double to float.
            var lst2 = PelbeRex.Stats.FDR.CalculateFDR(observations);
            var index = 0;
            foreach (MS2Spectra genPep in ce)
            {
                genPep.QValue = (float)lst2[index].QValue;
                index++;
            }
        }

        public override void abort()
        { }

        public override string getName()
        {
            return "Calculating Qvalues...";
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override bool allowBroadcast()
        {
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= control.Version.verIDL  ;
        }
    }
}
