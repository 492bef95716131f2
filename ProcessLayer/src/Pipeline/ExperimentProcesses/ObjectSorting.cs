/*
 * For each run in turn, this loads the run's cached data, sorts its precursors by normalized
 * quantity unless the run is aborted, and writes the run back to cache before moving on to the
 * next run.
 */
using System.Diagnostics.CodeAnalysis;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    using EnvironmentVariables;
    using Genesis.TransferObjects;

    /// <remarks>
    /// This process sorts the precursor objects of each run by their normalized quantity.
    /// </remarks>
    public class ObjectSorting:AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            foreach (LcRun candidate in e)
            {
                candidate.loadCache();
                if (!candidate.Abort)
                {
                    candidate.sortByNormalizedQuantity();
                }

                // Caching sits outside the Abort check, so aborted runs are also written back
                // after being loaded.
                candidate.toCache(true,true);
                
            }
            
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Sorting by quantity...";
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override bool allowBroadcast()
        {            
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8  ;
        }
    }
}
