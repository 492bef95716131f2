/*
 * Creates one Run per separated run block of the SuperRun's raw data. The blocks are ordered by
 * precursor window center, so run numbers rise with the window center. Each Run takes the mass
 * analyzer types from the raw file results, so RawFileProcessing must have set those first.
 * Observers are then told to refresh the GUI and the SuperRun summary.
 */
using MessageLoggerNS;
using SearchEngine_TransferObjects;
using System.Collections.Generic;
using System.Linq;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using SearchEngineProcessLayer.RawFileAccess;

namespace SearchEngineProcessLayer.Pipeline.PreProcesses.SuperRunPreProcesses
{
    public class DivideSuperRunInRuns : AbstractSuperRunPreProcess
    {

        internal override void executeSuperRun(ref SuperRun run, int runNr)
        {
            MessageLogger.getInstance().logLine("DIVIDE SUPERRUN IN RUNS", ErrorLevel.IMPORTANT, MessageType.GENERAL, null, run.getChannel());

            List<SeparatedRunData> miniruns = DataManager.callOpenManager(run, DataManagerLoadingType.FULL).sepRunData;

            // Sorting makes the index match window order: centers 600, 400 and 500 become runs 0
            // (400), 1 (500) and 2 (600).
            List<SeparatedRunData> orderedList = miniruns.OrderBy(srd => srd.precWindowCenter).ToList();
            for(int i = 0; i < orderedList.Count; i++)
            {
                SearchEngine_TransferObjects.Run r = new SearchEngine_TransferObjects.Run(i, orderedList[i].precWindowCenter, run.rawFileResults.ms1MassAnalyzerType, run.rawFileResults.ms2MassAnalyzerType);
                run.addRun(r);
            }

            // The GUI and summary messages are sent only after every Run has been added.
            notifyAll(new UpdateGUIMessage(run, "SuperRun divided", this));
            notifyAll(new SuperRunSummaryUpdatedMessage(run, this));

        }
        public override void abort()
        {
        }

        public override string getName()
        {
            return "Divide superrun into runs";
        }
    }

    
}
