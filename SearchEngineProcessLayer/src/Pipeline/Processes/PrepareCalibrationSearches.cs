/*
 * Creates the search algorithm for the calibration searches of one run, passing true to the
 * SearchAlgorithmMoreScalable constructor. It installs an Andromeda scoring function built with
 * the run's m2MassCalibration. The algorithm is stored on run.searchAlgorithm, where
 * FirstPassCalibrationSearch and CalibrationSearch pick it up.
 */
using MessageLoggerNS;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using SearchEngineProcessLayer.Searching;
using SearchEngineProcessLayer.Settings;
using SearchEngine_TransferObjects;
using System.Collections.Generic;

namespace SearchEngineProcessLayer.Pipeline.Processes
{
    class PrepareCalibrationSearches:AbstractProcess
    {
        public override void abort()
        {
            throw new System.NotImplementedException();
        }

        public override string getName()
        {
            return "Preparing calibration searches...";
        }

        internal override void execute(ref Run run, int runNr, int nrOfProcesses, ref int nrOfFinishedProcesses)
        {
            MessageLogger.getInstance().logLine("PREPARING CALIBRATION SEARCHES", ErrorLevel.IMPORTANT, MessageType.INFO, null, run.getChannel());
            
            //Do it such that it uses the search space (a Dictionary) that is already there
            SearchAlgorithmMoreScalable searchAlgorithm = new SearchAlgorithmMoreScalable(run, true);
            // The scoring function is set through the ScanModifiedPeptideMatch type rather than on
            // this algorithm; PrepareMainSearch sets it again later.
            ScanModifiedPeptideMatch.SetScoringFunction(new SearchEngineProcessLayer.Scoring.AndromedaScore() { MassCalibration = run.m2MassCalibration });
            run.searchAlgorithm = searchAlgorithm; 

            nrOfFinishedProcesses++;
        }
    }
}
