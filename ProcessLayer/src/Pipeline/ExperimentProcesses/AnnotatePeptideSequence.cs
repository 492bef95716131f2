/*
 * An experiment process step that gives the pipeline its progress label through getName. Its abort
 * does nothing. It permits broadcasting only when SOFTWAREVERSION is at or above AGENT_V8.
 */
using EnvironmentVariables;
using Genesis.TransferObjects;
using MessageLoggerNS;
using ProcessLayer.Pipeline;
using System.Xml.Serialization;
using FragLib.Digest;
using EnvironmentVariables = EnvironmentVariables.Util;
using static GenesisEnvironmentUtil.Util;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
  public class AnnotatePeptideSequence : AbstractExperimentProcess
  {
    /// None of the required parameters is needed.
    internal override void execute(ref Experiment e)
    {
      Trypsin t = new Trypsin();
      foreach (LcRun run in e)
      {
        if(run.Abort) continue;
      }
    }

    public override void abort()
    {
    }
    
    public override string getName()
    {
      return "Annotating Peptide Sequence...";
    }

    public override bool allowBroadcast()
    {
      // The comparison relies on the ordering of SoftwareVersionType values, so AGENT_V8 and every
      // later value return true.
      return SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
    }
  }
}
