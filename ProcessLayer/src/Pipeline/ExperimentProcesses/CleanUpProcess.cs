/*
 * Releases experiment data at a scope chosen by the constructor's Type, then forces a full garbage
 * collection. Null clears the whole experiment, typeof(LcRun) clears each run, and any other Type
 * clears nothing but still triggers the collection.
 */
using System;
using Genesis.TransferObjects;
using MessageLoggerNS;
using ProcessLayer.Pipeline;
using EnvironmentVariables;
using static GenesisEnvironmentUtil.Util;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
  /// <summary>
  /// Releases the data held by the experiment or by its runs.
  /// </summary>
  public class CleanUpProcess:AbstractExperimentProcess
  {
    private Type level;
    
    public CleanUpProcess(Type level = null)
    {
      this.level = level;
    }

    /// <param name="e">
    ///     Genesis Experiment.
    /// </param>
    internal override void execute(ref Experiment e)
    {
      if(level==null) {
        e.clearAll();
        // These counters are static, so they are shared beyond this experiment. They are reset
        // here along with the experiment's own invalid count.
        FragmentIon.invalidFragmentIonTypeCount = 0;
        FragmentIon.invalidFragmentDeltaMzCount = 0;
        e.invalidPrecursorCount =0;
      }else if(level == typeof(LcRun)) {
        foreach(LcRun run in e) {
          run.clearAll();
        }
      }
      EnvironmentVariables.Util.FlushFullGC();
    }
    
    public override void abort()
    {
    }
    
    public override string getName()
    {
      return "Cleaning Up...";
    }
    
    public override bool allowBroadcast()
    {
      return SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
    }

  }
}
