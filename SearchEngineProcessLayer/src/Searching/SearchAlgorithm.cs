/*
 * Matches tandem mass spectra to groups of modified peptides by precursor mass and keeps the
 * best-scoring match per scan. A search takes a block of scans, or a random sample for a first
 * pass, and preprocesses them in parallel. It pairs each scan with every peptide group whose
 * recalibrated charged mass lies within the calibration tolerance, builds in-silico spectra for
 * the paired groups, scores all pairs in parallel and reduces them to one PSM per scan. Peptide
 * groups come from the search space manager in mass buckets: with fewer than three buckets all are
 * loaded at construction, otherwise the buckets spanning a block's mass range are read one by one
 * during each search. PSMs passed to updateDictionary are attached, by original scan index, to the
 * same scans in later block searches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BGSRawAPI;
using ProteomicsTools.MSAlgorithms;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using SearchEngineProcessLayer.RawFileAccess;
using MassRecalibrationLibrary;
using ProteomicsTools.Molecule;

namespace SearchEngineProcessLayer.Searching
{
    class SearchAlgorithm
    {
        /// <summary>
        /// Set to true only by CheckIfAllPeptideBucketsFitInRam; while false, doSearch reads the
        /// needed buckets from the search space manager for every block.
        /// </summary>
        public bool allBucketsInRAM;

        protected ISearchSpaceManager ssm;
        

        protected DataManager dataManager;

        /// <summary>
        /// Static and fixed-seeded, so the first-pass scan sample repeats from process start to
        /// process start, and successive calls on any instance continue one shared sequence.
        /// </summary>
        protected static Random rng = new Random(1990);

        /// <summary>
        /// Gets one entry per call of the mass-matching step, so a search spanning three buckets
        /// adds three counts; cleared only by EmptyMatchesPerBucketList.
        /// </summary>
        public List<int> numberOfMatchesPerBucket;

        protected InSilicoSpectrumBuilder insilicoBuilder;

        /// <summary>
        /// Filled by updateDictionary and read in the block doSearch, which hands each scan's
        /// earlier PSMs to its ProcessedScanEvent.
        /// </summary>
        protected Dictionary<int, List<PSMObject>> psmsGroupedPerOriginalScanIndex;
        protected MassRecalibrationLibrary.AMassRecalibration recalibrationObject;

        /// <summary>
        /// The peptide groups the mass sweep runs over; when not all buckets fit, each bucket read
        /// in doSearch replaces this list.
        /// </summary>
        protected List<IIMPG> bucketsInRAM = new List<IIMPG>();

        /// <summary>
        /// Keyed by a peptide group's hash code, counting how many scans matched it; only
        /// doMatchingOnMassTest adds to it and WriteDictionary empties it.
        /// </summary>
        private ConcurrentDictionary<int, int> nrOfScansPerIMPG = new ConcurrentDictionary<int, int>();

       

        public SearchAlgorithm(ISearchSpaceManager ssm, AMassRecalibration recalibrationObject, DataManager dataManager)
        {
            this.ssm = ssm;
            insilicoBuilder = new InSilicoSpectrumBuilder(this.ssm);
            this.dataManager = dataManager;
            this.recalibrationObject = recalibrationObject;
            numberOfMatchesPerBucket = new List<int>();
            this.psmsGroupedPerOriginalScanIndex = new Dictionary<int, List<PSMObject>>();
            // Runs after ssm is set because it reads the bucket count and buckets from it.
            CheckIfAllPeptideBucketsFitInRam();
        }

        public SearchAlgorithm(Run run, Boolean calibrationSearch)
        {
            // The parent's calibration search space is used for a calibration search and its
            // regular search space otherwise.
            if (calibrationSearch)
            {
                this.ssm = SearchSpaceManagerStrategy.getSearchSpaceManager(run.getParent().calibrationSearchSpaceID);
            }
            else
            {
                this.ssm = SearchSpaceManagerStrategy.getSearchSpaceManager(run.getParent().searchSpaceID);
            }
            insilicoBuilder = new InSilicoSpectrumBuilder(ssm);
            // The data is opened with full loading, since both doSearch and doFirstPassSearch read
            // scans through sepRunData.
            dataManager = DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL);
            recalibrationObject = run.m1MassCalibration;
            numberOfMatchesPerBucket = new List<int>();
            this.psmsGroupedPerOriginalScanIndex = new Dictionary<int, List<PSMObject>>();
            CheckIfAllPeptideBucketsFitInRam();
        }

        public void UpdateCalibrationObject(Run run)
        {
            this.recalibrationObject = run.m1MassCalibration;
        }

        public void EmptyMatchesPerBucketList()
        {
            numberOfMatchesPerBucket = new List<int>();
        }

        private void CheckIfAllPeptideBucketsFitInRam()
        {
            // Below three buckets everything is held in bucketsInRAM and allBucketsInRAM stays
            // true for the object's life; otherwise the flag keeps its default false.
            if (ssm.numberOfBuckets < 3)
            {
                allBucketsInRAM = true;
                // With no buckets loaded in ssm and none held here, the file of bucket 0 is read,
                // which holds every bucket; otherwise every in-memory bucket is concatenated.
                if (ssm.buckets == null && bucketsInRAM.Count == 0)
                {
                    //First time, fill with bucket 0
                    bucketsInRAM = ssm.ReadModifiedPeptideFile(0);
                }
                else
                {
                    // Cleared first so the concatenation holds each bucket once.
                    bucketsInRAM.Clear();
                    for (int i = 0; i < ssm.numberOfBuckets; i++)
                    {
                        bucketsInRAM.AddRange(ssm.buckets[i]);
                    }
                }
            }
        }

        public AMassRecalibration MassCalibration
        {
            get 
            {
                return this.recalibrationObject;
            }
            set
            {
                // A null value is ignored, leaving the previous calibration in place;
                // UpdateCalibrationObject has no such check.
                if (value != null)
                {
                    this.recalibrationObject = value;
                }
            }
        }

        public List<PSMObject> doSearchAndKeepBestPSMPerScan(int ms2FileNumber, BucketObject scanBucket, ScanEvent[] blockOfScans, int runIndex)
        {
            // The reduction to the best PSM per scan already happens inside doSearch, so this only
            // forwards the call.
            return doSearch(ms2FileNumber, scanBucket, blockOfScans, runIndex);
        }

        public virtual List<PSMObject> doSearch(int ms2FileNumber, BucketObject scanBucket, ScanEvent[] blockOfScans, int runIndex)
        {
            List<SearchEngineProcessLayer.RawFileAccess.ProcessedScanEvent> processedScans = new List<ProcessedScanEvent>();
            for (int i = 0; i < blockOfScans.Length; i++)
            {
                // Scan i of the block sits at startScanIndex + i in the MS2 file; its original
                // index is the key for earlier PSMs.
                int originalScanIndex = dataManager.sepRunData[runIndex].ms2files[ms2FileNumber].getOriginalScanIndex(scanBucket.startScanIndex + i);
                List<PSMObject> oldResults = null;
                // Scans with earlier PSMs from updateDictionary get that list; the rest get a new
                // empty list.
                if (psmsGroupedPerOriginalScanIndex.TryGetValue(originalScanIndex, out oldResults))
                {
                    processedScans.Add(new ProcessedScanEvent(blockOfScans[i], ms2FileNumber,
                        scanBucket.startScanIndex + i, originalScanIndex,oldResults));
                }
                else
                {
                    processedScans.Add(new ProcessedScanEvent(blockOfScans[i], ms2FileNumber,
                        scanBucket.startScanIndex + i, originalScanIndex,new List<PSMObject>()));
                }
                
            }

            // Every scan is preprocessed before matching starts, since
            // doSearch(ProcessedScanEvent[]) reads the processed scans.
            Parallel.ForEach(processedScans, processedScan => ProcessedScanEvent.threatExecute(processedScan));

            return doSearch(processedScans.ToArray());
        }

        public virtual List<PSMObject> doFirstPassSearch(int nrOfScans, int runIndex)
        {
            List<ProcessedScanEvent> processedScans = new List<ProcessedScanEvent>();
            for (int i = 0; i < nrOfScans; i++)
            {
                // Sampling is with replacement, so one scan index can appear more than once in the
                // sample.
                int scanIndex = rng.Next(dataManager.sepRunData[runIndex].ms2files[0].NrOfScans);
                int originalScanIndex = dataManager.sepRunData[runIndex].ms2files[0].getOriginalScanIndex(scanIndex);
                processedScans.Add(new ProcessedScanEvent(dataManager.sepRunData[runIndex].ms2files[0].getScan(scanIndex)
                    , 0, scanIndex,originalScanIndex, new List<PSMObject>()));
            }
            // The sample is put in scan-index order before matching, as the scans of a block are.
            processedScans = processedScans.OrderBy(x => x.scanIndex).ToList();

            Parallel.ForEach(processedScans, processedScan => ProcessedScanEvent.threatExecute(processedScan));

            return doSearch(processedScans.ToArray());
        }

        protected virtual List<PSMObject> doSearch(ProcessedScanEvent[] processedScans)
        {
            List<ScanModifiedPeptideMatch> scanModifiedPeptideMatches = new List<ScanModifiedPeptideMatch>();

            // With buckets on disk, only those covering the mass range from the first scan to the
            // last are loaded; the range uses the first scan's recalibrated precursor minus its
            // tolerance and the last scan's plus its tolerance.
            if (!allBucketsInRAM)
            {
                //Find first and last required buckets
                float minMass = (float)MSUtil.getMass(this.recalibrationObject.getRecalibratedMass(processedScans[0].scan.PrecusorSelection[0].PrecursorMZ, processedScans[0].scan.RT) - this.recalibrationObject.getTolerance(processedScans[0].scan.PrecusorSelection[0].PrecursorMZ, processedScans[0].scan.RT), processedScans[0].scan.PrecusorSelection[0].PrecursorCharge);
                int processedScansCount = processedScans.Length - 1;
                float maxMass = (float)MSUtil.getMass(this.recalibrationObject.getRecalibratedMass(processedScans[processedScansCount].scan.PrecusorSelection[0].PrecursorMZ, processedScans[processedScansCount].scan.RT) + this.recalibrationObject.getTolerance(processedScans[processedScansCount].scan.PrecusorSelection[0].PrecursorMZ, processedScans[processedScansCount].scan.RT), processedScans[processedScansCount].scan.PrecusorSelection[0].PrecursorCharge);
       
                List<int> currentNeededPeptWindows = new List<int>();

                int bucket = 0;

                //Left boundary
                while (bucket < ssm.bucketBoundaries.Length && minMass > ssm.bucketBoundaries[bucket])
                {

                    bucket++;
                }
                //Right boundary
                while (bucket < ssm.bucketBoundaries.Length && ssm.bucketBoundaries[bucket] < maxMass)
                {
                    currentNeededPeptWindows.Add(bucket);
                    bucket++;
                }
                // The bucket the scan stops at is always added, and it may equal
                // bucketBoundaries.Length when maxMass lies above the last boundary.
                currentNeededPeptWindows.Add(bucket);
                for (int i = 0; i < currentNeededPeptWindows.Count; i++)
                {
                    // Each read replaces bucketsInRAM, so the matches are taken bucket by bucket
                    // and appended before the next bucket is loaded.
                    bucketsInRAM = ssm.ReadModifiedPeptideFile(currentNeededPeptWindows[i]);
                    scanModifiedPeptideMatches.AddRange(doMatchingOnMass(processedScans));
                }

            }
            else
            {
                scanModifiedPeptideMatches = doMatchingOnMass(processedScans);
            }

            // Scoring runs only after in-silico spectra are built for every bucket's matched
            // groups.
            Parallel.ForEach(scanModifiedPeptideMatches, scanPeptMatch => scanPeptMatch.CalculateResults());

            // One entry per scan, holding its highest-scoring match; null matches are dropped.
            return CalculateHighestMatchPerScan(scanModifiedPeptideMatches);
        }

        /// <summary>
        /// Sweeps scans against peptide groups: too light a group moves start past it for all later
        /// scans, too heavy a group ends the current scan's loop. This only finds every match if
        /// groups are in ascending mass and scans in ascending precursor order.
        /// </summary>
        private List<ScanModifiedPeptideMatch> doMatchingOnMass(ProcessedScanEvent[] processedScans)
        {
            List<ScanModifiedPeptideMatch> scanModifiedPeptideMatches = new List<ScanModifiedPeptideMatch>();

            int start = 0;
            // Flags by position in bucketsInRAM, so a group matched by several scans gets its
            // in-silico spectrum queued once.
            bool[] buildInsilico = new bool[bucketsInRAM.Count];
            List<IIMPG> peptidesForInsilicoSpectraList = new List<IIMPG>();
            for (int currentSpec = 0; currentSpec < processedScans.Length; currentSpec++)
            {
                float tolerance = (float)this.recalibrationObject.getTolerance(processedScans[currentSpec].scan.PrecusorSelection[0].PrecursorMZ, processedScans[currentSpec].scan.RT);
                for (int currentPept = start; currentPept < bucketsInRAM.Count; currentPept++)
                {
                    // The group's neutral mass is charged with the scan's precursor charge and
                    // recalibrated at the scan's retention time, then compared with the measured
                    // precursor m/z.
                    double pepMassCharged = this.recalibrationObject.getRecalibratedMass(MSUtil.applyCharge(bucketsInRAM[currentPept].mass, processedScans[currentSpec].scan.PrecusorSelection[0].PrecursorCharge), processedScans[currentSpec].scan.RT);
  
                    double specMass = processedScans[currentSpec].scan.PrecusorSelection[0].PrecursorMZ;

                    double massDif = pepMassCharged - specMass;
                    // Example with tolerance 0.01 and precursor 500.00: 499.98 gives -0.02, too
                    // light, start++; 500.005 gives 0.005, a match; 500.05 gives 0.05 and breaks.
                    if (Math.Abs(massDif) <= tolerance)
                    {
                        scanModifiedPeptideMatches.Add(new ScanModifiedPeptideMatch(processedScans[currentSpec], bucketsInRAM[currentPept]));
                        if(!buildInsilico[currentPept])
                        {
                            peptidesForInsilicoSpectraList.Add(bucketsInRAM[currentPept]);
                            buildInsilico[currentPept] = true;
                        }
                    }
                    else if (massDif > tolerance)
                    {
                        break;
                    }
                    else
                    {
                        start++;
                    }
                }
            }

            insilicoBuilder.buildInsilicoSpectra(peptidesForInsilicoSpectraList);
            Console.WriteLine("Number of matches between isobaric peptide groups and spectra: " + scanModifiedPeptideMatches.Count);
            // One count per call, so numberOfMatchesPerBucket lines up with the buckets searched.
            numberOfMatchesPerBucket.Add(scanModifiedPeptideMatches.Count);
            return scanModifiedPeptideMatches;
        }

        /// <summary>
        /// Performs the same sweep as doMatchingOnMass and also counts, per matched group, how many
        /// scans matched it, for WriteDictionary.
        /// </summary>
        public List<ScanModifiedPeptideMatch> doMatchingOnMassTest(ProcessedScanEvent[] processedScans)
        {
            List<ScanModifiedPeptideMatch> scanModifiedPeptideMatches = new List<ScanModifiedPeptideMatch>();

            int start = 0;
            bool[] buildInsilico = new bool[bucketsInRAM.Count];
            List<IIMPG> peptidesForInsilicoSpectraList = new List<IIMPG>();
            for (int currentSpec = 0; currentSpec < processedScans.Length; currentSpec++)
            {
                float tolerance = (float)this.recalibrationObject.getTolerance(processedScans[currentSpec].scan.PrecusorSelection[0].PrecursorMZ, processedScans[currentSpec].scan.RT);
                for (int currentPept = start; currentPept < bucketsInRAM.Count; currentPept++)
                {
                    double pepMassCharged = this.recalibrationObject.getRecalibratedMass(MSUtil.applyCharge(bucketsInRAM[currentPept].mass, processedScans[currentSpec].scan.PrecusorSelection[0].PrecursorCharge), processedScans[currentSpec].scan.RT);

                    double specMass = processedScans[currentSpec].scan.PrecusorSelection[0].PrecursorMZ;

                    double massDif = pepMassCharged - specMass;
                    if (Math.Abs(massDif) <= tolerance)
                    {
                        scanModifiedPeptideMatches.Add(new ScanModifiedPeptideMatch(processedScans[currentSpec], bucketsInRAM[currentPept]));
                        // The update lambda returns the old count plus one; a new key starts at 1.
                        nrOfScansPerIMPG.AddOrUpdate(bucketsInRAM[currentPept].GetHashCode(), 1, (key, oldValue) => oldValue = oldValue + 1);
                        if (!buildInsilico[currentPept])
                        {
                            peptidesForInsilicoSpectraList.Add(bucketsInRAM[currentPept]);
                            buildInsilico[currentPept] = true;
                        }
                    }
                    else if (massDif > tolerance)
                    {
                        break;
                    }
                    else
                    {
                        start++;
                    }
                }
            }

            insilicoBuilder.buildInsilicoSpectra(peptidesForInsilicoSpectraList);
            Console.WriteLine("Number of matches between isobaric peptide groups and spectra: " + scanModifiedPeptideMatches.Count);
            numberOfMatchesPerBucket.Add(scanModifiedPeptideMatches.Count);
            return scanModifiedPeptideMatches;
        }

        /// <summary>
        /// Takes each match's BestMatch and frees its fragment ion lists, then keeps the
        /// highest-scoring PSM per scan index. On equal scores, a decoy holder is replaced by the
        /// later PSM. Example for one scan: decoy 10, target 10, 8 gives the target.
        /// </summary>
        protected virtual List<PSMObject> CalculateHighestMatchPerScan(List<ScanModifiedPeptideMatch> scanModPeptList)
        {
            
            if (scanModPeptList.Count > 0)
            {
                //Get the highest score per scan
                List<PSMObject> result = new List<PSMObject>(scanModPeptList.Count);


                //Dispose all Fragmentions for search
                foreach (ScanModifiedPeptideMatch spm in scanModPeptList)
                {
                    if (spm.BestMatch != null)
                    {
                        result.Add(spm.BestMatch);
                    }
                    // The null check skips peptides already freed through an earlier match.
                    if (spm.modifiedPeptide.SingleModifiedPeptidesList != null)
                    {
                        foreach (SingleModifiedPeptide smp in spm.modifiedPeptide.SingleModifiedPeptidesList)
                        {
                            smp.IonList.Clear();
                            smp.IonList = null;
                        }
                        spm.modifiedPeptide.SingleModifiedPeptidesList.Clear();
                        spm.modifiedPeptide.SingleModifiedPeptidesList = null;
                    }
                
                }


                // OrderBy is stable, so PSMs of one scan keep their order, and that order decides
                // which one wins a tie.
                result = result.OrderBy(o => o.scanIndex).ToList();
                var result2 = new List<PSMObject>();
                // No match had a BestMatch, so no scan gets a PSM.
                if (result.Count == 0)
                {
                    return result2;
                }
                
                int currentSpec = result[0].scanIndex;
                PSMObject highestPeptideMatchSoFar = result[0];
                for (int currentResult = 1; currentResult < result.Count; currentResult++)
                {
                    // A lower score on the same scan matches no branch and is dropped.
                    if (currentSpec == result[currentResult].scanIndex && result[currentResult].score > highestPeptideMatchSoFar.score)
                    {
                        highestPeptideMatchSoFar = result[currentResult];
                    }
                    else if (currentSpec != result[currentResult].scanIndex)
                    {
                        currentSpec = result[currentResult].scanIndex;
                        // On a new scan index the previous scan's winner is stored as a copy and
                        // the current PSM starts the next run.
                        result2.Add(new PSMObject(highestPeptideMatchSoFar));
                        highestPeptideMatchSoFar = result[currentResult];
                    }
                    else if (result[currentResult].score == highestPeptideMatchSoFar.score)
                    {
                        if (ssm.IsDecoy(highestPeptideMatchSoFar.peptide))
                        {
                            highestPeptideMatchSoFar = result[currentResult];
                        }
                    }
                }
                // The last scan's winner is stored after the loop, since no later scan index
                // triggers it.
                result2.Add(new PSMObject(highestPeptideMatchSoFar));

                return result2;
            }
            return new List<PSMObject>();
        }

        /// <summary>
        /// Appends each PSM to its original scan's list and counts PSMs whose scan already had a
        /// list. Example: original indices 4, 4, 7 on an empty dictionary give a count of 1.
        /// </summary>
        public void updateDictionary(List<PSMObject> results)
        {
            int identifiedBefore = 0;
            foreach (PSMObject result in results)
            {
                int originalScanIndex = result.originalScanIndex;
                if (!psmsGroupedPerOriginalScanIndex.ContainsKey(originalScanIndex))
                {
                    psmsGroupedPerOriginalScanIndex[originalScanIndex] = new List<PSMObject>();
                }
                else
                {
                    identifiedBefore++;
                }
                psmsGroupedPerOriginalScanIndex[originalScanIndex].Add(result);
            }
            Console.WriteLine("Scans identified before: "+identifiedBefore);
        }

        public void resetDictionary()
        {
            // After this, later block searches hand every scan an empty list of earlier PSMs.
            this.psmsGroupedPerOriginalScanIndex = new Dictionary<int, List<PSMObject>>();
        }

        public int[] NrOfMatchesPerBucket
        {
            get
            {
                // Returns a copy, so the caller's array doesn't change with later searches.
                return numberOfMatchesPerBucket.ToArray();
            }
        }

        /// <summary>
        /// Writes a histogram: row k holds how many peptide groups were matched by exactly k scans.
        /// Counts {1, 1, 3} give rows 0:0, 1:2, 2:0, 3:1. Row 0 is always 0, and an empty counter
        /// makes Max throw InvalidOperationException.
        /// </summary>
        public void WriteDictionary(String filePath)
        {
            int[] sumOfIMPGs = new int[this.nrOfScansPerIMPG.Values.Max() + 1];

            foreach (KeyValuePair<int, int> kvp in this.nrOfScansPerIMPG)
            {
                sumOfIMPGs[kvp.Value]++;
            }
            StreamWriter sw = new StreamWriter(filePath);
            sw.WriteLine("Scans\tIMPGs");
            for(int i = 0; i< sumOfIMPGs.Length;i++)
            {
                sw.WriteLine(i+"\t"+sumOfIMPGs[i]);
            }
            sw.Close();

            // Replaced after writing, so the next histogram counts only later calls of
            // doMatchingOnMassTest.
            this.nrOfScansPerIMPG = new ConcurrentDictionary<int, int>();
        }
    }
}
