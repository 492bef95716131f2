/*
 * Pipeline step that does nothing when executed or aborted, reports an empty name and does not
 * allow broadcast.
 */
using Genesis.TransferObjects;


namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    class FinalizeMessages : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            
        }

        public override void abort()
        {
            
        }

        public override string getName()
        {
            return "";
        }

        public override bool allowBroadcast()
        {
            return false;
        }
    }
}
