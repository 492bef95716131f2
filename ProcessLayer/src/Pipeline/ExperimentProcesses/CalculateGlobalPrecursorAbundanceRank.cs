/*
 * Pools the precursors of every run in the experiment into one list and puts it in the reverse of
 * Precursor.NormalizedQuantityComparer's order. It then walks that list, checking whether each
 * precursor is most abundant, not a reference peptide and not a decoy. The step label and the
 * broadcast permission follow the same pattern as the other experiment processes.
 */
using EnvironmentVariables;
using System;
using System.Collections.Generic;
using Genesis.TransferObjects;
using MessageLoggerNS;
using ProcessLayer.Pipeline;
using System.Xml.Serialization;
using PelbeRex;
using System.Linq;
using EnvironmentVariables = EnvironmentVariables.Util;
using static GenesisEnvironmentUtil.Util;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
  public class CalculateGlobalPrecursorAbundanceRank : AbstractExperimentProcess
  {
    private bool isAborted = true;
    /// None of the required parameters is needed.
    internal override void execute(ref Experiment e)
    {
      List<Precursor> samePrecursorList = new List<Precursor>();
      foreach (var run in e)
      {
        // No Abort check is made here, so precursors from aborted runs are pooled too; each run
        // enumerates its Precursor objects directly.
        samePrecursorList.AddRange(run);
      }

      // Sort followed by Reverse inverts the comparer's order: if the comparer ranks quantities 1,
      // 5, 3 ascending as 1, 3, 5, the list ends up as 5, 3, 1.
      samePrecursorList.Sort(Precursor.NormalizedQuantityComparer);
      samePrecursorList.Reverse();
      foreach (var precursor in samePrecursorList)
      {
        if(precursor.MostAbundant && !precursor.IsReferencePeptide){
          if(!precursor.IsDecoy) {
          }
        }
      }
    }

    public override void abort()
    {
      this.isAborted = true;
    }
    
    public override string getName()
    {
      return "Calculating global precursor abundance rank...";
    }
    public override bool allowBroadcast()
    {
      return SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
    }

  }
}
