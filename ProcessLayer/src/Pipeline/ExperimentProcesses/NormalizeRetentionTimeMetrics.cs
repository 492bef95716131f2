/*
 * Computes cross-run retention time statistics per molecule and writes them onto each of its
 * precursors. Significant, non-decoy, valid precursors from non-aborted runs are grouped by
 * PrimaryIsotopeCanonicalMoleculeID. Each group keeps iRT, MS1 apex RT and SSRCalc RT multiplied
 * by evidenceBasedWeight, plus the weight truncated to int. Each group then gets central values (a
 * weighted mean for two entries or a merged experiment, a median otherwise). It also gets an iRT
 * standard deviation and median and maximum retention length. The largest iRT standard deviation
 * over all groups is stored on the experiment.
 */
using PelbeRex.Stats;
using Genesis.TransferObjects;
using MessageLoggerNS;
using EnvironmentVariables;
using ProteomicsTools.SpeclibCaching;
using System;
using System.Collections.Generic;
using System.Linq;
using GenesisEnvironmentUtil;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    class NormalizeRetentionTimeMetrics : AbstractExperimentProcess
    {
        private bool abortProcess = false;

        internal override void execute(ref Experiment e)
        {
            // The tuple holds the precursors, weighted iRTs, weighted MS1 apex RTs, weighted
            // SSRCalc RTs and integer weights, kept in parallel order.
            var rtMetrics = new Dictionary<string, Tuple<List<Precursor>, List<double>, List<double>, List<double>, List<int>>>();

            foreach (var lcRun in e)
            {
                if (!lcRun.Abort)
                {
                    foreach (var precursor in lcRun)
                    {
                        // Once abort is set, no further precursors are collected.
                        if (precursor.IsSignificant && !precursor.IsDecoy && !precursor.Invalid && !abortProcess)
                        {
                            if (rtMetrics.ContainsKey(precursor.PrimaryIsotopeCanonicalMoleculeID))
                            {
                                rtMetrics[precursor.PrimaryIsotopeCanonicalMoleculeID].Item1.Add(precursor);
                                rtMetrics[precursor.PrimaryIsotopeCanonicalMoleculeID].Item2.Add(precursor.ObservediRT* precursor.evidenceBasedWeight) ;
                                rtMetrics[precursor.PrimaryIsotopeCanonicalMoleculeID].Item3.Add(precursor.MS1ApexRT * precursor.evidenceBasedWeight);
                                rtMetrics[precursor.PrimaryIsotopeCanonicalMoleculeID].Item4.Add(precursor.SSRCalcRt * precursor.evidenceBasedWeight);
                                // The weight is truncated to int, e.g. 1.7 counts as 1 in the
                                // divisor below.
                                rtMetrics[precursor.PrimaryIsotopeCanonicalMoleculeID].Item5.Add((int)precursor.evidenceBasedWeight);
                            }
                            else
                            {
                                var precs = new List<Precursor>();
                                precs.Add(precursor);

                                var iRts = new List<double>();
                                var ms1Apexes = new List<double>();
                                var ssrcRts = new List<double>();
                                var numOfRunsIdentified = new List<int>();
                                iRts.Add(precursor.ObservediRT* precursor.evidenceBasedWeight);
                                ms1Apexes.Add(precursor.MS1ApexRT* precursor.evidenceBasedWeight);
                                ssrcRts.Add(precursor.SSRCalcRt* precursor.evidenceBasedWeight);
                                numOfRunsIdentified.Add(((int)precursor.evidenceBasedWeight));

                                // The key string is interned so equal molecule IDs share one
                                // instance.
                                rtMetrics.Add(string.Intern(precursor.PrimaryIsotopeCanonicalMoleculeID), new Tuple<List<Precursor>, List<double>, List<double>, List<double>, List<int>>(precs, iRts, ms1Apexes, ssrcRts, numOfRunsIdentified));
                            }
                        }
                    }
                }
            }

            double maxRetentionTimeDevAlongAllRuns = 0.0;

            // Iterates over a snapshot of the groups. Abort leaves the remaining groups without
            // statistics.
            foreach (var kvp in rtMetrics.Values.ToList())
            {
                if (abortProcess)
                    break;

                var precursor = kvp.Item1;
                var iRts = kvp.Item2;
                var ms1Apexes = kvp.Item3;
                var ssrcRts = kvp.Item4;
                var runCount = kvp.Item5;


                var ssrRt = new List<double>();
                // Precursors whose retention length is NaN are left out of the length statistics.
                foreach (var p in kvp.Item1)
                {
                    if (!double.IsNaN(p.RetentionLength))
                        ssrRt.Add(p.RetentionLength);
                }

                // Each group starts with one entry, so this holds for every collected group.
                if (iRts.Count > 0)
                {
                    double medianIRT, medianMs1Apex, medianSSRCRT;

                    // handle the case where we have only two run that is mathtched, use the mean instead since that is better estimation
                    if (iRts.Count == 2 || e.MergedExperiment)
                    {
                        // The sum of weighted values is divided by the sum of integer weights. For
                        // example, iRTs 10 and 40 with weights 2 and 1 give (20 + 40) / 3 = 20.
                        var numOfRunsIdentifed  = runCount.Sum();
                        medianIRT = iRts.Sum() /( numOfRunsIdentifed);
                        medianMs1Apex = ms1Apexes.Sum() /( numOfRunsIdentifed);
                        medianSSRCRT = ssrcRts.Sum() / (numOfRunsIdentifed);
                    }
                    else
                    {
                        // Medians are taken over the weighted values, not the raw ones.
                        medianIRT = Stats.quantile(iRts, 0.5);
                        medianMs1Apex = Stats.quantile(ms1Apexes, 0.5);
                        medianSSRCRT = Stats.quantile(ssrcRts, 0.5);
                    }

                    // The standard deviation is also computed on the weighted iRT values.
                    var iRTSD = Stats.StandardDeviation(iRts);

                    var medianRetentionLength = double.NaN;
                    var mssrcMax = double.NaN; 
                    // At least two valid lengths are needed. Otherwise both length fields are
                    // written as NaN.
                    if (ssrRt.Count > 1)
                    {
                        medianRetentionLength = Stats.quantile(ssrRt, 0.5);
                        mssrcMax = ssrRt.Max();
                    }
                    // Every precursor in the group receives the same values, cast to float.
                    foreach (var p in precursor)
                    {
                        p.MedianRetentionLength = (float) medianRetentionLength;
                        p.MaxRetentionLength =(float) mssrcMax;
                        p.MedianiRTEmpirical = (float) medianIRT;
                        p.MedianRTEmpirical = (float)medianMs1Apex;
                        p.MedianSsrCalcRT = (float) medianSSRCRT;
                        p.StdeviRT = (float) iRTSD;
                    }
                    maxRetentionTimeDevAlongAllRuns = Math.Max(maxRetentionTimeDevAlongAllRuns, iRTSD);
                }
            }

            // The value stays 0.0 when there are no groups or when abort occurs before the first
            // group.
            e.MaxiRTStdev = maxRetentionTimeDevAlongAllRuns;


            // Prints peak working set memory to the console as a diagnostic.
            Console.WriteLine("NormalizedRetentionTimeMetrics: " + EnvironmentVariables.Util.getPeakWorkingSetMemory());
        }

        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            return "Calculating Median iRT";
        }

        public override bool allowBroadcast()
        {
            // Broadcast is allowed only from AGENT_V8 onward.
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
        }
    }
}
