/*
 * Runs the main search of one run, one pass per MS2 file, with the algorithm that
 * PrepareMainSearch stored on the run. Each pass searches every bucket, keeps one PSM per original
 * scan and applies a temporary FDR against the main search space. The accepted PSMs feed the
 * modification scoring dictionary, while all kept PSMs are cached with their decoy flag through
 * StoreManager. Timing and per-bucket match counts go into run.searchResultsPerSearch; afterwards
 * the writers are closed and run.searchAlgorithm is cleared.
 */
using MessageLoggerNS;
using SearchEngineProcessLayer.FDRmethods;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using SearchEngineProcessLayer.Searching;
using SearchEngineProcessLayer.Settings;
using System;
using System.Collections.Generic;
using SearchEngineProcessLayer.Caching;
using ObserverLib;
using EnvironmentVariables;
using System.Diagnostics;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Reporting;
using SearchEngineProcessLayer.Scoring;
using QualityControl.Utils;
using SearchEngineProcessLayer.RawFileAccess;

namespace SearchEngineProcessLayer.Pipeline.Processes
{
    class ActualSearch:AbstractProcess
    {
        public ActualSearch():base()
        {
        }

        internal override void execute(ref Run run, int runNr, int nrOfProcesses, ref int nrOfFinishedProcesses)
        {
            Console.WriteLine("\nMAIN SEARCH");

            SearchAlgorithm searchAlgorithm = PrepareSearch(run);

            // The pass count is the length of run.searchResultsPerSearch, and pass i reads
            // ms2files[i] of this run in DoSearchOnFileI.
            for (int searchIndex = 0; searchIndex < run.searchResultsPerSearch.Length; searchIndex++)
            {
                MessageLogger.getInstance().logLine("PERFORMING MAIN SEARCH " + (searchIndex + 1), ErrorLevel.IMPORTANT, MessageType.INFO, null, run.getChannel());
                // Progress counts finished passes against nrOfProcesses, so index 1 with 5
                // processes gives 2 / 5 = 40%.
                var percentage = Math.Round(((100.0 * ((searchIndex + 1) / (double)nrOfProcesses))), 2);
                notifyAll(new StatusBarMessage("Run " + (runNr + 1) + "/" + run.getParent().runPerMZRange.Count + ": " + getSearchName(searchIndex) + " (" + percentage + "%)", this));

                Stopwatch mainSearchWatch = Stopwatch.StartNew();

                List<PSMObject> firstSearchMatches = DoSearchOnFileI(searchIndex, searchAlgorithm, run);

                List<PSMObject> keepOnlyOnePerPeptide = ((SearchAlgorithmMoreScalable)searchAlgorithm).KeepOnlyOnePerOriginalScan(firstSearchMatches);

                // The FDR-filtered list is used only for the dictionary update and the reported
                // count; the list cached below is the unfiltered one.
                List<PSMObject> resultOfFirstSearch = SimpleFDR.CalculateTemporaryFDR(keepOnlyOnePerPeptide, SearchSpaceManagerStrategy.getSearchSpaceManager(run.getParent().searchSpaceID), DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL), run, SearchEngineGlobalSettings.getInstance().getPSMFDR());

                //The updateDictionary function updates the dictionary used for caculating the score of the modifications.
                searchAlgorithm.updateDictionary(resultOfFirstSearch);

                if (!searchAlgorithm.allBucketsInRAM)
                {
                    ((SearchAlgorithmMoreScalable)searchAlgorithm).ResetPeptideBucketIndex();
                }

                // Every PSM kept per scan is cached, each tagged with whether its peptide is a
                // decoy in the main search space and with the run index.
                var cachedPSMPerFile = new List<CachedPSMObject>();
                foreach (var psm in keepOnlyOnePerPeptide)
                {
                    cachedPSMPerFile.Add(new CachedPSMObject(psm, SearchSpaceManagerStrategy.getSearchSpaceManager(run.getParent().searchSpaceID).IsDecoy(psm.peptide), run.index));
                }

                StoreManager.OrganizePSMObjects(run.getParent(), searchIndex, cachedPSMPerFile);

                StoreManager.CachePSMObjects(run.getParent(), searchIndex, true, false);

                //Memory related stuff
                EnvironmentVariables.Util.FlushFullGC(false, false);

                mainSearchWatch.Stop();

                // The bucket match counts are stored first and the list is then replaced by an
                // empty one, so the next pass counts from zero.
                run.searchResultsPerSearch[searchIndex] = new SearchResults(searchAlgorithm.NrOfMatchesPerBucket, mainSearchWatch.Elapsed.TotalSeconds, resultOfFirstSearch.Count);
                searchAlgorithm.numberOfMatchesPerBucket = new List<int>();
                Console.WriteLine("The number of PSMs identified with FDR (for subtraction) <= " + SearchEngineGlobalSettings.getInstance().getPSMFDR() + " is " + resultOfFirstSearch.Count + " [" + mainSearchWatch.Elapsed.TotalSeconds + " s]\n");

                if (searchIndex == 0)
                {
                    notifyAll(new UpdateGUIMessage(run, "First search done", this));
                }
                // Incremented once per pass, so a run with three MS2 files adds three to the
                // shared counter.
                nrOfFinishedProcesses++;
            }
            ((SearchAlgorithmMoreScalable)searchAlgorithm).closeWriters();
            run.searchAlgorithm = null;
            EnvironmentVariables.Util.FlushFullGC(false, false);
            notifyAll(new UpdateGUIMessage(run, "Search done", this));
        }

        public override void abort()
        {
            //Do nothing for now
        }

        public override String getName()
        {
            return "Main search...";
        }

        public SearchAlgorithm PrepareSearch(Run run)
        {
            SearchAlgorithmMoreScalable searchAlgorithm = (SearchAlgorithmMoreScalable)run.searchAlgorithm;
            return searchAlgorithm;
        }

        /// <summary>
        /// Indices 0 to 4 get ordinal names; higher ones fall back to a number, so index 6 reads
        /// "Search 7".
        /// </summary>
        string getSearchName(int search)
        {
            switch (search)
            {
                case 0:
                    return "First search";
                case 1:
                    return "Second search";
                case 2:
                    return "Third search";
                case 3:
                    return "Fourth search";
                case 4:
                    return "Fifth search";
                default:
                    return "Search " + (search + 1);
            }
        }


        /// <summary>
        /// Searches each bucket of MS2 file i in order and concatenates the results. The scans of a
        /// block come from getScansOfBlock with the same block index.
        /// </summary>
        public List<PSMObject> DoSearchOnFileI(int i, SearchAlgorithm sa, Run run)
        {
            List<PSMObject> results = new List<PSMObject>();
            MS2File ms2File = DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL).sepRunData[(int)run.index].ms2files[i];
            Console.WriteLine("Search on MS2 file " + (i + 1) + " of " + run.searchResultsPerSearch.Length);
            for (int BlockIndex = 0; BlockIndex < ms2File.Buckets.Length; BlockIndex++)
            {
                Console.WriteLine("Searching block " + (BlockIndex + 1) + " of " + ms2File.Buckets.Length);
                results.AddRange(sa.doSearchAndKeepBestPSMPerScan(i, ms2File.Buckets[BlockIndex], ms2File.getScansOfBlock(BlockIndex), run.index));
            }
            return results;
        }
    }
}
