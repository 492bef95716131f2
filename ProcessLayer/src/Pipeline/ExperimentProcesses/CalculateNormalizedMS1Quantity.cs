/*
 * For each non-aborted run, computes the median MS1 quantity of that run alone and stores it on
 * the run. It then divides every fragment group's MS1Quantity by that median and finally prints
 * peak working-set memory to the console.
 */
using EnvironmentVariables;
using System;
using Genesis.TransferObjects;
using System.Collections.Generic;
using MessageLoggerNS;
using ProcessLayer.Pipeline;
using System.Xml.Serialization;
using PelbeRex;
using ProcessLayer.SummaryStatistics;
using static GenesisEnvironmentUtil.Util;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
  public class CalculateNormalizedMS1Quantity : AbstractExperimentProcess
  {
    /// <param name="experiment">
    ///     Genesis Experiment.
    /// </param>
    internal override void execute(ref Experiment experiment)
    {
      foreach (var run in experiment)
      {
        if(run.Abort) continue;
        MedianMS1QuantityCalculator calculator = new MedianMS1QuantityCalculator();
        // The list holds only this run, so the median is per run rather than across the
        // experiment.
        float medianMS1Quantity = calculator.getMedianMS1Quantity(new List<LcRun>{run});
        run.MedianMS1Quantity = medianMS1Quantity;
        foreach(var precursor in run) {
          foreach(var fragmentGroup in precursor) {
            // Example: MS1Quantity 2000 with median 500 gives 4. This is floating-point division,
            // so a zero median yields infinity or NaN rather than an exception.
            fragmentGroup.NormalizedByRunMedianQuantity = fragmentGroup.MS1Quantity / run.MedianMS1Quantity;
          }
        }
      }
      global::System.Console.WriteLine(EnvironmentVariables.Util.getPeakWorkingSetMemory());
    }

    public override void abort()
    {
    }
    
    public override string getName()
    {
      return "Calculating MS1 Quantity...";
    }
    
    public override bool allowBroadcast()
    {
      return SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
    }
  }
}
