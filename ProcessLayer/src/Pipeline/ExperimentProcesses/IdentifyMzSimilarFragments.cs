/*
 * Defines a pipeline experiment process that leaves the experiment unchanged, reports an empty
 * string as its name and allows broadcast.
 */
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using EnvironmentVariables;
using Genesis.TransferObjects;
using FragLib;
using ProteomicsTools.SpeclibCaching;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class IdentifyMzSimilarFragments : AbstractExperimentProcess
    {
        /// <summary>
        /// Does nothing; the process runs as an empty step.
        /// </summary>
        internal override void execute(ref Experiment e)
        {

        }

        #region AbstractExperimentProcess member functions


        public override void abort()
        {
        }

        /// <summary>
        /// GenerateRunSummaryInfo returns a progress message here, but this process returns an
        /// empty string.
        /// </summary>
        public override string getName()
        {
            return "";
        }

        /// <summary>
        /// Broadcast is allowed, as in GenerateRunSummaryInfo.
        /// </summary>
        public override bool allowBroadcast()
        {
            return true;
        }
        #endregion
    }
}
