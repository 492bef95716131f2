/*
 * For each group of precursors returned by the experiment's groupPrecursorsByMeta, finds the
 * highest run-median-normalized quantity among all their fragment groups and sets MostAbundant on
 * the precursor that holds it. The step then writes the peak working-set memory to the console and
 * forces a full garbage collection.
 */
using EnvironmentVariables;
using Util = GenesisEnvironmentUtil.Util;
using Genesis.TransferObjects;
using System;
using System.Collections.Generic;
using GenesisEnvironmentUtil;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class CalculateAbundanceMetrics : AbstractExperimentProcess
    {
        override internal void execute(ref Experiment e)
        {
            Dictionary<PrecursorMetaContainer, List<Precursor>> picmidDictionary = e.groupPrecursorsByMeta();
            processPepDictionary(picmidDictionary);
        }

        private void processPepDictionary(Dictionary<PrecursorMetaContainer, List<Precursor>> picmidDictionary)
        {
            foreach (KeyValuePair<PrecursorMetaContainer, List<Precursor>> indexPair in picmidDictionary)
            {
                List<Precursor> pepList = indexPair.Value;

                // NaN means no quantity has been seen yet, and a NaN quantity never replaces a
                // number. Example: A has groups 5.0 and NaN, and B has 7.0. The maximum goes to 5
                // (A chosen), stays 5, then becomes 7 (B chosen).
                double maxAb = double.NaN;
                Precursor maxAbundantPrecursor = null;

                for (int i = 0; i < pepList.Count; i++)
                {
                    Precursor currPrecursor = pepList[i];
                    foreach (FragmentGroup fg in currPrecursor)
                    {
                        double currNormQuant = fg.NormalizedByRunMedianQuantity;
                        if (!double.IsNaN(currNormQuant))
                        {
                            if (double.IsNaN(maxAb))
                            {
                                maxAb = currNormQuant;
                            }
                            else
                            {
                                maxAb = Math.Max(maxAb, currNormQuant);
                            }
                        }
                        if (!double.IsNaN(maxAb))
                        {
                            // The comparison comes after the update, so a group equal to the
                            // running maximum wins, and on ties the later precursor is chosen.
                            if (currNormQuant == maxAb)
                            {
                                maxAbundantPrecursor = currPrecursor;
                            }
                        }
                        else
                        {
                            // While every quantity so far is NaN, the latest precursor is taken,
                            // so an all-NaN group marks its last precursor that has any fragment
                            // group.
                            maxAbundantPrecursor = currPrecursor;
                        }
                    }
                }
                // This is null only when no precursor in the group has a fragment group.
                if (maxAbundantPrecursor != null)
                {
                    maxAbundantPrecursor.MostAbundant = true;
                }
            }

            Console.WriteLine(EnvironmentVariables.Util.getPeakWorkingSetMemory());
            EnvironmentVariables.Util.FlushFullGC(true, false);
        }

        public override void abort() { }

        public override string getName()
        {
            return "Identifying Most Abundant Precursor Across Runs...";
        }

        public override bool allowBroadcast()
        {
            return (int)Util.SOFTWAREVERSION >= (int)SoftwareVersionType.AGENT_V8;
        }        
    }
}
