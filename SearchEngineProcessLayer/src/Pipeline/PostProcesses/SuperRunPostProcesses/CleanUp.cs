/*
 * Runs at the end of a SuperRun. It sets to null the buckets of the calibration and main search
 * space managers, then closes the run's full data manager.
 */
using MessageLoggerNS;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.SearchSpaceSpanning;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.SuperRunPostProcesses
{
    public class CleanUp : ASuperRunPostProcess
    {
        public override void abort()
        {
        }

        public override string getName()
        {
            return "Cleaning up..";
        }

        internal override void executeSuperRun(ref SuperRun superRun, int runNr)
        {
            MessageLogger.getInstance().logLine("CLEANING UP SUPERRUN", ErrorLevel.IMPORTANT, MessageType.GENERAL, null, superRun.getChannel());
			this.RemoveSearchSpacesFromRAM(superRun);
            DataManager.callOpenManager(superRun, DataManagerLoadingType.FULL).Close();
        }

        private void RemoveSearchSpacesFromRAM(SuperRun superRun)
        {
			// Both the calibration and the main search space manager of this run are emptied; they
			// are looked up by their separate IDs.
			SearchSpaceManagerStrategy.getSearchSpaceManager(superRun.calibrationSearchSpaceID).buckets = null;
			SearchSpaceManagerStrategy.getSearchSpaceManager(superRun.searchSpaceID).buckets = null;
        }
    }
}
