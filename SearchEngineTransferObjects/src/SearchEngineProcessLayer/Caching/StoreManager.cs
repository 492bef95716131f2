using ProteomicsTools.SpeclibCaching;
using SearchEngine_TransferObjects.CachingObjects;
using System.Collections.Generic;
using System.Linq;
using SearchEngine_TransferObjects;


namespace SearchEngineProcessLayer.Caching
{
    /// <summary>
    /// Holds, per superrun, one full PSM store and one FDR-filtered store for every search, both
    /// indexed by search number.
    /// </summary>
    public class StoreManager
    {
        private SearchStratificationStore[] fullStoresOfSearches;

        //Temporary store for the PSMs within a certain FDR for each fractionation level
        private SearchStratificationStore[] withinPSMFDRStoresOfSearches;

        /// <summary>
        /// Register a superrun with its own storemanager()
        /// There has to be only one storemanager per superrun
        /// </summary>
        /// <param name="superrun"></param>
        /// <returns></returns>
        public static void CreateStoreManager(SuperRun superrun)
        {
            // Registering the same superrun twice keeps the first manager, so its stores are never
            // replaced.
            if (!storeManagers.ContainsKey(superrun))
            {
                storeManagers.Add(superrun, new StoreManager(superrun));
            }
        }

        /// <summary>
        /// Registry of managers keyed by superrun; the static methods look the manager up here, so
        /// CreateStoreManager must run first or the lookups throw KeyNotFoundException.
        /// </summary>
        static Dictionary<SuperRun, StoreManager> storeManagers = new Dictionary<SuperRun, StoreManager>();

        //Constructor of the store-managers
        private StoreManager(SuperRun superrun)
        {
            // Both arrays are sized from nrOfSearches, so a search index at or past that count has
            // no store.
            fullStoresOfSearches = new SearchStratificationStore[superrun.nrOfSearches];
            withinPSMFDRStoresOfSearches = new SearchStratificationStore[superrun.nrOfSearches];

            for (int i = 0; i < superrun.nrOfSearches; i++)
            {
                fullStoresOfSearches[i] = new SearchStratificationStore(superrun.searches[i], false);
                // The second store is built with the flag set to true, the first with false; the
                // filtered and full caches stay separate per search.
                withinPSMFDRStoresOfSearches[i] = new SearchStratificationStore(superrun.searches[i], true);
            }
        }

        private static void ReleaseTemporaryCaches(SuperRun superrun)
        {
            // Only the filtered stores are released; the full stores stay available for later
            // loads.
            foreach (var searchStore in storeManagers[superrun].withinPSMFDRStoresOfSearches)
            {
                searchStore.releaseInstance();
            }
        }

        private static PrecursorGroupStore getPrecursorStore(SuperRun superrun)
        {
            // The PSM format is a static on PrecursorGroupStore and is set again before every use,
            // so it is always SEAPSMFormat whichever superrun asks.
            PrecursorGroupStore.PSMFormat = new SearchEngine_TransferObjects.CachingObjects.SEAPSMFormat();
            return PrecursorGroupStore.getInstance(superrun);
        }

        /// <summary>
        /// Put the PSM objects in memory into corresponding stratificationObjects in the stratification-tree
        /// </summary>
        /// <param name="superrun"></param>
        /// <param name="search"></param>
        /// <param name="psmList"></param>
        public static void OrganizePSMObjects(SuperRun superrun, int search, List<CachedPSMObject> psmList)
        {
            superrun.searches[search].addPSMsToTheCorrectStratificationObject(psmList);
        }

        /// <summary>
        /// Write the PSM objects from the PSM-tree to the cache
        /// </summary>
        /// <param name="superrun"></param>
        /// <param name="force"></param>
        public static void CachePSMObjects(SuperRun superrun, int search, bool force = true, bool defragment = false)
        {
            // Buckets whose PSMs list is null are skipped; the force argument is not passed on,
            // the store always receives true.
            storeManagers[superrun].fullStoresOfSearches[search].store(superrun.searches[search].getFDRStratificationBuckets().Where(x => x.PSMs != null), true);
            if (defragment)
            {
                storeManagers[superrun].fullStoresOfSearches[search].DefragmentStoreFile();
            }
        }
        /// <summary>
        /// Write the PSM objects from the PSM-tree to the cache
        /// </summary>
        /// <param name="superrun"></param>
        /// <param name="force"></param>
        public static void CachePSMObjects(SuperRun superrun, bool force = true, bool defragment = false)
        {
            // Loops over the stores of this manager, so the superrun must already be registered.
            for (int i = 0; i < storeManagers[superrun].fullStoresOfSearches.Length; i++)
            {
                CachePSMObjects(superrun, i, force, defragment);
            }
        }

