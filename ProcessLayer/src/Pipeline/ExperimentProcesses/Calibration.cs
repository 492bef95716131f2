/*
 * Fits retention-time calibrations for each run of an experiment, mapping expected iRT values to
 * observed MS1 apex times. For every run, execute gathers reference precursors into three paired
 * point sets. A thinned, iRT-binned set feeds a moving-average local regression. A random subset
 * of at most 3000 feeds an external Theil-Sen fit, and kit peptides from the internal calibration
 * set feed an internal Theil-Sen fit. The fitted models are stored on the run, and the run is
 * flagged for abort when the required fits fail. abort() can be called at any time; it takes
 * effect at the start of the next run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Genesis.TransferObjects;
using EnvironmentVariables;
using GenesisEnvironmentUtil;
using MessageLoggerNS;
using PelbeRex.Stats; 
using ProcessLayer.AnalysisProperties;
using SmartAssembly.ReportUsage;
using Util = GenesisEnvironmentUtil.Util;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class Calibration : AbstractExperimentProcess
    {
        /// <summary>
        /// Reassigned from initializeRandom at the start of every run, so each run starts from the
        /// same seed unless a subclass overrides initializeRandom.
        /// </summary>
        protected Random rand;

        /// <summary>
        /// Set by abort(); checked only at the top of each run, so the run being calibrated still
        /// finishes.
        /// </summary>
        private bool isAborted = false;

        internal override void execute(ref Experiment experiment)
        {
            int counter = 1;
            // Starts true and becomes false as soon as any run lacks a usable local regression.
            // The experiment-level usage report at the end therefore reflects every run.
            var partialiRTCalibration = true;
            foreach (LcRun aRun in experiment)
            {
                // Propagates a pending abort to the experiment and stops processing the remaining
                // runs.
                if (isAborted)
                {
                    experiment.Abort = true;
                    break;
                }
                rand = initializeRandom();

                MessageLogger.getInstance().logLine("Calibrating Run " + counter++ + " of " + experiment.Count, ErrorLevel.INFO, MessageType.ALERT, null, experiment.getMessageChannel());

                // Runs already flagged for abort are skipped, but the counter was already advanced
                // and logged, so progress numbering still counts them.
                if (aRun.Abort)
                    continue;

                // All thresholds come from the parent's profile, which is cast with 'as' and so is
                // expected to be an AnalysisPropertiesProfile.
                var abortIfFails = (aRun.getParent().AnalysisProfile as AnalysisPropertiesProfile).getAbortRunIfLocalRegressionFails();
                var minimumLinearRegressionPoints = (aRun.getParent().AnalysisProfile as AnalysisPropertiesProfile).getMinimumLinearRegressionPoints();
                var minimumLocalRegressionPoints = (aRun.getParent().AnalysisProfile as AnalysisPropertiesProfile).getMinimumLocalRegressionPoints();
                var maxLocalRegressionBucketSize = (aRun.getParent().AnalysisProfile as AnalysisPropertiesProfile).getMaxLocalRegressionBucketSize();
                var extensiveSetSize = (aRun.getParent().AnalysisProfile as AnalysisPropertiesProfile).getExtensiveSetSize();
                var minRsquare = (aRun.getParent().AnalysisProfile as AnalysisPropertiesProfile).getMinimumRsquare();
                 
                var ms1Set = new List<double>();
                var ms1ActSet = new List<double>();

                var extensiveMS1Set = new List<double>();
                var extensiveMS1ActSet = new List<double>();

                var extensiveOtherSet = new List<double>();
                var extensiveOtherActSet = new List<double>();

                var allPeptides = new List<Precursor>();
                var extensiveSampleSet = new List<Precursor>();
                var bipartSampleSet = new List<Precursor>();

                // Only precursors marked UseForRegression that carry RtInfo become candidates for
                // both the local and the external linear sets.
                foreach (Precursor eg in aRun)
                {
                    if ((eg.UseForRegression) && (eg.RtInfo != null))
                    {
                        allPeptides.Add(eg);
                        extensiveSampleSet.Add(eg);
                    }                
                }

                // Every internal calibration precursor joins the local-regression pool unfiltered.
                // Only those whose RtInfo marks them as kit peptides feed the internal linear fit.
                var iRTCalibrationSet = aRun.InternalSearchEngineCalibrationSet;
                if (iRTCalibrationSet != null)
                {
                    var kitSet = new List<Precursor>();
                    foreach (Precursor eg in iRTCalibrationSet)
                    {
                        if ((eg.RtInfo != null) && (eg.RtInfo.IsHRMKitPeptide)) kitSet.Add(eg);
                    }

                    allPeptides.AddRange(iRTCalibrationSet);
                    bipartSampleSet.AddRange(kitSet);
                }

                allPeptides.Sort(Precursor.ExpectediRTComparer);

                // Shuffling before taking the first 3000 gives a random subset of size min(3000,
                // count). The subset is then re-sorted by expected iRT.
                extensiveSampleSet.Shuffle();

                var finalExtensiveSampleSet = new List<Precursor>();
                for (int i = 0; i < 3000 && i < extensiveSampleSet.Count; i++)
                {
                    finalExtensiveSampleSet.Add(extensiveSampleSet[i]);
                }

                finalExtensiveSampleSet.Sort(Precursor.ExpectediRTComparer);

                // Thins the pool to roughly 4000 points spread across integer iRT bins, so dense
                // regions do not dominate the local fit.
                var homogenizedPeptides = homogenize(allPeptides, 4000);

                foreach (var eg in homogenizedPeptides)
                {
                    ms1Set.Add(eg.ExpectediRT);
                    ms1ActSet.Add(eg.MS1ApexRT);
                }

                foreach (var eg in finalExtensiveSampleSet)
                {
                    extensiveMS1Set.Add(eg.ExpectediRT);
                    extensiveMS1ActSet.Add(eg.MS1ApexRT);
                }

                foreach (var eg in bipartSampleSet)
                {
                    extensiveOtherSet.Add(eg.ExpectediRT);
                    extensiveOtherActSet.Add(eg.MS1ApexRT);
                }

                // The fallback applies only when all three sets are below the linear minimum and
                // the software version is SSRCalc. In that case every non-decoy precursor's
                // SSRCalc value is appended to both the local and external sets, after any points
                // already collected.
                if ((finalExtensiveSampleSet.Count < minimumLinearRegressionPoints) && 
                    (bipartSampleSet.Count < minimumLinearRegressionPoints) && 
                    (allPeptides.Count < minimumLinearRegressionPoints) && 
                    (Util.SOFTWAREVERSION == SoftwareVersionType.SSRCalc))
                {
                    MessageLoggerNS.MessageLogger.getInstance().logLine("Minimum number of reference peptides not found. Using SSRCalc for performing calibration.", ErrorLevel.WARN, MessageType.ALERT, null, aRun.getParent().getMessageChannel());
                    foreach (Precursor eg in aRun)
                    { 
                        if (!eg.IsDecoy)
                        {
                            extensiveMS1Set.Add(eg.SSRCalciRT);
                            extensiveMS1ActSet.Add(eg.MS1ApexRT); 
                            ms1Set.Add(eg.SSRCalciRT);
                            ms1ActSet.Add(eg.MS1ApexRT);
                        }
                    }
                }
                
                // Recorded before any fit, so the abort message at 177 reports the final
                // local-regression point count.
                aRun.ReferencePeptideDataCount = ms1Set.Count();
                bool extensiveLocalRegressionOk = true;
                bool minimumPointsForLocalPresent = false;
                double extensiveMinRsquareReal = double.NaN;
                MovingAverageLocalRegression extensiveMA = null;

                // The window is capped by the profile but otherwise scales with size through
                // integer division. With 2500 points and a cap of 200, min(200, 250) gives 200;
                // with 95 points it gives 9.
                if (ms1Set.Count >= minimumLocalRegressionPoints && ms1Set.Count == ms1ActSet.Count)
                {
                    try
                    {
                        minimumPointsForLocalPresent = true;
                        var localregressionWindow = Math.Min(maxLocalRegressionBucketSize, (ms1Set.Count / 10));
                        extensiveMA = new MovingAverageLocalRegression(ms1Set.ToArray(), ms1ActSet.ToArray(), false, true, localregressionWindow);
                        extensiveMinRsquareReal = extensiveMA.getRSquared();

                        // A fit whose R² is below the profile minimum is discarded, which routes
                        // the run into the failure handling below.
                        if ((extensiveMA != null) && (extensiveMinRsquareReal < minRsquare))
                        {
                            extensiveLocalRegressionOk = false;
                            extensiveMA = null;
                        }
                        else
                        {
                            // The reported figure is the point count in thousands, rounded up; for
                            // example, 2500 points report 3.
                            UsageCounter.ReportUsage("[Genesis] Extensive local Regression Successful: " + (Math.Ceiling(ms1Set.Count / 1000.0)));
                        }
                    }
                    catch (Exception innerEx)
                    {
                        MessageLoggerNS.MessageLogger.getInstance().logLine("Extensive Calibration Error", ErrorLevel.ERROR, MessageType.ALERT, innerEx, aRun.getParent().getMessageChannel());
                    }

                    if (extensiveMA != null)
                    {
                        aRun.LocalRegression = extensiveMA;
                    }

                }

                // Reached both when the fit was rejected or threw, and when too few points meant
                // it was never attempted. The two flags tell the logged messages apart.
                if (extensiveMA == null)
                {
                    UsageCounter.ReportUsage("[Genesis] Extensive local Regression Failed");
                    partialiRTCalibration = false;
                    // With abort-on-failure the run is dropped. Otherwise it continues and relies
                    // on the linear fits below.
                    if (abortIfFails == true)
                    {
                        aRun.Abort = true;
                        if (!extensiveLocalRegressionOk) MessageLoggerNS.MessageLogger.getInstance().logLine("Minimum Rsquare error of the segmented regression was below the threshold: " + extensiveMinRsquareReal + " (" + minRsquare + "). Run will be aborted as segmented regression is set to required in the settings.", ErrorLevel.WARN, MessageType.ALERT, null, aRun.getParent().getMessageChannel());
                        if (!minimumPointsForLocalPresent) MessageLoggerNS.MessageLogger.getInstance().logLine("Number of reference peptides was below threshold: " + aRun.ReferencePeptideDataCount + " (" + minimumLocalRegressionPoints + "). Run will be aborted as segmented regression is set to required in the settings.", ErrorLevel.WARN, MessageType.ALERT, null, aRun.getParent().getMessageChannel());
                    }
                    else
                    {
                        if (!extensiveLocalRegressionOk) MessageLoggerNS.MessageLogger.getInstance().logLine("Segmented regression failed, Minimum Rsquare error was below the threshold: " + extensiveMinRsquareReal + " (" + minRsquare + "). Linear regression will be used for iRT calibration in ALL runs.", ErrorLevel.WARN, MessageType.ALERT, null, aRun.getParent().getMessageChannel());
                        if (!minimumPointsForLocalPresent) MessageLoggerNS.MessageLogger.getInstance().logLine("Segmented regression failed, Number of reference peptides was below the threshold: " + aRun.ReferencePeptideDataCount + " (" + minimumLocalRegressionPoints + "). Linear regression will be used for iRT calibration in ALL runs.", ErrorLevel.WARN, MessageType.ALERT, null, aRun.getParent().getMessageChannel());
                     }
                }

                TheilSenRegression ms1LinearMa = null;
                // ExternalLinearRegression is only assigned when enough points exist. If the
                // constructor throws it is set to null; if too few points exist it keeps its
                // previous value.
                if (extensiveMS1Set.Count() >= minimumLinearRegressionPoints && extensiveMS1Set.Count() == extensiveMS1ActSet.Count())
                {
                    try
                    {
                        ms1LinearMa = new TheilSenRegression(extensiveMS1Set.ToArray(), extensiveMS1ActSet.ToArray());
                    }
                    catch (Exception innerEx)
                    {
                        MessageLoggerNS.MessageLogger.getInstance().logLine("Linear " + "Calibration Error", ErrorLevel.ERROR, MessageType.ALERT, innerEx, aRun.getParent().getMessageChannel());
                    }
                    aRun.ExternalLinearRegression = ms1LinearMa;
                }

                TheilSenRegression internalLinearma = null;
                if (extensiveOtherSet.Count() >= minimumLinearRegressionPoints && extensiveOtherSet.Count() == extensiveOtherActSet.Count())
                {
                    try
                    {
                        internalLinearma = new TheilSenRegression(extensiveOtherSet.ToArray(), extensiveOtherActSet.ToArray());
                    }
                    catch (Exception innerEx)
                    {
                        MessageLoggerNS.MessageLogger.getInstance().logLine("Linear Calibration Error", ErrorLevel.ERROR, MessageType.ALERT, innerEx, aRun.getParent().getMessageChannel());
                    }
                    aRun.InternalLinearRegression = internalLinearma;
                }

                // A run keeps going only if at least one Theil-Sen fit succeeded, whatever
                // happened to the local regression.
                if ((ms1LinearMa == null) && (internalLinearma == null))
                {
                    UsageCounter.ReportUsage("[Genesis] Run aborted: iRT calibration failed ");
                    aRun.Abort = true;
                } 
            }
             
            if (partialiRTCalibration) UsageCounter.ReportUsage("[Genesis] Extensive local regression successful at experiment level"); 
            else UsageCounter.ReportUsage("[Genesis] Extensive local regression failed at experiment level"); 
        }


        /// <summary>
        /// Drops points whose expected iRT is NaN or outside the open range (-60, 180). Below the
        /// target count the survivors are returned in shuffled order. Otherwise points are bucketed
        /// by iRT rounded to an integer, and each bucket contributes its highest-priority members
        /// up to a per-bin quota.
        /// </summary>
        private List<Precursor> homogenize(List<Precursor> egs, int totalNrOfPeptides)
        {
            // A fixed seed of 1 makes the shuffled order repeatable. It also reorders the caller's
            // list in place.
            egs.Shuffle(new System.Random(1));
            var sortedList = new List<Precursor>();
            if (egs.Count < totalNrOfPeptides)
            {
                foreach (var eg in egs)
                {
                    if ((!float.IsNaN(eg.ExpectediRT)) &&
                        (eg.ExpectediRT < 180) && (eg.ExpectediRT > -60))
                    {
                        sortedList.Add(eg);
                    }
                }
            }
            else
            {
                var bins = new Dictionary<int, List<Precursor>>();
                foreach (var eg in egs)
                {
                    if ((!float.IsNaN(eg.ExpectediRT)) &&
                        (eg.ExpectediRT < 180) && (eg.ExpectediRT > -60))
                    {
                        var bin = (int)Math.Round(eg.ExpectediRT, 0);
                        if (!bins.ContainsKey(bin))
                        {
                            bins[bin] = new List<Precursor>();
                        }
                        bins[bin].Add(eg);
                    }
                }
                // Starting quota per bin, rounded up. For example, 4000 targets over 150 bins
                // gives ceil(26.67) = 27.
                var targetItemsPerBin = (int)Math.Ceiling(((double)totalNrOfPeptides) / bins.Count);

                // See how many items, based on target range size, we should put in each bin.
                var targetBinItems = new Dictionary<int, int>();
                var needMoreItems = true;

                var numberOfItemsIdentifiedForTargetBins = 0;
                // The first pass gives each bin min(size, quota). Later passes add one point to
                // each bin that still has spare points, redistributing the quota that small bins
                // could not use. The total is checked only between passes, so it can overshoot.
                // With bins of 5, 100 and 100 and a target of 60, the quota is 20 and the first
                // pass gives 45. Each later pass adds 2, reaching 61 after nine passes.
                while (needMoreItems && (numberOfItemsIdentifiedForTargetBins < totalNrOfPeptides))
                {
                    needMoreItems = false;
                    foreach (var bin in bins)
                    {
                        if (!targetBinItems.ContainsKey(bin.Key))
                        {
                            targetBinItems[bin.Key] = Math.Min(bin.Value.Count, targetItemsPerBin);
                            numberOfItemsIdentifiedForTargetBins += targetBinItems[bin.Key];
                            needMoreItems = true;
                        }
                        else if (targetBinItems[bin.Key] < bin.Value.Count)
                        {
                            targetBinItems[bin.Key]++;
                            numberOfItemsIdentifiedForTargetBins++;
                            needMoreItems = true;
                        }
                    }
                }

                foreach (var bin in bins)
                {
                    var thisBin = bin.Value;
                    // Sorting happens inside the bin's own list, and the take keeps the leading
                    // quota of the prioritized order. The combined output is grouped by bin, not
                    // sorted by iRT.
                    thisBin = prioritize(thisBin);
                    sortedList.AddRange(thisBin.Take(targetBinItems[bin.Key]));
                }
            }
          
            return sortedList;
        }

        /// <summary>
        /// Sorts the given list in place with MS1QuantityComparer and reverses it, so the items
        /// that comparer places last come first. Subclasses can override this to change which
        /// precursors survive thinning.
        /// </summary>
        protected virtual List<Precursor> prioritize(List<Precursor> egs)
        {
            egs.Sort(Precursor.MS1QuantityComparer);
            egs.Reverse();
            return egs;
        }

        /// <summary>
        /// Virtual so subclasses can supply a different seed; the base returns a fixed seed for
        /// repeatable runs.
        /// </summary>
        protected virtual Random initializeRandom()
        {
            return new Random(18716348);
        }

        public override void abort()
        {
            // Only sets the flag; execute notices it before starting the next run.
            isAborted = true;
        }

        public override string getName()
        {
            return "Performing Calibration...";
        }

        public override bool allowBroadcast()
        {
            // Depends on the ordering of the SoftwareVersionType values: the current version and
            // any later one allow broadcasting.
            return Util.SOFTWAREVERSION >= SoftwareVersionType.Accelerated;
        }
    }
}
