/*
 * Drops every superrun flagged Aborted from the experiment after nulling the bucket data of its
 * calibration and main search space managers and its FASTA reference. If no superrun is left, the
 * experiment records its peak working-set memory, is stopped and aborted, and an error is logged.
 * Observers are notified in both cases.
 */
using System.Collections.Generic;
using System.Linq;
using SearchEngine_TransferObjects;
using QualityControl.QCWriter;
using QualityControl.Enums;
using ObserverLib;
using QualityControl.Utils;
using SearchEngine_TransferObjects.CachingObjects;
using ProteomicsTools.Data;
using SearchEngineProcessLayer.Caching;
using static SearchEngineProcessLayer.Caching.StoreManager;
using MessageLoggerNS;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    class RemoveAbortedSuperRuns : AExperimentPostProcess
    {
        public override void abort()
        {
        }

        public override string getName()
        {
            return "Remove aborted runs from the experiment..";
        }

        internal override void execute(ref Experiment exp)
        {
            // The aborted runs are first copied into their own list, so the loop walks that copy
            // while removeItem changes the experiment.
            List<SuperRun> abortedSRs = exp.runs.ToList().Where(x => x.Aborted == true).ToList();
            foreach (SuperRun abortedSR in abortedSRs)
            {
                RemoveSearchSpacesFromRAM(abortedSR);
                //Remove the search space
                abortedSR.mainSearchFasta = null;
                //Remove superrun from experiment
                exp.removeItem(abortedSR);
            }
            // An experiment where every superrun was aborted ends here and is not run further as a
            // normal experiment.
            if (exp.Count == 0)
            {
                exp.PeakWorkingSetMemory = EnvironmentVariables.Util.getPeakWorkingSetMemory();
                exp.StopExp();
                exp.Abort();
                MessageLogger.getInstance().logLine("Experiment aborted because it contains no valid runs", ErrorLevel.TWO, MessageType.ERROR, null, exp.getChannel());
            }

            notifyAll(new CustomObserverMessages.UpdateGUIMessage(exp, "Aborted superruns removed from experiment", this));
        }
        /// <summary>
        /// Only the buckets of the two managers, looked up by the calibration and main search space
        /// IDs, are set to null.
        /// </summary>
        private void RemoveSearchSpacesFromRAM(SuperRun superRun)
        {
            SearchEngineProcessLayer.SearchSpaceSpanning.SearchSpaceManagerStrategy.getSearchSpaceManager(superRun.calibrationSearchSpaceID).buckets = null;
            SearchEngineProcessLayer.SearchSpaceSpanning.SearchSpaceManagerStrategy.getSearchSpaceManager(superRun.searchSpaceID).buckets = null;
        }
    }
}
