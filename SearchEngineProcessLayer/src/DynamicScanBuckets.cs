/*
 * Sizes fixed buckets from a memory budget and the largest scan seen, then hands boundary work to
 * FixedScansBuckets.
 */
using PelbeRex;

namespace SearchEngineProcessLayer
{
    class DynamicScanBuckets : IBucketStrategy
    {
        private int maxScanSize;
        private uint memoryRestriction;
        private int numberOfScansPerBucket;
        private FixedScansBuckets fixedScans;

        public DynamicScanBuckets(uint memoryRestriction, OnlineNormalDistribution scanSizeDistribution)
        {
            this.memoryRestriction = memoryRestriction;
            this.maxScanSize = (int)scanSizeDistribution.Max;

            // For example, 500 × 1048576 = 524288000, and a largest scan of 1000 gives 63 + 4000 =
            // 4063, so 129039 scans per bucket.
            this.numberOfScansPerBucket = (int) ((long)memoryRestriction * (1048576) / (63 + (maxScanSize * 4))); //good guess for index search engines
            fixedScans = new FixedScansBuckets(numberOfScansPerBucket);
        }

        public BucketObject[] getBucketBoundaries(string bgmsMS2FilePath)
        {
            return fixedScans.getBucketBoundaries(bgmsMS2FilePath);
        }

    
    }
}
