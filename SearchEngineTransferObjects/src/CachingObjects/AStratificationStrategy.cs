/*
 * Abstract contract for stratification strategies: derive a bucket ID or a shared bucket object
 * from a cached PSM, and group all buckets under labelled first-level categories.
 */
using System.Collections.Generic;

namespace SearchEngine_TransferObjects.CachingObjects
{
    public abstract class AStratificationStrategy
    {
        public abstract string getPSMStratificationBucketID(CachedPSMObject psm);
        public abstract AStratificationStrategyObject CreateStratificationObject(CachedPSMObject psm);
        public abstract List<List<AStratificationStrategyObject>> GetFirstLevelBucketingAndSortOnLowerLevels();
        public abstract List<string> GetLabelsOfFirstLevelBucketing();
    }
}
