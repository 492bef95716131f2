/*
 * Declares an experiment step that reports a protein-grouping name for progress messages and
 * permits broadcasting; its abort does nothing.
 */
using Genesis.TransferObjects;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class BuildProteomeDiscovererProteinGroups : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Building Proteome Discoverer Protein Grouping...";
        }

        public override bool allowBroadcast()
        {
            return true;
        }
    }
}
