/*
 * Converts each precursor's MS1 apex retention time into an observed iRT value through the run's
 * regression. Runs with no regression, and aborted runs, are skipped.
 */
using Genesis.TransferObjects;
using MessageLoggerNS;
using ProcessLayer.Pipeline;
using System.Xml.Serialization;
using DataLayer;
using ProteomicsTools;
using EnvironmentVariables;
using PelbeRex.Stats;
using PelbeRex;
using BGSRawAPI;
using static GenesisEnvironmentUtil.Util;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
  /// <summary>
  /// Calculate iRT value.
  /// </summary>
  public class CalculateiRT : AbstractExperimentProcess
  {
    /// <param name="experiment">
    ///     Genesis Experiment.
    /// </param>
    internal override void execute(ref Experiment experiment)
    {
      foreach (var run in experiment)
      {
        var regression = run.Regression;
        if (regression == null) continue;
        if (run.Abort) continue;
        foreach(var precursor in run) {
          // revert maps the retention time through the regression, and the double result is
          // narrowed to float.
          precursor.ObservediRT = (float)regression.revert(precursor.MS1ApexRT);
        }
      }
    }

    public override void abort()
    {
    }
    
    public override string getName()
    {
      return "Calculating iRT...";
    }
    public override bool allowBroadcast()
    {
      return SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
    }

  }
}
