/*
 * Puts the fragment ions of each MS2 spectrum into descending order (FragmentIon's own comparison,
 * reversed) for every precursor of every run not marked as aborted. When the analysis profile asks
 * for apex PSMs only, non-apex spectra are left untouched.
 */
namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    using ProcessLayer.Pipeline;
    using Genesis.TransferObjects;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GenesisEnvironmentUtil;

    internal class RankFragmentIonsByIntensity : AbstractExperimentProcess
    {
        private bool abortProcess = false;

        internal override void execute(ref Experiment e)
        {
            // The apex-only setting is read once from the first run's parent profile, so the
            // experiment needs at least one run.
            bool useOnlyApex = ((AnalysisProperties.AnalysisPropertiesProfile)e[0].getParent().AnalysisProfile).getUseOnlyApexPSM();
            foreach (LcRun run in e)
            {
                if (!run.Abort)
                {
                    foreach (Precursor pep in run)
                    {
                        // Abort is checked per precursor, so a stop request takes effect between
                        // precursors.
                        if (!this.abortProcess)
                        {
                            foreach (FragmentGroup group in pep)
                            {
                                foreach (MS2Spectra o in group)
                                {
                                    // Skips a spectrum only when it is not apex and the apex-only
                                    // setting is on.
                                    if (!(o.IsApex || !useOnlyApex))
                                    {
                                        continue;
                                    }
                                    List<FragmentIon> fragments = o.getFragments();
                                    // Sort orders ascending by the ion's comparison, and Reverse
                                    // then makes the list descending.
                                    fragments.Sort();
                                    fragments.Reverse();
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void abort()
        {
            this.abortProcess = true;
        }

        public override string getName()
        {
            return "Ranking fragments by intensity...";
        }

        public override bool allowBroadcast()
        {
            return (int)GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= 5;
        }
    }
}
