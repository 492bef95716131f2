/*
 * Carries a search's per-bucket match counts, its execution time and its target count; the
 * constructor's targetCount parameter fills nrOfTargets.
 */
namespace SearchEngine_TransferObjects
{
    public class SearchResults
    {
        public int[] nrOfMatchesPerBucket
        {
            get;
            set;
        }
        public double executionTime;
        public int nrOfTargets;
        public SearchResults(int[] nrOfMatchesPerBucket, double executionTime, int targetCount)
        {
            this.nrOfMatchesPerBucket = nrOfMatchesPerBucket;
            this.executionTime = executionTime;
            this.nrOfTargets = targetCount;
        }
    }
}
