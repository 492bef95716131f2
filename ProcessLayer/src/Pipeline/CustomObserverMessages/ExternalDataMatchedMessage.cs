/*
 * A message type for the observer mechanism; its constructor hands value, text and sender
 * unchanged to the ObserverMessage base.
 */
using System;
using Genesis.TransferObjects;
using ObserverLib;

namespace ProcessLayer.Pipeline.CustomObserverMessages
{
  public class ExternalDataMatchedMessage : ObserverMessage
  {
    public ExternalDataMatchedMessage(Object value, String text, Object sender) : base(value,text, sender){}
  }

}
