using PelbeRex;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.SearchEngine;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using SearchEngineProcessLayer.Settings;
using SearchEngineEnvironmentUtil;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvironmentVariables;
// Representation of a bucket file containing ModifiedPeptide objects
namespace SearchEngineProcessLayer
{
    public class SearchSpaceManager :
        SearchEngineProcessLayer.SearchSpaceSpanning.ISearchSpaceManager
    {
        /// <summary>
        /// ID of the Search space manager
        /// </summary>
        public string ssmID;
        /// <summary>
        /// Unique numeric Identifier of the Search Space, derived from the generic counter housekeeping.nextfreeSSMID
        /// </summary>
        public int ssmNumericId;

        /// <summary>
        /// Represents the amount of data that can be read and written to a buckets file at once
        /// </summary>
        public int N = 10;
        /// <summary>
        /// Store the search space factory used to generate N number of peptides to sort into buckets
        /// </summary>
        public ISearchSpaceFactory currentSearchSpaceFactory;
        /// <summary>
        /// The RAM memory available to the search space
        /// </summary>
        public uint memoryRestriction;
        /// <summary>
        /// The size in MB of all files created by the SearchSpaceManager
        /// </summary>
        public uint totalMemoryEstimate;
        /// <summary>
        /// The number of buckets for this instance of the BucketManager
        /// </summary>
        private int nrOfBuckets;
        /// <summary>
        /// Store bucket boundary masses, these are the starting masses of the buckets
        /// </summary>
        private float[] boundaries;

        /// <summary>
        /// Keeps track of a collection of ModifiedPeptides in memory, if there is not enough memory space the buckets are written to a temorary file
        /// </summary>
        private List<IIMPG>[] bckets;

        /// <summary>
        /// Size in bytes of one ModifiedPeptide object
        /// </summary>
        public int sizeOneModPept;
        /// <summary>
        /// used to track number of impgs
        /// </summary>
        private OnlineNormalDistribution impgs = new OnlineNormalDistribution();
        /// <summary>
        /// used to track number of decoy impgs
        /// </summary>
        private OnlineNormalDistribution decoys = new OnlineNormalDistribution();

        /// <summary>
        /// if the search is run until memory restriction or not 
        /// </summary>
        public bool untilMemoryRestriction;

        public int originalNumberOfProteins;

        public int addDecoys;

        public bool testingMode;

        /// <summary>
        /// the decoy generator
        /// </summary>
        public DecoyGenerator decoyGenerator;

        private SearchSpaceManager(ISearchSpaceFactory currentSearchSpaceFactory, uint memoryRestriction, string id, bool untilMemoryRestriction = true, int N = 10, int addDecoys = 0, char[] specialAA = null, bool testingMode = false)
        {
            this.testingMode = testingMode;
            this.currentSearchSpaceFactory = currentSearchSpaceFactory;
            this.memoryRestriction = memoryRestriction;
            this.N = N;
            this.untilMemoryRestriction = untilMemoryRestriction;
            this.addDecoys = addDecoys;
            // A requested decoy count at or above the number of digested proteins is stored as -1.
            // getSearchSpaceResults reports -1 as originalNumberOfProteins.
            if (this.addDecoys >= this.currentSearchSpaceFactory.digestManager.Digestions.Count)
            {
                this.addDecoys = -1;
            }
            decoyGenerator = new DecoyGenerator(specialAA);
            // This is read before InitializeCachingParameters adds decoy proteins, so any protein
            // index at or above this value belongs to a decoy, which FillBuckets relies on.
            originalNumberOfProteins = this.currentSearchSpaceFactory.digestManager.Digestions.Count;
            this.ssmID = id;
            //increment the number of active ssm's
            this.ssmNumericId = (int)SearchSpaceManagerStrategy.searchSpaceManager.Count;
            InitializeCachingParameters();
        }

        /// <summary>
        /// Adds a searchspacemanager to a collection of SearchSpaceManagers that are currently being used in the search engine
        /// </summary>
        public static SearchSpaceManager addSearchSpaceManager(String id, ISearchSpaceFactory currentSearchSpaceFactory, uint memoryRestriction,
            bool untilMemoryRestriction = true, int N = 10, int addDecoys = 0, char[] specialAA = null, bool testingMode = false)
        {
            // A manager already registered under this id is returned as it is, and the other
            // arguments are then ignored.
            if (!SearchSpaceManagerStrategy.searchSpaceManager.ContainsKey(id))
                SearchSpaceManagerStrategy.searchSpaceManager[id] = new SearchSpaceManager(currentSearchSpaceFactory, memoryRestriction, id, untilMemoryRestriction, N, addDecoys, specialAA, testingMode);

            return (SearchSpaceManager)SearchSpaceManagerStrategy.getSearchSpaceManager(id);
        }

        /// <summary>
        /// Generates the ssm id string
        /// </summary>
        /// <param name="analysisSettings"></param>
        /// <param name="globalSettings"></param>
        /// <param name="fastaFiles"></param>
        /// <returns></returns>
        public static string getHash(SearchEngineAnalysisSettings analysisSettings, SearchEngineGlobalSettings globalSettings, string[] fastaFiles)
        {
            string hashes = analysisSettings.makeProfileString();
            hashes += "_" + globalSettings.makeProfileString();
            for (int f = 0; f < fastaFiles.Length; f++)
                hashes += "_" + fastaFiles[f];
            return hashes;
        }

        /// <summary>
        /// This methods sets up the buckets and bucket boundaries.
        /// Each bucket stores the digest and modification information for addresses of all modified peptides included in its boundary mass range
        /// </summary>
        public void InitializeCachingParameters()
        {
            //shuffle proteins in digest manager (for decoy creation)
            currentSearchSpaceFactory.digestManager.ShuffleProteins();
            //add decoy proteins if requested
            currentSearchSpaceFactory.digestManager.AddDecoyProteins(decoyGenerator, addDecoys);
            //store first N processed modified peptides (in these modifications took place in the minimum mz settings).
            //Ordering these modified peptides by mass and receiving N/X subsets will ensure fairly equal division of peptides over the N/X buckets

            List<ModifiedPeptide> firstModifiedPepts = currentSearchSpaceFactory.processNextN(N);

            // This is the byte size of one serialized ModifiedPeptide and the stride used when
            // reading bucket files. For example, 3 variable modifications give 22 + 3 = 25 bytes.
            sizeOneModPept = 22 + currentSearchSpaceFactory.modificationSettings.VariableModifications.Count();

            int totalNumberOfProteins = currentSearchSpaceFactory.digestManager.getFasta().Proteins.Length;

            int addNextNSucceeded;
            List<ModifiedPeptide> nextModPepts;
            ulong x;
            ulong memoryRestriction_;

            // if there is a specified memory restriction (in MB)
            if (untilMemoryRestriction)
            {
                addNextNSucceeded = 0;
                nextModPepts = new List<ModifiedPeptide>();
                x = 0;
                // This converts the MB limit to bytes. For example, 100 MB gives 104,857,600.
                memoryRestriction_ = (ulong)1024 * 1024 * memoryRestriction;

                // The loop stops once the peptides held, counting the batch just fetched, reach
                // the byte limit, or once every protein has been requested.
                while (x < memoryRestriction_ && addNextNSucceeded < totalNumberOfProteins)
                {
                    firstModifiedPepts.AddRange(nextModPepts);
                    nextModPepts = currentSearchSpaceFactory.processNextN(N);
                    addNextNSucceeded += N;
                    Console.WriteLine("Number of proteins processed: " + Math.Min(addNextNSucceeded, totalNumberOfProteins));
                    x = (ulong)firstModifiedPepts.Count * (ulong)sizeOneModPept + (ulong)nextModPepts.Count * (ulong)sizeOneModPept;
                }

                // The digest manager is rewound so that later processing starts after the proteins
                // already sampled, or at 0 when the sample already covered every protein.
                currentSearchSpaceFactory.digestManager.reset(addNextNSucceeded < totalNumberOfProteins ? addNextNSucceeded : 0);
                currentSearchSpaceFactory.digestManager.ClearDigestTasks();
                // From here N is the number of proteins already processed. It is the divisor of
                // the estimate below and the starting count in ModifyAllProteins.
                N = addNextNSucceeded;
            }
            else
            {
                currentSearchSpaceFactory.digestManager.reset();
            }

            //to estimate the total number of modified peptides multiple by the estimated size
            //average number of mod pepts per digest pepts observed
            ulong observedAll = (ulong)firstModifiedPepts.Count * (ulong)sizeOneModPept;
            // This extrapolates the sample to all proteins, adds 20% headroom and converts to MB.
            // For example, 10 MB observed over N = 100 of 10,000 proteins gives 1000 MB, which
            // becomes 1200 MB.
            totalMemoryEstimate = (uint)Math.Ceiling(1.2 * (((double)observedAll / N * totalNumberOfProteins) / 1024.0 / 1024.0));
            // Each bucket is sized to half the memory limit. For example, 1200 MB with a limit of
            // 400 MB gives 1200 / 200 = 6 buckets.
            numberOfBuckets = (int)(Math.Ceiling(totalMemoryEstimate / (memoryRestriction / 2.0)));
            CalculateBucketBoundaries(ref firstModifiedPepts);
            CreateBucketFiles();

            if (untilMemoryRestriction)
            {
                FillBuckets(firstModifiedPepts);
                // With one or two buckets the peptides stay in memory and no bucket files exist,
                // so they are only spilled when there are more.
                if (numberOfBuckets > 2)
                    ClearBuckets();
            }
            else
            {
                // N is scaled so that one batch fills about the memory limit. For example, N = 10,
                // observedAll = 2 MB and a limit of 100 MB give N = 500.
                N = (int)Math.Floor(N * 1024.0 * 1024.0 * memoryRestriction / observedAll);
            }
            Console.WriteLine("N: " + N);
        }

        /// <summary>
        /// This methods calculates bucket boundaries based on a massordered list of ModifiedPeptides
        /// </summary>
        /// <param name="firstModifiedPepts"></param>
        public void CalculateBucketBoundaries(ref List<ModifiedPeptide> firstModifiedPepts)
        {
            firstModifiedPepts = OrderPeptides(firstModifiedPepts);
            // The list must hold at least numberOfBuckets peptides; otherwise i is 0 and the index
            // x * i - 1 below is negative.
            int i = firstModifiedPepts.Count / numberOfBuckets;

            //figure out bucket boundaries for this number of buckets
            bucketBoundaries = new float[numberOfBuckets - 1];
            for (int x = 1; x < numberOfBuckets; x++)
            {
                // Each boundary lies halfway between the last mass of one equal-count slice and
                // the first mass of the next. For example, masses 1000 and 1002 give a boundary of
                // 1001.
                float lower = firstModifiedPepts[x * i - 1].mass;
                float higher = firstModifiedPepts[x * i].mass;
                bucketBoundaries[x - 1] = lower + (higher - lower) / 2;
            }
            //here at least some N/numberOfBuckets clustered around bucketboundaries[x] = lowerMass + (HigherMass-LowerMass)/2
        }


        /// <summary>
        /// Setting up the buckets(files) to store ModifiedPeptides in, based on the number of available buckets

        /// </summary>
        public void CreateBucketFiles()
        {
            buckets = new List<IIMPG>[numberOfBuckets];

            // One or two buckets are kept in memory only. With more buckets, each file is created
            // empty, or truncated if it already exists, so the appends that follow start from
            // nothing.
            switch (numberOfBuckets)
            {
                case 1:
                case 2:
                    for (int i = 0; i < numberOfBuckets; i++)
                        buckets[i] = new List<IIMPG>();
                    break;
                default:
                    for (int i = 0; i < numberOfBuckets; i++)
                    {
                        buckets[i] = new List<IIMPG>();
                        FileStream fs = File.Create(GetBucketfileName(i));
                        fs.Close();
                    }
                    break;
            }

        }

        /// <summary>
        /// This methods processes all proteins in the database and places the digests sorted in the available buckets 
        /// </summary>
        public void ModifyAllProteins()
        {
            int runs;
            int addNextNSucceeded;

            // In memory-restriction mode the first N proteins are already bucketed, so they count
            // as one completed run.
            if (untilMemoryRestriction)
            {
                addNextNSucceeded = N;
                runs = 1;
            }
            else
            {
                addNextNSucceeded = 0;
                runs = 0;
            }

            while (addNextNSucceeded < currentSearchSpaceFactory.digestManager.getFasta().Proteins.Length)
            {
                List<ModifiedPeptide> nextModPepts = currentSearchSpaceFactory.processNextN(N);
                nextModPepts = OrderPeptides(nextModPepts);
                FillBuckets(nextModPepts);
                if (numberOfBuckets > 2)
                    ClearBuckets();
                currentSearchSpaceFactory.ClearModifiedPeptideList();
                currentSearchSpaceFactory.digestManager.ClearDigestTasks();
                addNextNSucceeded += N;
                runs++;
                Console.WriteLine("Number of proteins processed: " + Math.Min(addNextNSucceeded, currentSearchSpaceFactory.digestManager.getFasta().Proteins.Length));
            }

            // clear digestion tasks
            currentSearchSpaceFactory.digestManager.ClearAllDigestTasks();


            //Sort bucket on modified peptide mass. Not sorted if only one run was made
            if (runs > 1)
                for (int bckt = 0; bckt < numberOfBuckets; bckt++)
                    if (numberOfBuckets > 2)
                        SortModifiedPeptideFileOnMass(bckt);
                    else
                        buckets[bckt] = OrderPeptides(buckets[bckt].Cast<ModifiedPeptide>().ToList()).Cast<IIMPG>().ToList();

            // This writes all in-memory buckets one after another into the file of bucket 0.
            if (numberOfBuckets == 1 | numberOfBuckets == 2)
                WriteModifiedPeptideFileForSmallSearchSpace();
        }


        /// <summary>
        /// This method figures out to which bucket each ModifiedPeptide must be linked.
        /// If this is a search engine run with testing mode on, several statistics are calculated in the back ground to be viewed in the testing tool
        /// </summary>
        /// <param name="nextModPepts"></param>
        public void FillBuckets(List<ModifiedPeptide> nextModPepts)
        {
            ConcurrentDictionary<DigestPeptide, int> Np = new ConcurrentDictionary<DigestPeptide, int>();
            ConcurrentDictionary<DigestPeptide, int> Dp = new ConcurrentDictionary<DigestPeptide, int>();

            for (int i = 0; i < nextModPepts.Count; i++)
            {
                int bucketToAddTo = 0;
                // A peptide goes to the first bucket whose boundary is not below its mass. A mass
                // equal to a boundary goes to the lower bucket, and a mass above every boundary
                // goes to the last bucket.
                while (bucketToAddTo < bucketBoundaries.Length && nextModPepts[i].mass > bucketBoundaries[bucketToAddTo])
                    bucketToAddTo++;
                buckets[bucketToAddTo].Add(nextModPepts[i]);

                if (testingMode)
                {
                    // record statistics if in testing mode
                    DigestPeptide p = nextModPepts[i].unmodifiedPeptide;
                    int protein = nextModPepts[i].unmodifiedPeptide.ProteinIndex;
                    // Indexes at or above the original protein count are the decoy proteins added
                    // in InitializeCachingParameters.
                    if (protein >= originalNumberOfProteins)
                        Dp.AddOrUpdate(p, 1, (k, v) => (v += 1));
                    else
                        Np.AddOrUpdate(p, 1, (k, v) => (v += 1));

                }

            }

            // Each value is how many modified peptides one digest peptide produced within this
            // call. A digest peptide seen in two calls is recorded twice.
            foreach (var x in Np)
                impgs.AddValue(x.Value);

            foreach (var x in Dp)
                decoys.AddValue(x.Value);
        }

        /// <summary>
        /// This method clears the buckets, writes them to a file and generates new empty buckets
        /// </summary>
        public void ClearBuckets()
        {

            for (int i = 0; i < numberOfBuckets; i++)
            {
                WriteModifiedPeptideFile(i, buckets[i].Cast<ModifiedPeptide>().ToList<ModifiedPeptide>());
                buckets[i] = new List<IIMPG>();
            }
        }

        /// <summary>
        /// This method sorts the buckets by order of mass
        /// </summary>
        /// <param name="bucket"></param>
        public void SortModifiedPeptideFileOnMass(int bucket)
        {
            List<ModifiedPeptide> modifiedPepts = ReadModifiedPeptideFile(bucket).Cast<ModifiedPeptide>().ToList<ModifiedPeptide>();
            modifiedPepts = OrderPeptides(modifiedPepts);
            // The file is truncated first because WriteModifiedPeptideFile appends.
            File.WriteAllBytes(GetBucketfileName(bucket), new byte[0]);
            WriteModifiedPeptideFile(bucket, modifiedPepts);
        }

        /// <summary>
        /// This method reads a bucket file and converts the bytes to ModifiedPeptide objects
        /// </summary>
        /// <param name="bucket"></param>
        /// <returns></returns>
        public List<IIMPG> ReadModifiedPeptideFile(int bucket)
        {
            List<ModifiedPeptide> impgRead = new List<ModifiedPeptide>();

            byte[] bytesRead = File.ReadAllBytes(GetBucketfileName(bucket));
            int j = 0;
            while (j < bytesRead.Length)
            {
                // The file length is expected to be a multiple of sizeOneModPept; a shorter tail
                // makes the ArraySegment constructor throw.
                ModifiedPeptide nextMP = new ModifiedPeptide(new ArraySegment<byte>(bytesRead, j, sizeOneModPept).ToArray());
                impgRead.Add(nextMP);
                j += sizeOneModPept;
            }
            return impgRead.Cast<IIMPG>().ToList();
        }

        /// <summary>
        /// This method writes the in memory buckets to a file
        /// The data is still sorted at this point
        /// </summary>
        private void WriteModifiedPeptideFileForSmallSearchSpace()
        {
            FileStream fs = File.Create(GetBucketfileName(0));
            foreach (List<IIMPG> impg in buckets)
            {
                for (int i = 0; i < impg.Count; i++)
                {
                    Byte[] bytesToWrite = ((ModifiedPeptide)impg[i]).ToByte();
                    fs.Write(bytesToWrite, 0, bytesToWrite.Length);
                }
            }
            fs.Close();
            // After this the buckets are gone, and FillBuckets or ClearBuckets can no longer be
            // called.
            buckets = null;
        }

        /// <summary>
        /// This method writes a collection of ModifiedPeptides (to write) to a bucket
        /// </summary>
        /// <param name="bucket"></param>
        /// <param name="peptidesToWrite"></param>
        public void WriteModifiedPeptideFile(int bucket, List<ModifiedPeptide> peptidesToWrite)
        {
            // FileMode.Append creates the file when it is missing and otherwise adds to its end.
            FileStream fs = new FileStream(GetBucketfileName(bucket), FileMode.Append);
            for (int i = 0; i < peptidesToWrite.Count; i++)
            {
                Byte[] bytesToWrite = peptidesToWrite[i].ToByte();
                fs.Write(bytesToWrite, 0, bytesToWrite.Length);
            }
            fs.Close();
        }

        /// <summary>
        /// this method retrieves the bucket filename, bucket files are stored in the directory as specified by the seetings object SearchEngineGlobalSettings.TempDir
        /// </summary>
        /// <param name="bucket"></param>
        /// <returns></returns>
        public string GetBucketfileName(int bucket)
        {
            return SearchEngineEnvironmentUtil.Util.getTempDir() + "\\SSID" + ssmNumericId + "_bucket" + bucket;
        }


        /// <summary>
        /// This method collects all search space results if the search is run in testing mode. 
        /// Else, these SearchSpaceResults is kept empyt.
        /// It also cleans up remaining data not removed by .net core
        /// </summary>
        /// <returns></returns>
        public SearchEngine_TransferObjects.SearchSpaceResults getSearchSpaceResults()
        {
            if (testingMode)
            {
                long impgN = impgs.N;
                double digestionTime = currentSearchSpaceFactory.digestionWatch.Elapsed.TotalSeconds;
                double modifyingTime = currentSearchSpaceFactory.modifyWatch.Elapsed.TotalSeconds;
                uint totalMemoryEstimate_ = totalMemoryEstimate;
                ulong impgTotal = impgs.Total;
                ulong impgMaximum = (ulong)impgs.Max;
                ulong impgMean = (ulong)impgs.Mean;
                // This converts bytes to MB, where 1048576 = 1024 * 1024.
                int totalMemoryEstimate__ = (int)(((ulong)impgTotal * (ulong)sizeOneModPept) / 1048576);
                int averageBucketSize = totalMemoryEstimate__ / numberOfBuckets;

                // decoys
                long decoysN = decoys.N;
                ulong decoysTotal = decoys.Total;
                ulong decoysMaximum = (ulong)decoys.Max;
                ulong decoysMean = (ulong)decoys.Mean;
                // The -1 marker from the constructor is reported as the original protein count.
                int addDecoys_ = addDecoys == -1 ? originalNumberOfProteins : addDecoys;

                currentSearchSpaceFactory.digestManager.RemoveDigestionTasks();
                EnvironmentVariables.Util.FlushFullGC(true, true);

                return new SearchEngine_TransferObjects.SearchSpaceResults(impgN, digestionTime, modifyingTime, totalMemoryEstimate_,
                    numberOfBuckets, N, impgTotal, impgMaximum, impgMean, totalMemoryEstimate__, averageBucketSize, decoysN, decoysTotal, decoysMaximum, decoysMean, originalNumberOfProteins, addDecoys_);
            }
            else
            {
                EnvironmentVariables.Util.FlushFullGC(true, true);
                return new SearchEngine_TransferObjects.SearchSpaceResults();
            }



        }


        public int numberOfBuckets { get { return nrOfBuckets; } set { nrOfBuckets = value; } }
        public List<IIMPG>[] buckets {  get { return bckets; } set { bckets = value; }  }
        public float[] bucketBoundaries {  get { return boundaries; }  set { boundaries = value; }  }

        public bool IsDecoy(IPeptide smp)
        {
            return this.currentSearchSpaceFactory.digestManager.getFasta().isDecoy((((SingleModifiedPeptide)smp).unmodifiedPeptide));
        }

        public SearchSpaceManager(ISearchSpaceFactory currentSearchSpaceFactory, int N)
        {
            this.currentSearchSpaceFactory = currentSearchSpaceFactory;
            // This constructor uses a fixed 5000 MB limit and does not register the manager or
            // create buckets.
            memoryRestriction = 5000;
            this.N = N;
            TestNumberOfModPeptsPerDigestPept();
        }

        public void TestNumberOfModPeptsPerDigestPept()
        {
            List<ModifiedPeptide> x = currentSearchSpaceFactory.processNextN(N);

            System.Linq.IGrouping<string, ModifiedPeptide> test1 = x.GroupBy(xx => xx.unmodifiedPeptide.ToString()).OrderByDescending(g => g.Count()).First();
            String pept = currentSearchSpaceFactory.digestManager.getFasta().getPeptideSequence(test1.ElementAt<ModifiedPeptide>(0).unmodifiedPeptide).ToString();
            pept = pept ?? "";
        }

        public List<ModifiedPeptide> OrderPeptides(List<ModifiedPeptide> listToOrder)
        {
            // The tie-break keys after mass give peptides of equal mass a fixed order, even though
            // the sort runs in parallel.
            return listToOrder.AsParallel().OrderBy(i => i.mass).ThenBy(i => i.unmodifiedPeptide.Length).ThenBy(i => i.channel).ThenBy(i => i.unmodifiedPeptide.Offset).ThenBy(i => i.unmodifiedPeptide.SequenceHash).ToList();
        }

        public void RemovePeptideFile(int bucket)
        {
            if (File.Exists(GetBucketfileName(bucket)))
                File.Delete(GetBucketfileName(bucket));
        }
    }
}
