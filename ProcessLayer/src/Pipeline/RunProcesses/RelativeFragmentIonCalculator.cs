/*
 * For every MS2 spectrum of every fragment group in the run, picks the fragment ion with the
 * highest intensity and stores it as the spectrum's BasePeak.
 */
using Genesis.TransferObjects;
using ProteomicsTools.TransferObjects.BasicObjects;
using System;

namespace ProcessLayer.Pipeline.RunProcesses
{
    public class RelativeFragmentIonCalculator: AbstractRunProcess
    {
        internal override bool execute(ref LcRun run, int runNr)
        {
            double maxIntensity;

            foreach (Precursor precursor in run)
            {
                // After abort() the remaining precursors are skipped and false is returned.
                if (abortProcess)
                {
                    continue;
                }

                foreach (FragmentGroup fGroup in precursor)
                {
                    foreach (MS2Spectra mGroup in fGroup)
                    {
                        // Starting at NaN makes the first ion win; the strict comparison keeps the
                        // earliest of equal peaks, so intensities 5, 9, 9, 3 select the second
                        // ion, and an empty spectrum keeps its previous BasePeak.
                        maxIntensity = Double.NaN;
                        foreach (FragmentIon ion in mGroup)
                        {
                            if (Double.IsNaN(maxIntensity) || ion.Intensity > maxIntensity)
                            {
                                maxIntensity = ion.Intensity;
                                mGroup.BasePeak = ion;
                            }
                        }
                    }
                }
            }

            return !abortProcess;
        }

        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            return "Calculating fragment relative abundance...";
        }

        public override bool allowBroadcast()
        {
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= EnvironmentVariables.SoftwareVersionType.AGENT_V8;
        }
    }
}
