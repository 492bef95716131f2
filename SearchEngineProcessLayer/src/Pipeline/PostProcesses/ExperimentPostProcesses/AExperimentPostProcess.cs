/*
 * Base for steps the pipeline runs once after the super-run loop.
 */
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    public abstract class AExperimentPostProcess
        : AExperimentProcess
    {
    }
}
