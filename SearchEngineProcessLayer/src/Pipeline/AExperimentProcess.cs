/*
 * Experiment-wide step: the pipeline logs getName, then runs execute on its experiment by
 * reference.
 */
using SearchEngine_TransferObjects;
using ObserverLib;

namespace SearchEngineProcessLayer.Pipeline
{
    public abstract class AExperimentProcess : Observable
    {
        internal abstract void execute(ref Experiment exp);
        public abstract void abort();
        public abstract string getName();
    }
}
