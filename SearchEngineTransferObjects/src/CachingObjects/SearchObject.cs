/*
 * Groups the cached PSMs of one search into stratification buckets and caches those buckets on
 * disk. SearchObject files each PSM under the bucket ID that the shared static
 * LengthModificationLevelStrategy computes for it, and creates a StratificationObject the first
 * time an ID appears. SearchStratificationStore writes a bucket as a PSM count followed by each
 * PSM's bytes, and reads it back the same way. ClearInstance drops the in-memory PSM lists, which
 * a later load fills again. Storage paths come from the SuperRun that owns the SearchObject.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using OwnedListLib;
using CachingFramework;
using ProteomicsTools.Parser.Fasta;

namespace SearchEngine_TransferObjects.CachingObjects {
    public class SearchObject : AOwnedItem, IOwner, IStoreOwner, IEnumerable<StratificationObject>  {
        Dictionary<string, StratificationObject> idToStratificationBucket;       
       

        public SearchObject() {            
            idToStratificationBucket = new Dictionary<string, StratificationObject>();
        }

        #region IOwner members
        public SuperRun GetSuperRun() {
            return (SuperRun)this.getOwner();
        }

        /// <summary>
        /// A new bucket is built from the first PSM with its ID, but the constructor does not add
        /// that PSM, so the following addPSM adds every PSM exactly once. Example: PSMs a and b
        /// sharing one ID give one bucket holding a, then b.
        /// </summary>
        public void addPSMsToTheCorrectStratificationObject(List<CachedPSMObject> psms) {   
            foreach (var psm in psms) {
                string fdmBucketID = StratificationObject.getPSMStratificationID(psm);

                if (!idToStratificationBucket.ContainsKey(fdmBucketID)) {
                   idToStratificationBucket.Add(fdmBucketID, new StratificationObject(psm)); 
                }

                idToStratificationBucket[fdmBucketID].addPSM(psm);
            }
        }

        public long getID() {
            return ID;
        }

        #endregion
        #region IOwner Implementation
        /// <summary>
        /// Removes by the bucket object's own ID, so this works only when GetBucketID matches the
        /// key getPSMStratificationID produced. Items of other types are ignored.
        /// </summary>
        public void removeItem(AOwnedItem item) {
            if (item is StratificationObject) {
                idToStratificationBucket.Remove(((StratificationObject)item).StratificationStrategyObject.GetBucketID());
            } 

        }
        #endregion

        /// <summary>
        /// The buckets stay in the dictionary with PSMs set to null. Until they are loaded again,
        /// getAllPSMs fails with ArgumentNullException from AddRange.
        /// </summary>
        public void ClearInstance() {
            foreach (KeyValuePair<string, StratificationObject> kp in idToStratificationBucket) {
                kp.Value.clearStorageItem();
            }
        }


        public List<StratificationObject> getFDRStratificationBuckets() {
            return idToStratificationBucket.Values.ToList();
        }
        
        public List<CachedPSMObject> getAllPSMs() {
            List<CachedPSMObject> allPSMs = new List<CachedPSMObject>();
            foreach (var psmStratificationObj in this) {
                allPSMs.AddRange(psmStratificationObj.PSMs);
            }
            return allPSMs;
        }

        /// <summary>
        /// Returns null for an unknown bucket ID instead of throwing.
        /// </summary>
        public StratificationObject GetStratificationObject(string stratificationStrategyID) {
            if (idToStratificationBucket.ContainsKey(stratificationStrategyID)) {
                return idToStratificationBucket[stratificationStrategyID];
            } else {
                return null;
            }
        }


        public IEnumerator<StratificationObject> GetEnumerator() {
            return (from o in idToStratificationBucket.Values select o as StratificationObject).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

    }

    public class SearchStratificationStore : AbstractStore<SearchObject, StratificationObject> {
        
        /// <summary>
        /// Because the lock is static, releaseInstance calls on all stores are serialized on one
        /// lock.
        /// </summary>
        protected static object INSTANCELOCK = new object();

        /// <summary>
        /// The store name is "S", or "S_PSMFDR" when withinPSMFDR is set.
        /// </summary>
        public SearchStratificationStore(SearchObject s, bool withinPSMFDR = false)
            : base(s, "S" + (withinPSMFDR ? "_PSMFDR" : ""), -1) {
        }

        public void releaseInstance() {
            lock (INSTANCELOCK) {
                clear();
                clearTemporaryDataOnHDD();
            }
        }

        
        protected override string getStoragePath() {
            return SearchEngineEnvironmentUtil.Util.getTempDir(owner.GetSuperRun().getParent().ExperimentDateName);
        }

        /// <summary>
        /// Invalid is always false for StratificationObject, so a stored block is always read, and
        /// its block.size bytes go to loadStratificationObject.
        /// </summary>
        protected override void doGet(StratificationObject item, MemoryBlock block) {
            if (!item.Invalid) {
                byte[] data = new byte[block.size];
                loadStratificationObject(read(ref data, block.size), ref item);
            }
        }

        /// <summary>
        /// Process-wide switch that affects every store. It is false by default, so loads build
        /// partial CachedPSMObjects unless it is set before doGet runs.
        /// </summary>
        private static bool loadFullCachedPSMObject = false;
        public static bool LoadFullCachedPSMObject {
            get {
                return loadFullCachedPSMObject;
            }
            set {
                loadFullCachedPSMObject = value;
            }
        }
        /// <summary>
        /// Parses the layout doStore writes and appends the PSMs through addPSMs, which recreates
        /// the list if clearStorageItem nulled it. Loading into a bucket that still holds PSMs
        /// appends duplicates.
        /// </summary>
        private static void loadStratificationObject(byte[] data, ref StratificationObject item) {
            System.IO.MemoryStream memstream = new System.IO.MemoryStream(data);
            int countPSMs = CachingFramework.BinaryConverter.readInt(memstream);

            List<CachedPSMObject> retPSMs = new List<CachedPSMObject>(countPSMs);
            for (int i = 0; i < countPSMs; i++)
            {
                retPSMs.Add(new CachedPSMObject(memstream, loadFullCachedPSMObject));
            }

            item.addPSMs(retPSMs);
        }

        /// <summary>
        /// Needs item.PSMs to be non-null, meaning the bucket was not cleared; it always reports
        /// success.
        /// </summary>
        protected override bool doStore(StratificationObject item) {

            byte[] b = null;

            List<CachedPSMObject> psmList;

            psmList = item.PSMs;

            b = BinaryConverter.toByte(psmList.Count);
            this.write(b);

            foreach (CachedPSMObject psm in psmList) {
                this.write(psm.toByteArray());
            }
            return true;
        }
    }


    #region Stratifcation Classes

    #region Stratification Object
    /// <summary>
    /// One bucket of PSMs together with the strategy object that defines its bucket ID; the store
    /// can drop its PSM list and reload it.
    /// </summary>
    public class StratificationObject : AOwnedItem, IStorageItem {
        AStratificationStrategyObject stratStratObject;
        /// <summary>
        /// Shared by all buckets, so the bucket IDs from getPSMStratificationID and from each
        /// bucket's strategy object come from one strategy.
        /// </summary>
        static AStratificationStrategy stratStrategy = new LengthModificationLevelStrategy() ;

        List<CachedPSMObject> psms;



        public StratificationObject(CachedPSMObject psm) {
            stratStratObject = StratificationObject.stratStrategy.CreateStratificationObject(psm); 
            init();
        }

        /// <summary>
        /// Recreates the list after clearStorageItem. The adders call it, but removeItem and
        /// removePSMs do not, so those throw on a cleared bucket.
        /// </summary>
        void init() {
            if (this.psms == null) {
                this.psms = new List<CachedPSMObject>();
            }
        }

        public List<CachedPSMObject> PSMs {
            get {
                return this.psms;
            }
        }

        public void addPSM(CachedPSMObject psm) {
            init();
            psms.Add(psm);
        }

        public void addPSMs(List<CachedPSMObject> psmList) {
            init();
            this.psms.AddRange(psmList);
        }

        public void removeItem(CachedPSMObject psm) {
            this.psms.Remove(psm);
            this.psms.Sort();
        }

        /// <summary>
        /// List.Remove drops only the first equal entry per call, and afterwards the remaining list
        /// is sorted with the default comparer.
        /// </summary>
        public void removePSMs(List<CachedPSMObject> psms) {
            foreach (CachedPSMObject psm in psms) {
                this.psms.Remove(psm);
            }
            this.psms.Sort();
        }

        #region IStorageItem Members
        public long getID() {
            return ID;
        }

        public void clearStorageItem() {
                this.psms = null;
        }

        public bool Invalid {
            get {

                return false;
                
            }
            set {
                throw new NotImplementedException();
            }
        }
        #endregion
        #region Static
        public static string getPSMStratificationID(CachedPSMObject psm) {
            return StratificationObject.stratStrategy.getPSMStratificationBucketID(psm);
        }
        #endregion

        public AStratificationStrategyObject StratificationStrategyObject {
            get {
                return stratStratObject;
            }
        }

        public override string ToString() {
            return this.stratStratObject.GetBucketID() + "; PSMs: " + ((this.psms == null)?"cached": this.psms.Count.ToString());
        }

        public static AStratificationStrategy StratificationStrategy {
            get {
                return stratStrategy;
            }
        }
    }
    #endregion
    #endregion
}
