/*
 * Opens a raw acquisition, choosing a Thermo reader for a .raw file, a Sciex reader for a .wiff
 * file or a Bruker reader for a folder. For FULL loading it processes all scans into per-run data
 * and gives each run bucket boundaries from a strategy sized by the memory restriction and the
 * scan size distribution. Managers are cached in a static dictionary keyed by experiment name,
 * path and loading type, so repeat calls return the same instance. GUI loading gets or creates the
 * cached FULL manager and shares its run data and results. The memory restriction and bucket
 * strategy are static, so every manager uses them.
 */
using System;
using SearchEngineProcessLayer.RawFileAccess;
using System.Collections.Generic;
using SearchEngineProcessLayer.Settings;
using SearchEngine_TransferObjects;
using System.IO;
using System.Diagnostics;
using TELVOTRORawAPI;
using SearchEngineProcessLayer;
using MessageLoggerNS;
using BrukerUtility;
using SearchEngineProcessLayer.RawFileAccess.FileProcessors;
using SearchEngineProcessLayer.RawFileAccess.FileReaders;

namespace SearchEngineProcessLayer
{

	public class DataManager
	{

		/// <summary>
		/// Keys are the experiment name, path and the loading type's name joined into one string;
		/// entries stay until Remove is called.
		/// </summary>
		private static Dictionary<string, DataManager> openManager = new Dictionary<string,DataManager>();

        private static IFileProcessor fileProcessor = new FileProcessor2DFeatures();

        /// <summary>
        /// Each FULL construction overwrites this with a MatchBasedScanBuckets instance before any
        /// run uses it.
        /// </summary>
        private static IBucketStrategy bucketStrategy = new FixedScansBuckets(10000);

        /// <summary>
        /// Read only when a FULL manager is built, so a change affects only managers created
        /// afterwards.
        /// </summary>
        public static int memoryRestriction = 500;


        private string expName;
		public List<SeparatedRunData> sepRunData = new List<SeparatedRunData>();
		private IFileReader fileReader;
		public int numberOfSearches;
		private RawFileResults rawFileResults;


        public double executionTime;


        /// <summary>
        /// Throws NotSupportedException when the path is missing, when a file ends in neither .raw
        /// nor .wiff (the check ignores case), or when the reader reports MRM data.
        /// </summary>
        private DataManager(string expName, string rawFilePath,int nrOfSearches, DataManagerLoadingType loadingType, ulong impgCount)
		{
			if (File.Exists(rawFilePath) || Directory.Exists(rawFilePath))
			{
				this.expName = expName;
                Stopwatch sw = Stopwatch.StartNew();
                this.numberOfSearches = nrOfSearches;
				
				
					if (File.Exists(rawFilePath))
					{
						if (rawFilePath.ToLower().EndsWith(".raw"))
						{
							Console.WriteLine("Starting to read Thermo RAW file");
							fileReader = new ThermoReader(rawFilePath, expName, 15d, 0d, 10d, 0d);
						}
						else if (rawFilePath.ToLower().EndsWith(".wiff"))
						{
							Console.WriteLine("Starting to read Sciex WIFF file");
							fileReader = new SciexReader(rawFilePath,expName, 0d, 0.005, 0d, 0.005);
						}
					}
					else if (Directory.Exists(rawFilePath))
					{
						Console.WriteLine("Starting to read Bruker folder");
						fileReader = new BrukerReader(rawFilePath,expName, 0d, 0.005, 0d, 0.005);
					
				    }

					if (fileReader == null) { throw new NotSupportedException("The selected file type is not supported"); }
					if (fileReader.isMRM()) { throw new NotSupportedException("The selected file is not DDA or DIA, so processing is stopped"); }
                    
                if(loadingType == DataManagerLoadingType.FULL)
                {
                    // Fills sepRunData through the ref parameter. The bucket calculation below
                    // reads sepRunData[0].ms2files[0], so at least one run with an MS2 file must
                    // exist.
                    rawFileResults = fileProcessor.processAllScans(fileReader, ref sepRunData, nrOfSearches);

                    Console.WriteLine("Calculating bucket boundaries");
                    // This replaces the static strategy, so the boundaries come from this file's
                    // own scan sizes and its first run's first MS2 file.
                    setBucketStrategy(new MatchBasedScanBuckets(memoryRestriction,
                        rawFileResults.scanSizeDistribution, impgCount, sepRunData[0].ms2files[0].scanCounter));

                    foreach (var sRd in sepRunData)
                    {
                        sRd.OpenFileReaderAndSetBucketBoundaries(bucketStrategy);
                    }
                } else if(loadingType == DataManagerLoadingType.GUI)
                {
                    // GUI mode reuses or creates the cached FULL manager and shares its run data,
                    // so the raw file is processed only once. rawFileResults is shared from it too.
                    var dm = callOpenManager(expName, rawFilePath, nrOfSearches,DataManagerLoadingType.FULL);

                    // The lists and results object are shared by reference, not copied, while this
                    // manager keeps the reader it created above.
                    this.sepRunData = dm.sepRunData;
                    this.rawFileResults = dm.rawFileResults;
                }

				sw.Stop();
                // Measured in seconds from reader creation to here; for GUI loading it includes
                // getting the FULL manager.
                this.executionTime = sw.Elapsed.TotalSeconds;
				}	
				else
				{
					MessageLogger.getInstance().logLine("Could not find file! Please check path: " + rawFilePath, ErrorLevel.FATAL, MessageType.FAIL);
					throw new NotSupportedException("The selected file could not be found");
				}

		}