        /// <summary>
        /// Write the PSM objects from the PSM-tree to the cache (temp)
        /// </summary>
        /// <param name="superrun"></param>
        /// <param name="fdrCutoff"></param>
        private static void CachePSMObjectsWithinPSMFDR(SuperRun superrun, int search, double fdrCutoff, Dictionary<long, double> psmIdToFDR, bool force = true, bool defragment = false)
        {
            // A search index beyond the superrun's searches is silently ignored rather than
            // failing.
            if (superrun.searches.Count > search)
            {
                // The full cache is reloaded first so the filter works on every PSM, not on
                // whatever happens to be in memory.
                LoadPSMObjects(superrun,search,true);
                foreach (StratificationObject item in superrun.searches[search])
                {
                    foreach (var psm in item.PSMs)
                        psm.FDR = psmIdToFDR[psm.ID];
                    // Keeps PSMs with FDR equal to the cutoff; with cutoff 0.01, a PSM at 0.01
                    // stays and one at 0.0101 is removed.
                    item.removePSMs(item.PSMs.Where(x => x.FDR > fdrCutoff).ToList());
                }
                // The filtered PSMs stay in memory after storing; only the temporary store on disk
                // holds the cut set.
                storeManagers[superrun].withinPSMFDRStoresOfSearches[search].store(superrun.searches[search].getFDRStratificationBuckets(), true);
                if (defragment)
                {
                    storeManagers[superrun].withinPSMFDRStoresOfSearches[search].DefragmentStoreFile();
                }
            }
        }

        /// <summary>
        /// Write the PSM objects from the PSM-tree to the cache (temp)
        /// </summary>
        /// <param name="superrun"></param>
        /// <param name="fdrCutoff"></param>
        public static void CachePSMObjectsWithinPSMFDR(List<SuperRun> superruns, int search, double fdrCutoff, Dictionary<long,double> psmIdToFDR, bool force = true, bool defragment = false)
        {
            foreach (var superrun in superruns)
            {
                CachePSMObjectsWithinPSMFDR(superrun,search, fdrCutoff, psmIdToFDR, force, defragment);
            }
        }

        /// <summary>
        /// Load the PSM objects from the cache to the in memory PSM-tree
        /// </summary>
        /// <param name="superrun"></param>
        public static void LoadPSMObjects(SuperRun superrun, int search, bool loadFullPSMOBject)
        {
            // The load mode is a static setting, so concurrent loads with different modes affect
            // each other.
            SearchStratificationStore.LoadFullCachedPSMObject = loadFullPSMOBject;
            if (superrun.searches.Count > search)
            {
                foreach (StratificationObject item in superrun.searches[search].getFDRStratificationBuckets())
                {
                    // Buckets are cleared before reading so loaded PSMs replace, rather than add
                    // to, what was in memory.
                    item.clearStorageItem();
                }
                storeManagers[superrun].fullStoresOfSearches[search].get(superrun.searches[search].getFDRStratificationBuckets());
            }
        }

        /// <summary>
        /// Load the PSM objects from cache into the given superruns
        /// </summary>
        /// <param name="superruns"></param>
        public static void LoadPSMObjects(List<SuperRun> superruns, int search, bool loadFullPSMObject)
        {
            foreach (var superrun in superruns)
            {
                LoadPSMObjects(superrun,search, loadFullPSMObject);
            }
        }
        
        /// <summary>
        /// Load the PSM objects from a specific stratification level from the cache to the in memory PSM-tree
        /// </summary>
        /// <param name="superrun"></param>
        /// <returns></returns>
        private static int LoadPSMObjects(SuperRun superrun, int search, List<string> stratificationIDs, bool loadFullPSMOBject)
        {
            int nrOfLoadedPSMs = 0;
            SearchStratificationStore.LoadFullCachedPSMObject = loadFullPSMOBject;
            // Returns 0 when the search index is out of range; unknown stratification IDs are
            // skipped and add nothing.
            if (superrun.searches.Count > search)
            {
                foreach (var id in stratificationIDs)
                {
                    var strObj = superrun.searches[search].GetStratificationObject(id);
                    if (strObj != null)
                    {
                        strObj.clearStorageItem();
                        storeManagers[superrun].fullStoresOfSearches[search].get(strObj);
                        // Counts PSMs after the get, so the total reflects what the cache
                        // delivered for each bucket.
                        nrOfLoadedPSMs += strObj.PSMs.Count;
                    }
                }
            }
            return nrOfLoadedPSMs;
        }

        /// <summary>
        /// Load the PSM objects from a specific stratification level from the cache to the in memory PSM-tree
        /// </summary>
        /// <param name="superrun"></param>
        /// <returns></returns>
        public static int LoadPSMObjects(List<SuperRun> superruns, int search, List<string> stratificationIDs, bool loadFullPSMObject)
        {
            int nrOfLoadedPSMs = 0;
            for (int i = 0; i < superruns.Count; i++)
            {
                nrOfLoadedPSMs += LoadPSMObjects(superruns[i], search, stratificationIDs, loadFullPSMObject);
            }
            return nrOfLoadedPSMs;
        }

