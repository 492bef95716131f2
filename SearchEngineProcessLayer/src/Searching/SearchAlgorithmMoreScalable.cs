/*
 * Searches blocks of MS2 scans against mass-sorted groups of isobaric modified peptides (IIMPG).
 * When not all peptide buckets fit in memory, it loads one bucket file at a time from the
 * SearchSpaceManager. doSearch derives the block's neutral mass window, advances a forward-only
 * bucket cursor to pick the overlapping buckets, and runs doSearchWithOnePeptideBucket for each of
 * them. That method takes the tolerance matches from doMatchingOnMass and then, scan by scan,
 * refreshes impgDictionary to build spectra for new masses and free lower ones, scores the matches
 * in parallel and keeps the top PSM. The cursor, the loaded bucket and the dictionary persist
 * between calls, so buckets below the cursor are not searched again until ResetPeptideBucketIndex
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ProteomicsTools.Molecule;
using ProteomicsTools.MSAlgorithms;

using SearchEngine_TransferObjects;
using Digestion;
using MassRecalibrationLibrary;

using BGSRawAPI;
using ModificationDesigner;


using ReportManager;

using ProcessLayer;
using SearchEngineProcessLayer.RawFileAccess;
using System.Threading.Tasks;

namespace SearchEngineProcessLayer.Searching
{
    class SearchAlgorithmMoreScalable: SearchAlgorithm
    {
        /// <summary>
        /// Maps a peptide-group mass to the IMPGs of that mass whose in silico spectra have been
        /// built; updateIMPGDictionary adds and evicts entries, and doSearch swaps in an empty
        /// dictionary whenever a different bucket is loaded.
        /// </summary>
        System.Collections.Generic.Dictionary<float, System.Collections.Generic.List<IIMPG>> impgDictionary = new System.Collections.Generic.Dictionary<float, System.Collections.Generic.List<IIMPG>>();

        /// <summary>
        /// specific to SearchAlgorithmMoreScalable - for searching one bucket at a time
        /// </summary>
        int peptideBucketIDInRAM = 0;
        /// <summary>
        /// Cursor into ssm.bucketBoundaries that doSearch only moves forward; a value equal to the
        /// boundary count selects the bucket above the last boundary.
        /// </summary>
        int peptideBucketIndex = 0;

        public SearchAlgorithmMoreScalable(Run run, bool calibrationSearch)
            : base(run, calibrationSearch)
        {
        }

        public SearchAlgorithmMoreScalable(SearchSpaceManager ssm, MassRecalibrationLibrary.AMassRecalibration recalibrationObject, DataManager dataManager): base(ssm, recalibrationObject, dataManager)
        {
        }

        /// <summary>
        /// Rewinds the bucket cursor and empties bucketsInRAM; the empty list forces the next
        /// doSearch to reload a bucket even if its index equals peptideBucketIDInRAM.
        /// </summary>
        public void ResetPeptideBucketIndex()
        {
            peptideBucketIDInRAM = 0;
            peptideBucketIndex = 0;
            bucketsInRAM.Clear();
        }

        public override System.Collections.Generic.List<PSMObject> doSearch(int ms2FileNumber, BucketObject scanBucket, ScanEvent[] blockOfScans, int runIndex)
        {
            System.Collections.Generic.List<PSMObject> finalPSMlist = new System.Collections.Generic.List<PSMObject>();

            if(!allBucketsInRAM)
            {
                // Lower edge of the block's neutral mass window, from the first scan's
                // recalibrated precursor m/z minus its tolerance; the first and last scans are
                // taken as the block's lowest and highest precursors.
                float minMass = (float)ProteomicsTools.MSAlgorithms.MSUtil.getMass(recalibrationObject.getRecalibratedMass(blockOfScans[0].PrecusorSelection[0].PrecursorMZ, blockOfScans[0].RT )
                            - recalibrationObject.getTolerance(blockOfScans[0].PrecusorSelection[0].PrecursorMZ, blockOfScans[0].RT), blockOfScans[0].PrecusorSelection[0].PrecursorCharge);
                int last = blockOfScans.Length - 1;
                float maxMass = (float)ProteomicsTools.MSAlgorithms.MSUtil.getMass(recalibrationObject.getRecalibratedMass(blockOfScans[last].PrecusorSelection[0].PrecursorMZ , blockOfScans[last].RT)
                            + recalibrationObject.getTolerance(blockOfScans[last].PrecusorSelection[0].PrecursorMZ, blockOfScans[last].RT), blockOfScans[last].PrecusorSelection[0].PrecursorCharge);
                System.Collections.Generic.List<int> peptideBucketIndexes = new List<int>();

                // Three cases: the window starts below the cursor's boundary, so the current
                // bucket is used; the cursor is already past the last boundary; or the cursor must
                // advance.
                if (peptideBucketIndex < ssm.bucketBoundaries.Length && minMass < ssm.bucketBoundaries[peptideBucketIndex])
                    peptideBucketIndexes.Add(peptideBucketIndex);
                else if (peptideBucketIndex == ssm.bucketBoundaries.Length)
                    peptideBucketIndexes.Add(peptideBucketIndex);
                else
                {
                    // Skip forward past every boundary at or below the block's lowest recalibrated
                    // mass, then select the bucket reached; the loop below adds any later ones.
                    while (peptideBucketIndex < ssm.bucketBoundaries.Length && minMass > ssm.bucketBoundaries[peptideBucketIndex])
                    {
                        peptideBucketIndex++;
                    }
                    peptideBucketIndexes.Add(peptideBucketIndex);
                }

                // Adds every further bucket whose lower boundary is below maxMass. Example with
                // boundaries 1000, 2000, 3000, cursor 0, minMass 1500 and maxMass 2500: the skip
                // loop stops at 1, then 2000 < 2500 adds 2 while 3000 does not, giving buckets 1
                // and 2 with the cursor left at 2.
                while (peptideBucketIndex < ssm.bucketBoundaries.Length && ssm.bucketBoundaries[peptideBucketIndex] < maxMass)            
                    peptideBucketIndexes.Add(peptideBucketIndex += 1);

                for (int i = 0; i < peptideBucketIndexes.Count; i++)
                {
                    // Reloads only when the bucket differs from the one held or nothing is held,
                    // so consecutive blocks in the same bucket reuse it; a fresh impgDictionary is
                    // started because the old entries belong to the replaced bucket.
                    if (peptideBucketIndexes[i] != peptideBucketIDInRAM || bucketsInRAM.Count <= 0)
                    {
                        Console.WriteLine("Loading peptide bucket " + peptideBucketIndexes[i]);
                        bucketsInRAM = ssm.ReadModifiedPeptideFile(peptideBucketIndexes[i]);

                        peptideBucketIDInRAM = peptideBucketIndexes[i];
                        impgDictionary = new Dictionary<float, List<IIMPG>>();
                    }
                    finalPSMlist.AddRange(doSearchWithOnePeptideBucket(ms2FileNumber, scanBucket, blockOfScans, runIndex));
                }
                //handle #matches-per-bucket
               
                int totalForAllPeptideBuckets = 0;
                // Each doSearchWithOnePeptideBucket call appended one count through
                // doMatchingOnMass; the last peptideBucketIndexes.Count entries are folded into a
                // single total so the list holds one entry per block, e.g. counts 5 and 7 become
                // 12.
                int numMatchesPerBucketCountBefore = numberOfMatchesPerBucket.Count;
                for (int i = numMatchesPerBucketCountBefore - 1;  i >= numMatchesPerBucketCountBefore - peptideBucketIndexes.Count; i --)
                {
                    totalForAllPeptideBuckets += numberOfMatchesPerBucket[i];
                    numberOfMatchesPerBucket.RemoveAt(i);
                }
                numberOfMatchesPerBucket.Add(totalForAllPeptideBuckets);
                          
            }
            else
                finalPSMlist = doSearchWithOnePeptideBucket(ms2FileNumber, scanBucket, blockOfScans, runIndex);
            return finalPSMlist;
        }

        /// <summary>
        /// Searches the block against the bucket currently in bucketsInRAM and returns at most one
        /// PSM for each scan that had any mass match.
        /// </summary>
        System.Collections.Generic.List<PSMObject> doSearchWithOnePeptideBucket(int ms2FileNumber, BucketObject scanBucket, ScanEvent[] blockOfScans, int runIndex)
        {
            System.Collections.Generic.List<PSMObject> finalPSMlist = new System.Collections.Generic.List<PSMObject>();
            //do the first pass match and saved them in intermediate files

            System.Collections.Generic.List<ScanModifiedPeptideMatch> matchesInsideNumberOfTolerance = doMatchingOnMass(ms2FileNumber, scanBucket, blockOfScans, runIndex);

        
            // Pairs each match with its list position so the grouping below can restore the order
            // doMatchingOnMass produced within each scan.
            var matchToItsIndex = matchesInsideNumberOfTolerance.Select((match, i) => new KeyValuePair<ScanModifiedPeptideMatch, int>(match, i)).ToList();

            // 1) Each scan may have several matches to singly modified peptides
            // 2) The first thing we want to do is figure out which singly modified peptides are on top per scan 
            // 3) In SpectrumToIMPGMatching, we did an IntergrateIons loop for each scan
            // 4) Instead, we want to first loop through each scan peptide match (sequentially, so they are still ordered from small peptide to large peptide
            //    for each scan) then we'll do an integrate ions on each IMPG

            var impgGroups = matchToItsIndex.GroupBy(match => match.Key.ProcessedScan.scanIndex).Select(g => new { scanIndex = g.Key, matches = g.OrderBy(match => match.Value).ToList() });

            foreach (var impgGroup in impgGroups)
            {
                //update impgDictionary while still in the scanIndex order that the matches for scanIndex were found in
                updateIMPGDictionary(impgGroup.matches.Select(match => match.Key.modifiedPeptide).OrderBy(impg => impg.mass).ToList());

                // Scoring runs only after updateIMPGDictionary has passed this scan's newly seen
                // IMPGs to insilicoBuilder.buildInsilicoSpectra.
                Parallel.ForEach(impgGroup.matches.Select(match => match.Key),
                    scanPeptMatch =>
                    {
                        scanPeptMatch.CalculateResults();
                    }
                );
                // Keeps matches that have a best PSM and ranks them by score, then matched ion
                // count, then ascending peptide mass, so a full tie goes to the lighter peptide.
                List<ScanModifiedPeptideMatch> scanPeptMatches = impgGroup.matches.Select(match => match.Key).Where(match => match.BestMatch != null).OrderByDescending(match => match.BestMatch.score).ThenByDescending(match => match.BestMatch.matchedIons.Count).ThenBy(match => match.modifiedPeptide.mass).ToList();
                // The scan's feature dictionary and first-pass matches are cleared whether or not
                // a PSM is kept; all matches in a group share one ProcessedScan, so matches[0]
                // reaches it in the else branch.
                if (scanPeptMatches.Count > 0)
                {
                    scanPeptMatches[0].ProcessedScan.ClearFeatureDictionaryAndFirstPassMatches();
                    finalPSMlist.Add(scanPeptMatches[0].BestMatch);
                }
                else
                    impgGroup.matches[0].Key.ProcessedScan.ClearFeatureDictionaryAndFirstPassMatches();
            }
            return finalPSMlist;
        }

        /// <summary>
        /// Finds every scan and IMPG pair whose charged, recalibrated peptide m/z lies within the
        /// scan's tolerance of its precursor m/z, walking bucketsInRAM in list order with a start
        /// offset shared across the block's scans.
        /// </summary>
        System.Collections.Generic.List<ScanModifiedPeptideMatch> doMatchingOnMass(int ms2FileNumber, BucketObject scanBucket, ScanEvent[] blockOfScans, int runIndex)
        {
            System.Collections.Generic.List<ScanModifiedPeptideMatch> numberOfTolerenceSingleModifiedMatches = new System.Collections.Generic.List<ScanModifiedPeptideMatch>();
            // Start index for each scan's peptide walk; it moves past peptides found too light,
            // and later scans in the block then skip them.
            int lbsmpOffset = 0;

            //load each ProcessedScanEvent in the block only once
            ProcessedScanEvent[] blockOfProcessedScans = new ProcessedScanEvent[blockOfScans.Length];

            //keep track of how many groups of scores we'll need to calculate q-values for each processed scan
            List<ProcessedScanEvent> resultsNeedCalculatingFor = new List<ProcessedScanEvent>();
            // Marks scans already queued in resultsNeedCalculatingFor so a scan with several
            // matches is queued once.
            bool[] pendingResultsCalculated = new bool[blockOfScans.Length];
            for (int scanIndex = 0; scanIndex < blockOfScans.Length; scanIndex ++)
            {
                // Maps the bucket-relative scan position to its original scan index, which is the
                // key for that scan's first-pass PSMs in psmsGroupedPerOriginalScanIndex.
                var originalScanIndex = dataManager.sepRunData[runIndex].ms2files[ms2FileNumber].getOriginalScanIndex(scanBucket.startScanIndex + scanIndex);
                List<PSMObject> first_pass_feats = null;
                if (!psmsGroupedPerOriginalScanIndex.TryGetValue(originalScanIndex, out first_pass_feats))
                    first_pass_feats = new List<PSMObject>(); // Make things easier.
               
                blockOfProcessedScans[scanIndex] = new ProcessedScanEvent(blockOfScans[scanIndex], ms2FileNumber, scanBucket.startScanIndex + scanIndex, originalScanIndex, first_pass_feats);

                float Tolerance = (float)recalibrationObject.getTolerance(blockOfScans[scanIndex].PrecusorSelection[0].PrecursorMZ, blockOfScans[scanIndex].RT);
                
                for (int peptideIndex = lbsmpOffset; peptideIndex < bucketsInRAM.Count; peptideIndex++)
                {
                    IIMPG imfg = bucketsInRAM[peptideIndex];
                    double recalibratedPrecursor = recalibrationObject.getRecalibratedMass(ProteomicsTools.MSAlgorithms.MSUtil.applyCharge(imfg.mass, blockOfScans[scanIndex].PrecusorSelection[0].PrecursorCharge), blockOfScans[scanIndex].RT);

                    double ms1Precursor = blockOfScans[scanIndex].PrecusorSelection[0].PrecursorMZ;

                    double diff = recalibratedPrecursor - ms1Precursor; //difference in DA

                    // Example with tolerance 0.01 and precursor 500.25: a peptide at 500.24 gives
                    // diff -0.01 and matches; one at 500.20 gives -0.05, is too light and advances
                    // lbsmpOffset; one at 500.30 gives 0.05 and ends this scan's walk.
                    if (Math.Abs(diff) <= Tolerance)
                        {
                            numberOfTolerenceSingleModifiedMatches.Add(new ScanModifiedPeptideMatch(blockOfProcessedScans[scanIndex], imfg));

                            //there is a match for this scan, keep track that this scan needs to get calculated, but just do it once
                            if (!pendingResultsCalculated[scanIndex])
                            {
                                resultsNeedCalculatingFor.Add(blockOfProcessedScans[scanIndex]);
                                pendingResultsCalculated[scanIndex] = true;
                            }
                        }
                    else
                    {
                        // The walk stops at the first peptide above the window, treating
                        // bucketsInRAM as sorted by ascending mass.
                        if (diff > Tolerance)
                            break;
                        lbsmpOffset++;
                    }
                }
            }
            
            //calculate the intensity ratios and ions matched to improve the performance of marginal estimation
            Parallel.ForEach(resultsNeedCalculatingFor,
                    processedScan =>
                    {
                        // Runs once for each scan that matched anything; scans without matches are
                        // never processed here.
                        ProcessedScanEvent.threatExecute(processedScan);
                    }
                );
            
           Console.WriteLine("Number of matches between isobaric peptide groups and spectra: " + numberOfTolerenceSingleModifiedMatches.Count);
           // Appends one count per call; doSearch later merges the counts of a block that spans
           // several buckets.
           numberOfMatchesPerBucket.Add(numberOfTolerenceSingleModifiedMatches.Count);
           return numberOfTolerenceSingleModifiedMatches;
        }

        /// <summary>
        /// Expects modifiedPeptides in ascending mass, as its caller sorts them, so the first
        /// element is the minimum; entries below that mass are evicted, and masses not yet present
        /// get in silico spectra built.
        /// </summary>
        void updateIMPGDictionary(List<IIMPG> modifiedPeptides)
        {
            if (modifiedPeptides.Count <= 0)
                return;
            float minMass = modifiedPeptides[0].mass;
            List<float> keysToRemove = impgDictionary.Keys.Where(key => key < minMass).ToList();
            // Frees the single modified peptides of each evicted IMPG in parallel by clearing CMID
            // and the ion lists; this loop only reads impgDictionary, and the removals happen
            // afterwards on one thread because Dictionary does not support concurrent writes.
            Parallel.ForEach(keysToRemove, key =>
            {
                foreach (IIMPG impg in impgDictionary[key])
                    if (impg.SingleModifiedPeptidesList != null)
                    {

                        foreach (IPeptide mod in impg.SingleModifiedPeptidesList)
                        {
                            mod.CMID = null;
                         
                            mod.IonList.Clear();
                            mod.IonList = null;
                        }
                        impg.SingleModifiedPeptidesList.Clear();
                        impg.SingleModifiedPeptidesList = null;
                    }
            }
            );
            
            foreach (float key in keysToRemove)
            {
                float groupMass = (float)key;
                //remove the IMPG's as well as their modified peptide individual masses, releasing memory.  The isobaric peptides themselves remain in the IMPG.
                impgDictionary.Remove(groupMass);
                
            }

            var groupsOfPeptidesInOrder = modifiedPeptides.GroupBy(impg => impg.mass).Select(g => new { mass = g.Key, impgs = g.ToList() }).OrderBy(group => group.mass);

            var impgsToBuild = new List<IIMPG>();

            foreach (var group in groupsOfPeptidesInOrder)
            {
                // Masses already in the dictionary are skipped so their spectra are not built
                // again; only new masses reach buildInsilicoSpectra, which may receive an empty
                // list.
                if (!impgDictionary.ContainsKey(group.mass))
                {
                    impgsToBuild.AddRange(group.impgs);
                    impgDictionary.Add(group.mass, new List<IIMPG>());
                    impgDictionary[group.mass].AddRange(group.impgs);
                }
            }

            insilicoBuilder.buildInsilicoSpectra(impgsToBuild);
        }
        
        /// <summary>
        /// Reduces matches to the best PSM per scanIndex, ranked by score then matched ion count;
        /// OrderBy is stable, so a full tie keeps the earlier PSM. Matches without a BestMatch are
        /// ignored, and an empty input gives an empty list.
        /// </summary>
        protected override List<PSMObject> CalculateHighestMatchPerScan(List<ScanModifiedPeptideMatch> scanModPeptList)
        {
            if (scanModPeptList.Count > 0)
            {
                List<PSMObject> firstpassPSMS = new List<PSMObject>(scanModPeptList.Count);

                foreach (ScanModifiedPeptideMatch ml in scanModPeptList)
                {
                    if (ml.BestMatch != null)
                        firstpassPSMS.Add(ml.BestMatch);
                }

                var psmGroups = firstpassPSMS.GroupBy(psm => psm.scanIndex).Select(g => new { scanIndex = g.Key, psms = g.ToList() });

                List<PSMObject> psmsFound = new List<PSMObject>();

                foreach (var psmGroup in psmGroups)
                {
                    List<PSMObject> psms = psmGroup.psms.OrderByDescending(psm => psm.score).ThenByDescending(psm => psm.matchedIons.Count).ToList();

                    PSMObject maxPSM = psms.First();
                    
                    psmsFound.Add(maxPSM);
                }
                return psmsFound;
            }
            else
            {
                return new List<PSMObject>();
            }
        }

        /// <summary>
        /// Keeps one PSM per original scan index using the same score and ion count ranking;
        /// doSearch can return several PSMs for one scan when a block spans more than one bucket.
        /// </summary>
        public List<PSMObject> KeepOnlyOnePerOriginalScan(List<PSMObject> finalPSMlist)
        {
            var psmGroups = finalPSMlist.GroupBy(psm => psm.originalScanIndex).Select(g => new { originalScanIndex = g.Key, psms = g.ToList() });

            List<PSMObject> psmsFoundWithOne = new List<PSMObject>();

            foreach (var psmGroup in psmGroups)
            {
                List<PSMObject> psms = psmGroup.psms.OrderByDescending(psm => psm.score).ThenByDescending(psm => psm.matchedIons.Count).ToList();
                            
                psmsFoundWithOne.Add(psms.First());
                
            }
            return psmsFoundWithOne;
        }

        public void WriteScan23064(List<PSMObject> finalPSMlist)
        {
        }

        public void closeWriters()
        {
        }
    }
}