        public static DataManager callOpenManager(string expName, string file, int nrOfSearches, DataManagerLoadingType loadingType = DataManagerLoadingType.FULL, ulong impgCount = 0)
        {
            // Only the first call's nrOfSearches and impgCount are used; later calls with the same
            // key return the cached manager unchanged.
            if (!openManager.ContainsKey(expName + file + loadingType))
            {
                openManager[expName + file + loadingType] = new DataManager(expName, file, nrOfSearches, loadingType, impgCount);
            }
            return openManager[expName + file + loadingType];
        }

        public static DataManager callOpenManager(SuperRun superRun, DataManagerLoadingType loadingType = DataManagerLoadingType.FULL) {
            var key = getKey(superRun, loadingType);
            if (!openManager.ContainsKey(key))
            {
                // Target and decoy counts are summed, for example 1200 + 1200 = 2400.
                ulong impgCount = superRun.searchSpaceResults.totalIMPG + superRun.searchSpaceResults.totalDecoyIMPG;
                openManager[key] = new DataManager(superRun.getParent().ExperimentDateName, superRun.rawFilePath, superRun.nrOfSearches, loadingType, impgCount);
            }
            return openManager[key];
        }

        private static string getKey(SuperRun superRun, DataManagerLoadingType loadingType) {
            return superRun.getParent().ExperimentDateName + superRun.rawFilePath + loadingType;
        }

        public static void setMemoryRestrictrion(int memRestriction)
        {
            memoryRestriction = memRestriction;
        }

        public static void setBucketStrategy(IBucketStrategy chosenBucketStrategy)
        {
            bucketStrategy = chosenBucketStrategy;
        }


        public RawFileResults GetRawFileResults()
		{
            // In GUI mode the results object is shared, so this also overwrites the FULL manager's
            // executionTime.
            rawFileResults.executionTime = executionTime;
            return rawFileResults;
		}

		public IFileReader FileReader
		{
			get { return fileReader; }
		}

        public bool isAbSciex
        {
            get
            {
                return this.fileReader.isAbSciex();
            }
        }

		public double getMS1ToleranceFactor()
		{
			// Returns 10 when MS1 data is centroided and 2 otherwise; needs rawFileResults, which
			// only FULL and GUI loading set.
			if (rawFileResults.ms1centroided) { return 10; }
			else { return 2; }
		}

		public double getMS2ToleranceFactor()
		{
			if (rawFileResults.ms2centroided) { return 10; }
			else { return 2; }
		}

        public void Close()
        {
            // In GUI mode these runs belong to the FULL manager too, so closing either closes
            // both.
            foreach(var sepRun in sepRunData)
            {
                sepRun.Close();
            }
        }

        public static void Remove(SuperRun run, DataManagerLoadingType type = DataManagerLoadingType.FULL)
        {
            // Only drops the cache entry; it does not call Close.
            openManager.Remove(getKey(run, type));
        }
	}
}
