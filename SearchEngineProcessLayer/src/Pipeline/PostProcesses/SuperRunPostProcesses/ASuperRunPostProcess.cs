/*
 * Abstract base for super-run post-processes; adds nothing to ASuperRunProcess.
 */
namespace SearchEngineProcessLayer.Pipeline.PostProcesses.SuperRunPostProcesses
{
    public abstract class ASuperRunPostProcess : ASuperRunProcess
    {
        protected ASuperRunPostProcess() { }
    }
}
