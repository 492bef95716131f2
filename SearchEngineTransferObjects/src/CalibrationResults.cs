/*
 * Holds a calibration outcome: identification count, per-bucket match counts and execution time.
 * The constructor stores the given array reference, and every value stays publicly writable.
 */
namespace SearchEngine_TransferObjects {
    public class CalibrationResults {
        public CalibrationResults(int nrOfIdentifications, int[] nrOfMatchesPerBucket, double executionTime) {
            this.nrOfIdentifications = nrOfIdentifications;
            this.nrOfMatchesPerBucket = nrOfMatchesPerBucket;
            this.executionTime = executionTime;
        }

        public int nrOfIdentifications { get; set; }
        public int[] nrOfMatchesPerBucket { get; set; }
        public double executionTime;
    }
}
