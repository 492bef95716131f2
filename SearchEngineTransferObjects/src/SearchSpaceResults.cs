using ProteomicsTools.Molecule;

namespace SearchEngine_TransferObjects
{
    public class SearchSpaceResults
    {
        /// <summary>
        /// These counts, sizes and timings describe the target search space; the decoy fields below
        /// hold the matching decoy values.
        /// </summary>
        public long numberOfDigestPeptides; // the number of unique tryptic peptides in the fasta file
        public double digestionTimeInSeconds; // the time used to digest
        public double modifyTimeInSeconds; // the time in seconds used to modify these peptides
        public uint estimatedSize; // the estimation of needed memory space
        public int numberOfBuckets; // the number of buckets in the lookup array
        public int N; // the log N which can be used to determine the bucket of a given peptide
        public ulong totalIMPG; // total sum of number of ions per bucket
        public ulong maxIMPG; // highest sum of number of ions per bucket
        public ulong avgIMPG; // avg sum of number of ions per bucket
        public int trueSizeInMB; // the actually used memory space
        public int averageBucketSize; // the average number of items in a bucket
     
        public long numberOfDecoyPeptides;
        public ulong totalDecoyIMPG;
        public ulong maxDecoyIMPG;
        public ulong avgDecoyIMPG;

        public int numberOfTargetProteins;
        public int numberOfDecoyProteins;

        public SearchSpaceResults(long numberOfDigestPeptides, double digestionTimeInSeconds, double modifyTimeInSeconds, uint estimatedSize, int numberOfBuckets, int N,
            ulong totalIMPG, ulong maxIMPG, ulong avgIMPG, int trueSizeInMB, int averageBucketSize, long numberOfDecoyPeptides, ulong totalDecoyIMPG, ulong maxDecoyIMPG, ulong avgDecoyIMPG, int numberOfTargetProteins, int numberOfDecoyProteins)
        {
            this.numberOfDigestPeptides = numberOfDigestPeptides;
            this.digestionTimeInSeconds = digestionTimeInSeconds;
            this.modifyTimeInSeconds = modifyTimeInSeconds;
            this.estimatedSize = estimatedSize;
            this.numberOfBuckets = numberOfBuckets;
            this.N = N;
            this.totalIMPG = totalIMPG;
            this.maxIMPG = maxIMPG;
            this.avgIMPG = avgIMPG;
            this.trueSizeInMB = trueSizeInMB;
            this.averageBucketSize = averageBucketSize;
            this.numberOfDecoyPeptides = numberOfDecoyPeptides;
            this.totalDecoyIMPG = totalDecoyIMPG;
            this.maxDecoyIMPG = maxDecoyIMPG;
            this.avgDecoyIMPG = avgDecoyIMPG;
            this.numberOfTargetProteins = numberOfTargetProteins;
            this.numberOfDecoyProteins = numberOfDecoyProteins;
        }

        /// <summary>
        /// Starts every statistic at zero so the object can be filled in step by step.
        /// </summary>
        public SearchSpaceResults()
        {
            numberOfDigestPeptides = 0;
            digestionTimeInSeconds = 0.0;
            modifyTimeInSeconds = 0.0;
            estimatedSize = 0;
            numberOfBuckets = 0;
            N = 0;
            totalIMPG = 0;
            maxIMPG = 0;
            avgIMPG = 0;
            trueSizeInMB = 0;
            averageBucketSize = 0;
            numberOfDecoyPeptides = 0;
            totalDecoyIMPG = 0;
            maxDecoyIMPG = 0;
            avgDecoyIMPG = 0;
            numberOfTargetProteins = 0;
            numberOfDecoyProteins = 0;
        }
    }

}
