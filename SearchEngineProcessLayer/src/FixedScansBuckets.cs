using System;
using TELVOTRORawAPI;

namespace SearchEngineProcessLayer {
    /// <summary>
    /// Splits the MS2 scans of a .bgms file into runs of a fixed number of consecutive scans, each
    /// with a precursor mass range.
    /// </summary>
    class FixedScansBuckets : IBucketStrategy {

        public int numberOfScansPerBucket;

        public FixedScansBuckets(int numberOfScansPerBucket = 5000) {
            this.numberOfScansPerBucket = numberOfScansPerBucket;
        }

        public BucketObject[] getBucketBoundaries(string bgmsMS2FilePath) {
            var reader = new TELVOTRORawFileReader(bgmsMS2FilePath);
            // we neeed the precursor masses at the end of each bucket between 2 buckets, 
            // so we need a bucket for every X scans, and an extra bucket if n % X > 0
            var bucketLength = (int)Math.Ceiling((double)reader.getNrOfScans() / numberOfScansPerBucket);
            var buckets = new BucketObject[bucketLength];
            var start = 0; // index in .bgms file
            var stop = 0; // index in .bgms file
            var fromMass = 0.0f; // precursor mass
            var toMass = 0.0f;
            for (int i = 0; i < bucketLength; i++) {
                start = i * numberOfScansPerBucket;
                // The last bucket ends at the final scan and so may be shorter than the others.
                stop = (i == bucketLength - 1) ? reader.getNrOfScans() - 1 : ((i + 1) * numberOfScansPerBucket) - 1;
                // Inner boundaries use the midpoint of the precursor masses on either side of the
                // cut, so neighbouring buckets share a boundary mass; the first bucket starts at
                // its first scan's mass, and the mass of precursor 0 is always used.
                fromMass = (i == 0) ? reader.getPrecursorInfo(i * numberOfScansPerBucket)[0].PrecursorMass : (reader.getPrecursorInfo(i * numberOfScansPerBucket)[0].PrecursorMass + reader.getPrecursorInfo((i * numberOfScansPerBucket) - 1)[0].PrecursorMass) / (float)2.0;
                // The last bucket ends at the last scan's precursor mass. An empty file gives zero
                // buckets and an empty array.
                toMass = (i == bucketLength - 1) ? reader.getPrecursorInfo(reader.getNrOfScans() - 1)[0].PrecursorMass : (reader.getPrecursorInfo((i + 1) * numberOfScansPerBucket)[0].PrecursorMass + reader.getPrecursorInfo(((i + 1) * numberOfScansPerBucket) - 1)[0].PrecursorMass) / (float)2.0;
                buckets[i] = new BucketObject(start, stop, fromMass, toMass);
            }
            reader.Close();
            return buckets;
        }
    }
}
