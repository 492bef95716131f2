/*
 * Abstract base for experiment pre-processes; adds nothing to AExperimentProcess.
 */
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Pipeline.PreProcesses.ExperimentPreProcesses
{
    public abstract class AbstractExperimentPreProcess : AExperimentProcess
    {
        protected AbstractExperimentPreProcess() { }
    }
}
