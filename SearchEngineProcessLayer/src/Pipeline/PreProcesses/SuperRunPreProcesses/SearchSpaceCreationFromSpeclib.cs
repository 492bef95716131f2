/*
 * Sets up the search space of a super run from spectral libraries instead of a protein digest. The
 * ID is derived from the library paths and written to both the main and the calibration ID fields,
 * so the calibration and main searches share one space. The library-based manager runs
 * CreateSearchSpace only when the ID is not yet registered. The run's results are then filled with
 * its target and decoy peptide counts, and the elapsed time is printed.
 */
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using MessageLoggerNS;

namespace SearchEngineProcessLayer.Pipeline.PreProcesses.SuperRunPreProcesses
{
    class SearchSpaceCreationFromSpeclib : AbstractSuperRunPreProcess
    {
        private List<string> speclibPaths;
        /// <summary>
        /// Passed to addSearchSpaceManager together with the library paths, but it has no part in
        /// the ID, which comes from speclibPaths alone.
        /// </summary>
        private string irtPeptideSpeclibPath;

        public SearchSpaceCreationFromSpeclib(List<string> speclibPath, string irtPeptideSpeclibPath) :base()
        {
            this.speclibPaths = speclibPath;
            this.irtPeptideSpeclibPath = irtPeptideSpeclibPath;
        }

        public override void abort()
        {
            throw new NotImplementedException();
        }

        public override string getName()
        {
            return "Creating search space from spectral library...";
        }

        internal override void executeSuperRun(ref SuperRun run, int runNr)
        {
            // Stop watch
            Stopwatch stopWatch = Stopwatch.StartNew();
            MessageLogger.getInstance().logLine("CREATE SEARCH SPACE", ErrorLevel.IMPORTANT, MessageType.INFO, null, run.getChannel());

            string searchSpaceID = CreateSearchSpaceFromSpeclib.getID(speclibPaths);
            run.calibrationSearchSpaceID = searchSpaceID;
            run.searchSpaceID = searchSpaceID;

            CreateSearchSpaceFromSpeclib searchSpaceManager;

            // Both branches call addSearchSpaceManager to get the manager; only an ID not yet
            // registered triggers CreateSearchSpace.
            if (!SearchSpaceManagerStrategy.searchSpaceManager.ContainsKey(searchSpaceID))
            {
                searchSpaceManager = CreateSearchSpaceFromSpeclib.addSearchSpaceManager(speclibPaths, irtPeptideSpeclibPath);
                searchSpaceManager.CreateSearchSpace();
            }
            else
            {
                searchSpaceManager = CreateSearchSpaceFromSpeclib.addSearchSpaceManager(speclibPaths, irtPeptideSpeclibPath);
            }
                      
            // A new SearchSpaceResults is created even on reuse, holding only the two peptide
            // counts, each cast to ulong.
            run.searchSpaceResults = new SearchSpaceResults();
            run.searchSpaceResults.totalIMPG = (ulong)searchSpaceManager.nrOfTargetPeptides;
            run.searchSpaceResults.totalDecoyIMPG = (ulong)searchSpaceManager.nrOfDecoyPeptides;

            // Output time the creation of the search space took to Console
            stopWatch.Stop();
            Console.WriteLine("Execution time for search space creation [sec]: " + stopWatch.Elapsed.TotalSeconds);
        }
    }
}
