using Genesis.TransferObjects;
using ObserverLib;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    /// <summary>
    /// One step applied to the whole experiment after all per-run steps.
    /// </summary>
    public abstract class AbstractExperimentProcess : Observable
    {
        /// <summary>
        /// executes the current experiment process and a pass-by-reference (operates on the reference)
        /// allows us to alter/operate on the references experiment object without returning a new object
        /// </summary>
        /// <param name="e"></param>
        internal abstract void execute(ref Experiment e);

        public abstract void abort();
        public abstract string getName();

        /// <summary>
        /// When true, the pipeline logs the step name to the GUI before running it.
        /// </summary>
        public abstract bool allowBroadcast();
    }
}
