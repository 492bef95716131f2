/*
 * Status message with no value; the pipeline sends empty text to clear the progress bar.
 */
using ObserverLib;

namespace SearchEngineProcessLayer.Pipeline.CustomObserverMessages
{
    public class StatusBarMessage
        : ObserverMessage
    {
        public StatusBarMessage(string message, object sender)
            : base(null, message, sender)
        { }
    }
}
