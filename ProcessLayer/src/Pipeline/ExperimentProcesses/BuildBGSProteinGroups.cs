/*
 * Chooses a protein inference strategy and applies it to the whole experiment. Merged experiments
 * use automatic inference, experiments from BGS_FACTORY use a dedicated strategy, and all others
 * use the strategy named in the analysis profile.
 */
using Genesis.TransferObjects;
using ProcessLayer.ProteinInference;
using ProteomicsTools.Data;
using System;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class BuildBGSProteinGroups : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            AProteinInferenceStrategy proteinInferenceStrategy = null;
            if (e.MergedExperiment)
            {
                proteinInferenceStrategy = new AutomaticInferenceStrategy();
            }
            else if (e.SearchEngineUsed == SearchEngine.BGS_FACTORY)
            {
                proteinInferenceStrategy = new ProteinInferenceStrategyForTELVOTRO();
            }
            else
            {
                // Reads the profile through the first run's parent, so this branch relies on the
                // experiment holding at least one run.
                proteinInferenceStrategy = ((AnalysisProperties.AnalysisPropertiesProfile)e[0].getParent().AnalysisProfile).getProteinInferenceStrategy();
            }
            try
            {
                // An exception from inference is written to the console and not rethrown, so the
                // pipeline goes on to its next post process.
                proteinInferenceStrategy.perform(e);
            }
            catch (Exception exx)
            {
                Console.WriteLine(exx.StackTrace);
            }
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Building BGS Protein Grouping...";
        }

        public override bool allowBroadcast()
        {
            return true;
        }
    }
}
