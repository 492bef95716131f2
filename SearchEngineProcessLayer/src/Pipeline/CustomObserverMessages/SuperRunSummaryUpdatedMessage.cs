/*
 * Observer message whose value is a super run, sent by the pipeline after each super run finishes
 * with its execution time set; SuperRun casts Value back.
 */
using ObserverLib;
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Pipeline.CustomObserverMessages
{
    public class SuperRunSummaryUpdatedMessage
        : ObserverMessage
    {
        public SuperRunSummaryUpdatedMessage(SuperRun superrun, object sender)
            : base(superrun, "SuperRun Summary updated", sender)
        { }

        public SuperRun SuperRun
        {
            get
            {
                return (SuperRun)Value;
            }
        }
    }
}
