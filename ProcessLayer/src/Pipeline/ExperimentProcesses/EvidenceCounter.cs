/*
 * Increments the evidence count in the metadata of every significant, valid precursor in each
 * non-aborted run. A failure on one precursor is logged as FATAL with its stack trace and does not
 * stop the others. Below AGENT_V8 the step reports an empty name and disallows broadcast.
 */
using System;
using Genesis.TransferObjects;
using System.Linq;
using PelbeRex.Stats;
using MessageLoggerNS;
using ProcessLayer.Pipeline;
using FragLib.Digest;
using BGSRawAPI;
using PelbeRex;
using EnvironmentVariables;
using static GenesisEnvironmentUtil.Util;


namespace ProcessLayer.Pipeline.ExperimentProcesses
{
  /// <summary>
  /// Counts the evidence of significant, valid precursors.
  /// </summary>
  public class EvidenceCounter : AbstractExperimentProcess
  {
    internal override void execute(ref Experiment e)
    {
      foreach (LcRun run in e)
      {
        if (run.Abort) continue;
        int count = run.Count();
        for (int j = 0; j < count; ++j)
        {
          try
          {
            var precursor = run[j];
            if (precursor.IsSignificant && !precursor.Invalid)
            {
              // The count is incremented, never reset here, so running the step again on the same
              // experiment adds to it.
              precursor.PrecursorMeta.EvidenceCount++;
            }
          }
          catch (Exception ex)
          {
            MessageLogger.getInstance().logLine(ex.StackTrace, ErrorLevel.FATAL, MessageType.DEVELOPER, ex,
              e.getMessageChannel());
          }
        }
      }
    }
    
    public override void abort()
    {
    }
    
    public override string getName()
    {
      if(SOFTWAREVERSION>=SoftwareVersionType.AGENT_V8)
        return "Counting precursor evidence...";
      else
        return "";
    }
      
    public override bool allowBroadcast()
    {
      return SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
    }

  }
}