        /// <summary>
        /// Extract PSM objects from the cache without loading them into memory (varient for after search with metadata)
        /// </summary>
        /// <param name="superruns"></param>
        /// <param name="cache"></param>
        private static List<CachedPSMObject> GetPSMObjects(SuperRun superrun, int search,string stratificationID)
        {
            List<CachedPSMObject> allPSMs = new List<CachedPSMObject>();
            if (superrun.searches.Count > search)
            {
                var strObj = superrun.searches[search].GetStratificationObject(stratificationID);
                if (strObj != null)
                {
                    // Takes the in-memory list before clearing the bucket, so the caller keeps the
                    // PSMs while the tree lets go of them.
                    var psms = strObj.PSMs;
                    strObj.clearStorageItem();
                    return psms;
                }
            }
            // An out-of-range search or unknown ID gives an empty list, never null.
            return allPSMs;
        }

        /// <summary>
        /// Extract PSM objects from the cache without loading them into memory (varient for after search with metadata)
        /// </summary>
        /// <param name="superruns"></param>
        /// <param name="cache"></param>
        public static List<CachedPSMObject> GetPSMObjects(List<SuperRun> superruns, int search, string stratificationID)
        {
            List<CachedPSMObject> allPSMs = new List<CachedPSMObject>();
            for (int i = 0; i < superruns.Count; i++)
            {
                allPSMs.AddRange(GetPSMObjects(superruns[i], search, stratificationID));
            }
            return allPSMs;
        }
        
        /// <summary>
        /// Load all the PSM objects within the fdr threshold from cache into memory 
        /// </summary>
        /// <param name="superrun"></param>
        public static void LoadAllTemporaryCaches(SuperRun superrun)
        {
            // Temporary caches are always read in full, whatever the previous load mode was.
            SearchStratificationStore.LoadFullCachedPSMObject = true;
            for (int j = 0; j < superrun.searches.Count; j++)
            {
                foreach (StratificationObject item in superrun.searches[j].getFDRStratificationBuckets())
                {
                    item.clearStorageItem();
                }
                storeManagers[superrun].withinPSMFDRStoresOfSearches[j].get(superrun.searches[j].getFDRStratificationBuckets());
            }
            // Releases the filtered stores right after reading, so this can be called only once
            // per caching of the filtered results.
            ReleaseTemporaryCaches(superrun);
        }

        public static void ClearPSMObjectsFromRAM(SuperRun superrun)
        {
            foreach (var search in superrun.searches)
            {
                search.ClearInstance();
            }
        }
        
        //Cache all PSM-objects into memory
        public static void CachePSMs(SuperRun superrun, List<Precursor> selection = null, bool force = true, bool defragment = false)
        {
            if (selection == null)
            {
                // No selection means every precursor of the superrun is cached.
                selection = superrun.getPrecursors().ToList();
            }
            getPrecursorStore(superrun).store(selection, force);
            if (defragment)
            {
                getPrecursorStore(superrun).DefragmentStoreFile();
            }
        }

        //Load all PSM-objects into the incorrect generated tree: organiza(PSMs() must be done aftern to build the strat-tree correctly
        public static void LoadPSMs(SuperRun superrun, List<APeptideFragmentStorageItem> selection = null)
        {
            //This function naturally causes concurrency issues, so it can only be called by a single thread.
            if (selection == null)
            {
                // With no selection, every precursor is cleared and then loaded; with a selection,
                // only those items are.
                selection = new List<APeptideFragmentStorageItem>();
                foreach (var item in superrun.getPrecursors())
                {
                    item.clearStorageItem();
                }
                selection.AddRange(superrun.getPrecursors());
            }
            else
            {
                foreach (var item in selection)
                {
                    item.clearStorageItem();
                }
            }
            getPrecursorStore(superrun).get(selection);
        }

        public static void ClearPSMsFromRAM(SuperRun superrun)
        {
            foreach (var item in superrun.getPrecursors())
            {
                item.clearStorageItem();
            }
        }

        public static void ClearPSMsFromRAM(Precursor prec)
        {
            prec.clearStorageItem();
        }

        public static List<List<AStratificationStrategyObject>> GetOrderOfAllBuckets(Experiment exp)
        {
            return StratificationObject.StratificationStrategy.GetFirstLevelBucketingAndSortOnLowerLevels();
        }

        public static List<string> GetLabelsOfFirstLabelBucketing()
        {
            return StratificationObject.StratificationStrategy.GetLabelsOfFirstLevelBucketing();
        }

        public static void LoadPSMsFromPrecursor(Precursor prec)
        {
            // Loads a single precursor through the store of its own superrun.
            LoadPSMs(prec.SuperRun, new List<APeptideFragmentStorageItem>() { prec });
        }
    }
}
