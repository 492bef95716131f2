/*
 * A pipeline step whose execute is empty, so running it leaves the experiment unchanged. It
 * supplies only a display name, an empty abort, and the same AGENT_V8-or-later broadcast check.
 */
using EnvironmentVariables;
using Util = GenesisEnvironmentUtil.Util;
using System.IO;
using GenesisEnvironmentUtil;
using Genesis.TransferObjects;

namespace ProcessLayer.Pipeline.ExperimentProcesses 
{
    class LoadProteinSequenceInformation:AbstractExperimentProcess
    {
        override internal void execute(ref Experiment e)
        {
        }


        public override void abort()
        {
        }

        public override string getName()
        {
            return "Loading Fasta File...";
        }

        public override bool allowBroadcast()
        {
            return (int)Util.SOFTWAREVERSION >= (int)SoftwareVersionType.AGENT_V8;
        }    
    }
}
