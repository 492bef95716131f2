using System;
using PelbeRex;

namespace SearchEngineProcessLayer {
    /// <summary>
    /// Works out how many scans fit in each bucket from the memory limit and the expected number of
    /// matches, then hands the splitting to FixedScansBuckets.
    /// </summary>
    class MatchBasedScanBuckets : IBucketStrategy {

        // 1 KB = 1 024 bytes
        // 1 MB = 1 048 576 bytes
        // 1 GB = 1 073 741 824 bytes
        // 1 TB = 1 099 511 627 776 bytes

        private int memoryRestriction;
        private long numberOfMatchesPerBucket;
        private long numberOfScans;
        private long predictedNumberOfMatches;
        private int numberOfScansPerBucket;
        private FixedScansBuckets fixedScans;

        /// <summary>
        /// This constructor aims to create buckets of equal size
        /// </summary>
        /// <param name="memoryRestriction">amount of memory in MB</param>
        /// <param name="scanSizeDistribution">distribution of the scan sizes, estimated by using only when needed, on a sample of 1000 scans</param>
        /// <param name="impgCount">number of digested peptides</param>
        /// <param name="nrOfMS2scansInFile0">number of MS2 scans</param>
        public MatchBasedScanBuckets(int memoryRestriction, OnlineNormalDistribution scanSizeDistribution, ulong impgCount, int nrOfMS2scansInFile0) {
            this.memoryRestriction = memoryRestriction;
            // Memory is given in MB and turned into bytes with 1048576L, so the product is a long;
            // for example 6144 MB at a mean of 2048 bytes allows 3,145,728 matches per bucket.
            this.numberOfMatchesPerBucket = (long)Math.Floor(((memoryRestriction * 1048576L) / scanSizeDistribution.Mean));
            this.numberOfScans = nrOfMS2scansInFile0;
            // A prediction of zero or less is replaced by 100, so the bucket count below never
            // uses a count that is not positive.
            this.predictedNumberOfMatches = predictNumberOfMatches(impgCount) <= 0 ? 100 : predictNumberOfMatches(impgCount);
            // Example: 100 matches per scan over 60,000 scans with 3,145,728 matches per bucket
            // gives ceil(1.907) = 2 buckets, so 30,000 scans per bucket.
            var numberOfBuckets = Math.Ceiling(((double)predictedNumberOfMatches * numberOfScans) / this.numberOfMatchesPerBucket);
            // 300,000 scans is the max for 6GB memory restriction, pretty low
            this.numberOfScansPerBucket = (int)Math.Ceiling(numberOfScans / numberOfBuckets);
            Console.WriteLine("Predicted matches: " + predictedNumberOfMatches + ", number of scans: " + numberOfScans + ", number of matches per bucket: " + numberOfMatchesPerBucket + ", scans per bucket: " + numberOfScansPerBucket);
            this.fixedScans = new FixedScansBuckets(this.numberOfScansPerBucket);
        }
        public BucketObject[] getBucketBoundaries(string bgmsMS2FilePath) {
            return fixedScans.getBucketBoundaries(bgmsMS2FilePath);
        }

        private long predictNumberOfMatches(ulong impgCount) {
            // taken from "Predictions of Peptide Spectral Matches V3"
            // but they don't provide a model...
            return (long)Math.Ceiling((impgCount * .0001) - 272.42);
        }
    }
}
