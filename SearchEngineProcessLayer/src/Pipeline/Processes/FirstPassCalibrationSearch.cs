/*
 * Runs a quick first calibration pass over a fixed number of scans of one run and recalibrates
 * from it before the full calibration search. It uses the algorithm stored on the run and keeps
 * one PSM per original scan. It filters those by temporary FDR against the calibration search
 * space and calls doRecalibration with true. The algorithm's dictionary and per-bucket match list
 * are reset afterwards, so the next search does not start from first pass state.
 */
using MessageLoggerNS;
using SearchEngineProcessLayer.FDRmethods;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using SearchEngineProcessLayer.Searching;
using SearchEngineProcessLayer.Settings;
using System;
using System.Collections.Generic;
using SearchEngineProcessLayer.Recalibration;
using ObserverLib;
using EnvironmentVariables;
using System.Diagnostics;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Pipeline.Processes
{
    class FirstPassCalibrationSearch:AbstractProcess
    {
        public FirstPassCalibrationSearch():base()
        {
        }

        internal override void execute(ref Run run, int runNr, int nrOfProcesses, ref int nrOfFinishedProcesses)
        {
            MessageLogger.getInstance().logLine("FIRST PASS CALIBRATION SEARCH", ErrorLevel.IMPORTANT, MessageType.INFO, null, run.getChannel());
            Console.WriteLine("\nFIRST PASS CALIBRATION SEARCH");
            // A fixed count handed to doFirstPassSearch; it is not read from any settings.
            int firstPassScans = 1000;
            notifyAll(new StatusBarMessage("Run " + (runNr + 1) + "/" + run.getParent().runPerMZRange.Count + ": First pass calibration search (" + 100 * (0 / nrOfProcesses) + "%)", this));
            Console.WriteLine("Numbers of first pass scans used: " + firstPassScans);
            Stopwatch firstPassWatch = Stopwatch.StartNew();

            SearchAlgorithm searchAlgorithm = PrepareSearch(run);
            List<PSMObject> results = DoSearch(searchAlgorithm, ref run, firstPassScans);
            List<PSMObject> keepOnlyOne = ((SearchAlgorithmMoreScalable)searchAlgorithm).KeepOnlyOnePerOriginalScan(results);
            List<PSMObject> allResults = SimpleFDR.CalculateTemporaryFDR(keepOnlyOne, SearchSpaceManagerStrategy.getSearchSpaceManager(run.getParent().calibrationSearchSpaceID), DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL), run, SearchEngineGlobalSettings.getInstance().getPSMFDR());

            firstPassWatch.Stop();
            EnvironmentVariables.Util.FlushFullGC(false, false);
            Console.WriteLine("The number of peptides identified during first pass calibration search with FDR <= " + SearchEngineGlobalSettings.getInstance().getPSMFDR() + " is " + allResults.Count + " [ " + firstPassWatch.Elapsed.TotalSeconds + " s]");

            //Performing recalibration
            Recalibration.Recalibration.doRecalibration(ref run, allResults, true);
            nrOfFinishedProcesses++;
            // Unlike the calibration search, no results object is stored on the run; the algorithm
            // state gathered in this pass is cleared instead.
            searchAlgorithm.resetDictionary();
            searchAlgorithm.EmptyMatchesPerBucketList();

            notifyAll(new UpdateGUIMessage(run, "First pass calibration search done", this));
        }

        public override void abort()
        {
            //Do nothing for now
        }

        public override String getName()
        {
            return "First pass calibration search...";
        }

        public SearchAlgorithm PrepareSearch(Run run)
        {
            SearchAlgorithmMoreScalable searchAlgorithm = (SearchAlgorithmMoreScalable)run.searchAlgorithm;
            return searchAlgorithm;
        }

        /// <summary>
        /// Takes the run by ref, though only run.index is read.
        /// </summary>
        public List<PSMObject> DoSearch(SearchAlgorithm sa, ref Run run, int firstPassScans)
        {
            Console.WriteLine("First pass calibration search");
            return sa.doFirstPassSearch(firstPassScans, run.index);
        }
    }
}
