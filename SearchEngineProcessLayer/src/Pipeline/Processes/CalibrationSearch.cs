/*
 * Runs the full calibration search of one run on its first MS2 file and then recalibrates the run
 * from the result. PrepareSearch takes the algorithm placed on the run by
 * PrepareCalibrationSearches and updates its calibration object from the run. Matches are reduced
 * to one per original scan and filtered by temporary FDR against the calibration search space.
 * They are stored as CalibrationResults and passed to doRecalibration with false, where the first
 * pass passes true.
 */
using MessageLoggerNS;
using SearchEngineProcessLayer.FDRmethods;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using SearchEngineProcessLayer.Reporting;
using SearchEngineProcessLayer.Searching;
using SearchEngineProcessLayer.Settings;
using System;
using System.Collections.Generic;
using QualityControl.Utils;
using System.Linq;
using SearchEngineProcessLayer.Recalibration;
using ObserverLib;
using EnvironmentVariables;
using System.Diagnostics;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Scoring;

namespace SearchEngineProcessLayer.Pipeline.Processes
{
    class CalibrationSearch:AbstractProcess
    {
        public CalibrationSearch():base()
        {
        }

        internal override void execute(ref Run run, int runNr, int nrOfProcesses, ref int nrOfFinishedProcesses)
        {
            MessageLogger.getInstance().logLine("CALIBRATION SEARCH", ErrorLevel.IMPORTANT, MessageType.INFO, null, run.getChannel());
            Console.WriteLine("\nCALIBRATION SEARCH");
            // The percentage is integer arithmetic on 0 / nrOfProcesses, so the status bar shows
            // 0%.
            notifyAll(new StatusBarMessage("Run " + (runNr + 1) + "/" + run.getParent().runPerMZRange.Count + ": Calibration search (" + 100 * (0 / nrOfProcesses) + "%)", this));
            Stopwatch calibrationSearchWatch = Stopwatch.StartNew();


            SearchAlgorithm searchAlgorithm = PrepareSearch(run);
            List<PSMObject> results = DoSearch(searchAlgorithm, ref run);
            List<PSMObject> keepOnlyOnePerOrganalSpectrum = ((SearchAlgorithmMoreScalable)searchAlgorithm).KeepOnlyOnePerOriginalScan(results);
            List<PSMObject> allResults = SimpleFDR.CalculateTemporaryFDR(keepOnlyOnePerOrganalSpectrum, SearchSpaceManagerStrategy.getSearchSpaceManager(run.getParent().calibrationSearchSpaceID), DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL), run, SearchEngineGlobalSettings.getInstance().getPSMFDR());

            calibrationSearchWatch.Stop();
            // The stored count is after FDR filtering, and the elapsed time excludes the
            // recalibration that follows.
            run.calibrationResults = new CalibrationResults(allResults.Count, searchAlgorithm.NrOfMatchesPerBucket, calibrationSearchWatch.Elapsed.TotalSeconds);
            ((SearchAlgorithmMoreScalable)searchAlgorithm).closeWriters();
            EnvironmentVariables.Util.FlushFullGC(false, false);
            Console.WriteLine("The number of peptides identified during calibration with FDR <= " + SearchEngineGlobalSettings.getInstance().getPSMFDR() + " is " + allResults.Count + " [ " + calibrationSearchWatch.Elapsed.TotalSeconds + " s]");

            //Performing recalibration
            Recalibration.Recalibration.doRecalibration(ref run, allResults, false);
            
            nrOfFinishedProcesses++;
            
            // A summary update for the parent super run is sent, not a GUI update for the run.
            notifyAll(new SuperRunSummaryUpdatedMessage(run.getParent(), this));
        }

        public override void abort()
        {
            //Do nothing for now
        }

        public override String getName()
        {
            return "Calibration search...";
        }

        public SearchAlgorithm PrepareSearch(Run run)
        {
            SearchAlgorithmMoreScalable searchAlgorithm = (SearchAlgorithmMoreScalable)run.searchAlgorithm;
            searchAlgorithm.UpdateCalibrationObject(run);
            return searchAlgorithm;
        }

        public  List<PSMObject> DoSearch(SearchAlgorithm sa, ref Run run)
        {
            List<PSMObject> results = new List<PSMObject>();
            // Only ms2files[0] is searched, and every access goes through
            // DataManager.callOpenManager with FULL loading.
            for (int BlockIndex = 0; BlockIndex < DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL).sepRunData[(int)run.index].ms2files[0].Buckets.Length; BlockIndex++)
            {
                Console.WriteLine("Calibration search: block " + (BlockIndex + 1) + " of " + DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL).sepRunData[(int)run.index].ms2files[0].Buckets.Length);
                results.AddRange(sa.doSearchAndKeepBestPSMPerScan(0, DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL).sepRunData[(int)run.index].ms2files[0].Buckets[BlockIndex], DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL).sepRunData[(int)run.index].ms2files[0].getScansOfBlock(BlockIndex), run.index));
            }
            return results;
        }
    }
}
