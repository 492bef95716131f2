/*
 * Finds, for every precursor of every non-aborted run, the strongest MS1 evidence per fragment
 * group and across the whole precursor. Each run is loaded from cache first and written back to
 * cache afterwards. Precursors are processed one at a time under a debugger and in parallel
 * otherwise. Each call of calculatePrecursorApex touches only the precursor it is given and that
 * precursor's groups and spectra, so the parallel calls share nothing but the useOnlyApexPSM flag.
 * An exception inside a run is logged, and processing moves on to the next run.
 */
using System;
using Genesis.TransferObjects;
using System.Linq;
using PelbeRex.Stats;
using MessageLoggerNS;
using ProcessLayer.Pipeline;
using FragLib.Digest;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Threading.Tasks;
using EnvironmentVariables;
using System.Diagnostics;
using static GenesisEnvironmentUtil.Util;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
  /// <summary>
  /// Determines the MS1 apex spectrum and MS1 quantity of each precursor charge state.
  /// </summary>
  public class CalculateMS1ElutionProperties : AbstractExperimentProcess
  {
    /// <param name="experiment">
    ///     Genesis Experiment.
    /// </param>
    internal override void execute(ref Experiment experiment)
    {
      // The cast is outside the try block, so a profile of another type throws
      // InvalidCastException and stops the whole step, not just one run.
      bool useOnlyApexPSM = ((AnalysisProperties.AnalysisPropertiesProfile)experiment.AnalysisProfile).getUseOnlyApexPSM();
      foreach (LcRun run in experiment)
      {
        // The cache is loaded before the Abort check, and toCache below runs regardless of Abort,
        // so every run is written back.
        run.loadCache();
        if(!run.Abort)
        {
          try
          {
            int count = run.Count();
            var list = run.getPrecursors();
            // The sequential branch walks the run by index so the work can be stepped through. The
            // parallel branch iterates getPrecursors instead.
            if (Debugger.IsAttached)
            {
              for (int i = 0; i < count; ++i)
              {
                Precursor precursor = run[i];
                calculatePrecursorApex(precursor, useOnlyApexPSM);
              }
            }
            else
            {
              // Parallel.ForEach reports a failure in any precursor as an AggregateException. The
              // catch below logs it, and precursors not yet processed in that run are left
              // unchanged.
              Parallel.ForEach(list, (precursor) =>
             {
               calculatePrecursorApex(precursor, useOnlyApexPSM);
             });
            }
          }
          catch (Exception ex)
          {
            MessageLogger.getInstance().logLine(ex.Message, ErrorLevel.EXCEPTION, MessageType.DEVELOPER, ex,
              experiment.getMessageChannel());
          }
        }
        run.toCache();
      }
    }
    
    /// <summary>
    /// Chooses an apex spectrum per fragment group and an apex group for the precursor. Only
    /// spectra that are significant or decoy are counted.
    /// </summary>
    private void calculatePrecursorApex(Precursor precursor, bool useOnlyApexPSM){
      FragmentGroup maxMS1Group = null;
      // Tracks the highest Ms1Quantity over all groups of the precursor, not per group, to pick
      // ApexChannel.
      double maxMaxMS1Quantity = double.NaN;
      foreach(FragmentGroup fragmentGroup in precursor) {
        List<MS2Spectra> spectras = new List<MS2Spectra>();
        double quantity = double.NaN;
        // These are sentinel values. They stay at MaxValue and MinValue when no counted spectrum
        // has a non-NaN MS1ApexRT.
        double minRt = double.MaxValue;
        double maxRt = double.MinValue;
        MS2Spectra maxMS2Spectra = null;
        foreach(MS2Spectra ms2 in fragmentGroup ) {
          // Every spectrum is copied before the filter, so the removal loop later also sees
          // spectra that were skipped as not significant.
          spectras.Add(ms2);
          if(!ms2.Significant && !ms2.isDecoy) continue;
          // The first counted spectrum seeds the maximum even when its quantity is NaN, and the
          // next counted one replaces a NaN seed. Later values win ties because of <=. For
          // quantities NaN, 3, 7, 7, the pick is the fourth spectrum.
          if(double.IsNaN(quantity)){
            quantity = ms2.Ms1Quantity;
            maxMS2Spectra = ms2;
          }else if(!double.IsNaN(ms2.Ms1Quantity) && quantity <= ms2.Ms1Quantity) {
            quantity = ms2.Ms1Quantity;
            maxMS2Spectra = ms2;
          }
          
          if(double.IsNaN(maxMaxMS1Quantity)){
            maxMaxMS1Quantity = ms2.Ms1Quantity;
            maxMS1Group = fragmentGroup;
          }else if (!double.IsNaN(ms2.Ms1Quantity) && maxMaxMS1Quantity <= ms2.Ms1Quantity){
            maxMaxMS1Quantity = ms2.Ms1Quantity;
            maxMS1Group = fragmentGroup;
          }
          
          // Only non-NaN apex RTs widen the range. Because the chosen apex always has an RT inside
          // the range, minRt and maxRt are set whenever that RT is a number.
          if(!double.IsNaN(ms2.MS1ApexRT)) {
            minRt = Math.Min(minRt, ms2.MS1ApexRT);
            maxRt = Math.Max(maxRt, ms2.MS1ApexRT);
          }
        }
        // If no spectrum in the group is counted, quantity stays NaN and the group's MS1Quantity
        // becomes NaN.
        fragmentGroup.MS1Quantity = (float)quantity;
        if(maxMS2Spectra!=null) {
          maxMS2Spectra.IsApex = true;
          // Example: apex RT 30, minRt 25, maxRt 32. The early difference is 5 > 4, so true; the
          // late difference is 2, so false. Each group with an apex overwrites both flags, so the
          // last such group decides them.
          precursor.HasEarlyBroadPeak = Math.Abs(maxMS2Spectra.MS1ApexRT - minRt) > 4;
          precursor.HasLateBroadPeak = Math.Abs(maxMS2Spectra.MS1ApexRT - maxRt) > 4;
          // Removal walks the copied list rather than the group itself, so the group is never
          // changed while it is being enumerated.
          foreach(MS2Spectra ms in spectras) {
            if(ms==maxMS2Spectra) continue;
            if(useOnlyApexPSM) {
              fragmentGroup.removeItem(ms);
            }
          }
        }
      }
      // ApexChannel keeps its previous value when no group has a counted spectrum.
      if(maxMS1Group!=null) {
        precursor.ApexChannel = maxMS1Group;
      }
    }

    public override void abort()
    {
    }
    
    public override string getName()
    {
      return "Calculating MS1 elution properties...";
    }
    
    public override bool allowBroadcast()
    {
      return SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
    }
  }
}
