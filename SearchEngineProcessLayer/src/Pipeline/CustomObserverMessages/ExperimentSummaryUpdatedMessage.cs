/*
 * Observer message whose value is an experiment, sent by the pipeline once its experiment
 * post-processes have run; the Experiment property casts Value back.
 */
using ObserverLib;
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Pipeline.CustomObserverMessages
{
    public class ExperimentSummaryUpdatedMessage
        : ObserverMessage
    {
        public ExperimentSummaryUpdatedMessage(Experiment exp, object sender)
            : base(exp, "Experiment Summary updated", sender)
        { }

        public Experiment Experiment
        {
            get
            {
                return (Experiment)Value;
            }
        }
    }
}
