using System;
using System.Collections.Generic;
using System.Linq;
using SearchEngine_TransferObjects;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngineProcessLayer.Caching;
using ProteomicsTools.Data;
using SearchEngineProcessLayer.Settings;
using SearchEngineProcessLayer.FDRmethods;
using static SearchEngineProcessLayer.Caching.StoreManager;
using ObserverLib;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using QualityControl.Enums;
using MessageLoggerNS;
using QualityControl;
using QualityControl.Utils;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    /// <summary>
    /// Experiment post-process that computes PSM FDR per search and per DDA/DIA split, pooling
    /// small buckets so each FDR estimate rests on enough PSMs.
    /// </summary>
    public class PSMFDRProcess : AExperimentPostProcess
    {
        

        public override void abort()
        {
        }

        public override string getName()
        {
            return "PSM FDR...";
        }

        internal override void execute(ref Experiment exp)
        {
            MessageLogger.getInstance().logLine("PERFORMING PSM FDR", ErrorLevel.FIVE, MessageType.INFO, null, exp.getChannel());

            //Measure execution time
            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

            //Determine the number of custom user settings (bucket in the first bucketing strategy)
            int nrOfFirstLevelBuckets = exp.getMaxNrOfSearches();
            // One first-level bucket per search; the loops below address them by a byte index, so
            // more than 255 searches would wrap the counter.
            exp.psmBucketTree = new PSMBucketTree(nrOfFirstLevelBuckets);

            //Loop over dda and dia superruns separately
            List<SuperRun> superrunsDDA = exp.runs.Where(x => x.rawFileResults.methodType == MethodType.DDA).ToList();
            List<SuperRun> superrunsDIA = exp.runs.Where(x => x.rawFileResults.methodType == MethodType.DIA).ToList();
            // Every first-level bucket gets both a DDA and a DIA sub-bucket, even when one method
            // type has no superruns.
            exp.psmBucketTree.addSubBucketsToEachBucket(new List<string>() { "DDA", "DIA" });
            List<List<AStratificationStrategyObject>> orderedBuckets = GetOrderOfAllBuckets(exp);
            if (superrunsDDA.Count > 0)
            {
                //For each bucket, we need to check whether the first or second stratification criteria will be used
                for (byte i = 0; i < nrOfFirstLevelBuckets; i++)
                {
                    // All buckets of a method type must be processed before its superruns are
                    // converted and cached, because processPSMBucket writes the FDR-filtered PSM
                    // objects that processSuperRunPSMs then loads.
                    processPSMBucket(superrunsDDA, i, orderedBuckets, exp.psmBucketTree.getBucket(i, "DDA"));
                }
                foreach (SuperRun superrun in superrunsDDA)
                {
                    processSuperRunPSMs(superrun);
                }
            }
            if (superrunsDIA.Count > 0)
            {
                //For each bucket, we need to check whether the first or second stratification criteria will be used
                for (byte i = 0; i < nrOfFirstLevelBuckets; i++)
                {
                    processPSMBucket(superrunsDIA, i, orderedBuckets, exp.psmBucketTree.getBucket(i, "DIA"));
                }
                foreach (SuperRun superrun in superrunsDIA)
                {
                    processSuperRunPSMs(superrun);
                }
            }

            //Measure execution time
            stopwatch.Stop();
            exp.ExecutionTimePSMFDR = stopwatch.Elapsed.TotalSeconds;

            //Notify all observers
            notifyAll(new UpdateGUIMessage(exp, "PSM FDR done", this));
        }


        /// <summary>
        /// Threshold below which PSMs are pooled with neighbouring buckets before FDR is computed.
        /// </summary>
        private int minNrOfPSMsInBucket = 10000;

        /// <summary>
        /// Computes FDR for one search within the given superruns. If the first stratification
        /// level holds fewer than minNrOfPSMsInBucket PSMs, a single FDR is computed over all PSMs.
        /// Otherwise consecutive buckets are merged until each group reaches the threshold.
        /// </summary>
        private void processPSMBucket(List<SuperRun> superruns, int search, List<List<AStratificationStrategyObject>> orderedBuckets, PSMBucket bucket)
        {
            Dictionary<long, double> psmFDR = new Dictionary<long, double>();//PSM IDs, PSM FDR

            List<CachedPSMObject> previouslyFDRCalculatedPSMs = new List<CachedPSMObject>();
            List<PSMBucket> previouslyFDRCalculatedPSMBuckets = new List<PSMBucket>();

            //Load PSM objects for the first available bucket
            int nrOfPSMs = LoadPSMObjects(superruns, search, orderedBuckets[0].Select(x => x.GetBucketID()).ToList(), false);

            //Do we have enough PSMs?
            if (nrOfPSMs < minNrOfPSMsInBucket)
            {
                //Collect all available PSMs
                List<CachedPSMObject> PSMsToFillIn = new List<CachedPSMObject>();
                // PSMs are collected from every stratification strategy, so the pooled FDR runs
                // over all loaded buckets together.
                for (int i = 0; i < orderedBuckets.Count; i++)
                {
                    LoadPSMObjects(superruns, search, orderedBuckets[i].Select(x => x.GetBucketID()).ToList(), false);
                    foreach (AStratificationStrategyObject AStratificationSrategyObject in orderedBuckets[i])
                    {
                        PSMsToFillIn.AddRange(GetPSMObjects(superruns, search, AStratificationSrategyObject.GetBucketID()));
                    }
                }

                //Store the size of the bucket
                bucket.setSize(PSMsToFillIn.Count);
                
                //Calculate PSM FDR for all of the PSMs
                SimpleFDR.CalculateFDR(PSMsToFillIn);

                //Add PSMFDR to dictionary
                foreach (CachedPSMObject cachedPSM in PSMsToFillIn)
                    psmFDR[cachedPSM.ID] = cachedPSM.FDR;
            }
            //We do have enough PSMs to calculate FDR in buckets
            else
            {
                //Loop over all available cached psm's
                for (int i = 0; i < orderedBuckets.Count; i++)
                {
                    // The carry-over from the previous group is reset for each strategy, so
                    // leftovers are never merged across strategies.
                    previouslyFDRCalculatedPSMs.Clear();
                    previouslyFDRCalculatedPSMBuckets.Clear();

                    //Add a sub-bucket for the first bucketing strategy
                    bucket.addBucket(GetLabelsOfFirstLabelBucketing()[i]);
                    int previousBucketIndex = 0;

                    //Load PSM objects for the current bucket
                    LoadPSMObjects(superruns, search, orderedBuckets[i].Select(x => x.GetBucketID()).ToList(), false);

                    //Collect a sufficient amount of PSMs from different ranks and/or bucketings
                    int k = 0;
                    // Buckets are consumed in their given order; k only grows, so each bucket
                    // enters exactly one group before any merge with the preceding group.
                    while (k < orderedBuckets[i].Count)
                    {
                        List<CachedPSMObject> PSMsToProcessTogether = new List<CachedPSMObject>();
                        List<PSMBucket> bucketsIncluded = new List<PSMBucket>();
                        // Buckets are added until the group reaches the threshold; for example,
                        // buckets of 6000 and 5000 PSMs form one group of 11000.
                        while (PSMsToProcessTogether.Count < minNrOfPSMsInBucket)
                        {
                            List<CachedPSMObject> toAdd = GetPSMObjects(superruns, search, orderedBuckets[i][k].GetBucketID());
                            PSMsToProcessTogether.AddRange(toAdd);
                            bucketsIncluded.Add(new PSMBucket(orderedBuckets[i][k].GetBucketID(), toAdd.Count));
                            k++;
                            if (k == orderedBuckets[i].Count)
                                break; //this can only happen when all remaining buckets of strategy i are empty
                        }
                        // A trailing group is merged with the previous group, because it may hold
                        // fewer PSMs than the threshold.
                        if (k == orderedBuckets[i].Count)
                        {
                            PSMsToProcessTogether.AddRange(previouslyFDRCalculatedPSMs);
                            bucketsIncluded.AddRange(previouslyFDRCalculatedPSMBuckets);
                            //We need to remove the bucket that has been accounted for twice
                            if (previouslyFDRCalculatedPSMBuckets.Count > 0)
                            {
                                // The previous group's entry is removed before the merged group is
                                // added at the same index, so its buckets are not listed twice.
                                bucket.getBucket(GetLabelsOfFirstLabelBucketing()[i]).removeBucket(--previousBucketIndex);
                            }
                        }

                        //Calculate PSM FDR for all of the PSMs
                        SimpleFDR.CalculateFDR(PSMsToProcessTogether);

                        //Add PSMFDR to dictionary
                        foreach (CachedPSMObject cachedPSM in PSMsToProcessTogether)
                            psmFDR[cachedPSM.ID] = cachedPSM.FDR;

                        //Keep track of the current results
                        previouslyFDRCalculatedPSMs = PSMsToProcessTogether;

                        //Keep track of the sizes of the processed buckets
                        bucket.getBucket(GetLabelsOfFirstLabelBucketing()[i]).addBuckets(previousBucketIndex++, bucketsIncluded);

                        // Kept so a short final group can absorb this one.
                        previouslyFDRCalculatedPSMBuckets = bucketsIncluded;
                    }
                }

            }
            // Only PSMs within the global PSM FDR cutoff are cached, using the FDR values gathered
            // above by PSM ID.
            CachePSMObjectsWithinPSMFDR(superruns, search, SearchEngineGlobalSettings.getInstance().getPSMFDR(), psmFDR, true);

        }
        /// <summary>
        /// Order matters: temporary caches must be loaded before conversion, and the PSMs are
        /// cached before being cleared from RAM.
        /// </summary>
        private void processSuperRunPSMs(SuperRun superrun)
        {
            //Load all temporary caches of the superrun
            Caching.StoreManager.LoadAllTemporaryCaches(superrun);

            //convert to a non-redundant data structure
            ConversionToNonRedundantDataStructure.ConvertToNonRedundantDataStructure(ref superrun);

            //Store list of precursors in cache
            Caching.StoreManager.CachePSMs(superrun);

            //Clear all general caching location
            Caching.StoreManager.ClearPSMObjectsFromRAM(superrun);
        }

    }
}
