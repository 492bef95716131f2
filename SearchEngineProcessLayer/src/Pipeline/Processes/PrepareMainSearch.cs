/*
 * Replaces the run's search algorithm with one built for the main search, passing false to the
 * constructor. It installs a new Andromeda scoring function with run.m2MassCalibration, read at
 * the time this process runs. In the speclib pipeline that is after both calibration searches, and
 * ActualSearch then uses the stored algorithm.
 */
using MessageLoggerNS;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using SearchEngineProcessLayer.Searching;
using SearchEngineProcessLayer.Settings;
using SearchEngine_TransferObjects;
using System.Collections.Generic;

namespace SearchEngineProcessLayer.Pipeline.Processes
{
    public class PrepareMainSearch : AbstractProcess
    {
        public override void abort()
        {
            throw new System.NotImplementedException();
        }

        public override string getName()
        {
            return "Preparing main search...";
        }

        internal override void execute(ref Run run, int runNr, int nrOfProcesses, ref int nrOfFinishedProcesses)
        {
            MessageLogger.getInstance().logLine("PREPARING MAIN SEARCHES", ErrorLevel.IMPORTANT, MessageType.INFO, null, run.getChannel());

            //Do it such that it uses the search space (a Dictionary) that is already there
            SearchAlgorithmMoreScalable searchAlgorithm = new SearchAlgorithmMoreScalable(run, false);
            ScanModifiedPeptideMatch.SetScoringFunction(new SearchEngineProcessLayer.Scoring.AndromedaScore() { MassCalibration = run.m2MassCalibration });
            // Overwrites the calibration algorithm that PrepareCalibrationSearches left on the
            // run.
            run.searchAlgorithm = searchAlgorithm;

            nrOfFinishedProcesses++;
        }
    }
}
