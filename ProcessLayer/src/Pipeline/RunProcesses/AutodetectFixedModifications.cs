/*
 * A pipeline step whose execute leaves the run unchanged and returns true. Abort only sets the
 * inherited abortProcess flag, and broadcasting is tied to the software version.
 */
using Genesis.TransferObjects;

namespace ProcessLayer.Pipeline.RunProcesses
{
    /// <summary>
    /// Does nothing and always reports success, so the pipeline stays in step.
    /// </summary>
    public class AutodetectFixedModifications: AbstractRunProcess
    {
        internal override bool execute(ref LcRun run, int runNr)
        {
            // Returns true even when abortProcess has been set.
            return true;
        }

        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            return "Applying Fixed Modifications...";
        }

        public override bool allowBroadcast()
        {
            // This is an ordered enum comparison, so DEVELOPER and every version type ranked above
            // it allow broadcast.
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= EnvironmentVariables.SoftwareVersionType.DEVELOPER;
        }
    }
}
