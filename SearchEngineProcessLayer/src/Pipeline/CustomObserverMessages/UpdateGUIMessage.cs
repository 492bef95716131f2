/*
 * Plain observer message the pipeline sends with a finished super run or experiment and a status
 * text.
 */
using ObserverLib;
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Pipeline.CustomObserverMessages
{
    public class UpdateGUIMessage
        : ObserverMessage
    {
        public UpdateGUIMessage(object value, string message, object sender)
            : base(value, message, sender)
        { }
    }
}
