using EnvironmentVariables;
using System.Diagnostics.CodeAnalysis;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    /// <remarks>
    /// This process indicates that the analysis design has been completed and the ExperimentEditor can be updated.
    /// </remarks>
    public class PipelineDoneProcess:AbstractExperimentProcess
    {
        internal override void execute(ref Genesis.TransferObjects.Experiment e)
        {
            // Sends a rebuild message for the finished experiment to all observers. The empty
            // string is passed as-is.
            notifyAll(new CustomObserverMessages.ForceRebuildMessage(e, "", this));
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Done";
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override bool allowBroadcast()
        {

            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8  ;
        }
    }
}
