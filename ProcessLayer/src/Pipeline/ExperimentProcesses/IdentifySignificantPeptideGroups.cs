/*
 * Runs the search-engine-specific identification over every fragment group of each run that is not
 * aborted. The strategy is chosen per run: MaxQuant and ProteomeDiscoverer runs take theirs from
 * the parent experiment's analysis profile, and any other engine keeps NoScoreStrategy.
 */
using EnvironmentVariables;
using Util = GenesisEnvironmentUtil.Util;
using ProcessLayer.AnalysisProperties;
using Genesis.TransferObjects;
using GenesisEnvironmentUtil;
using ProteomicsTools.Data; //For access to SEARCHENGINE enum.
using ProcessLayer.Signifying;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    /// <summary>
    /// Comprehensible interface for identifying peptides which are used
    /// for SummarScanInformationContent 
    /// </summary>
    public class IdentifySignificantPeptideGroups : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment experiment)
        {
            foreach (LcRun run in experiment)
            {
                if (!run.Abort)
                {
                    // A NoScoreStrategy is created for each run and replaced only for the two
                    // engines checked below.
                    ISignifyingStrategy strategy = new NoScoreStrategy();

                    if (run.SearchEngine == SearchEngine.MaxQuant)
                    {
                        strategy = ((AnalysisProperties.AnalysisPropertiesProfile)run.getParent().AnalysisProfile).getMaxQuantIdentificationStrategy();
                    }
                    else if (run.SearchEngine == SearchEngine.ProteomeDiscoverer)
                    {
                        strategy = ((AnalysisProperties.AnalysisPropertiesProfile)run.getParent().AnalysisProfile).getProteomeDiscovererIdentificationStrategy();
                    }
                    
                    foreach (Precursor precursor in run)//The fragmentGroups for a precursor should be all of the same charge, mass, and sequence
                    {
                        foreach (FragmentGroup fragmentGroup in precursor)
                        {
                            // One strategy object handles every fragment group of the run, and the
                            // run is passed along with each call.
                            strategy.identify(run, fragmentGroup);
                        }
                    }
                }
            }
        }        

        /// <summary>
        /// Empty, so once started the loop visits every remaining run.
        /// </summary>
        public override void abort()
        {
        }

        public override string getName()
        {
            return "Identifiying Significant Precurors...";
        }

        /// <summary>
        /// Broadcasting is allowed from AGENT_V8 on, comparing the enum values as integers.
        /// </summary>
        public override bool allowBroadcast()
        {
            return (int)Util.SOFTWAREVERSION >= (int)SoftwareVersionType.AGENT_V8;
        }
    }
}
