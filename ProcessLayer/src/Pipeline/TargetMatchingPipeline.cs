/*
 * Pipeline that matches an experiment's runs against a target file. It registers
 * ResetTargetProteins and then IdentifyTargetProteins as run processes, in that order, and
 * PipelineDoneProcess as the post-process.
 */
namespace ProcessLayer.Pipeline
{
    using EnvironmentVariables;
    using Genesis.TransferObjects;
    using Genesis.TransferObjects.Enums;
    using ProcessLayer.Pipeline.ExperimentProcesses;
    using ProcessLayer.Pipeline.RunProcesses;

    public class TargetMatchingPipeline : AbstractPipeline
    {
        private string targetFile;

        public TargetMatchingPipeline(Experiment exp, TargetType type, string targetFile, bool matchSiblingPrecursors) : base(exp)
        {
            this.targetFile = targetFile;
            addRunProcess(new ResetTargetProteins());
            addRunProcess(new IdentifyTargetProteins(targetFile, type, matchSiblingPrecursors));
            addPostProcess(new PipelineDoneProcess());
        }

        public override string getName()
        {
            return "Matching targets";
        }

        public override bool allowBroadcast()
        {
            // Broadcast is allowed only when the installed software version is at least ANALYSE.
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= Util.SoftwareType.ANALYSE;
        }
    }
}
