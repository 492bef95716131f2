/*
 * A message type for the observer mechanism whose constructor passes value, text and sender
 * unchanged to the ObserverMessage base constructor.
 */
using System;
using Genesis.TransferObjects;
using ObserverLib;

namespace ProcessLayer.Pipeline.CustomObserverMessages
{
  public class ForceRebuildMessage : ObserverMessage
  {
    private bool done = false;
    public ForceRebuildMessage(Object value, String text, Object sender)
      : base (value, text, sender)
    {    
    }
  }

}
