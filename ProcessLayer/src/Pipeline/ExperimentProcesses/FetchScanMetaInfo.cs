/*
 * Collects fill-time quality statistics, for QC experiments only. For each run the raw file is
 * read scan by scan, recording the ion injection time and retention time of MS1 and other scans,
 * together with the highest injection time per level and how many scans reached it. Significant
 * spectra of non-decoy precursors are then split by whether their scan reached the highest MS2
 * time, and the percentages are stored on the run. Any exception stops work on that run, leaving
 * its fields as set so far, and the next run is processed.
 */
using System;
using System.Collections.Generic;
using Genesis.TransferObjects;
using EnvironmentVariables;
using ProcessLayer.DAOProcesses;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class FetchScanMetaInfo : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            // Non-QC experiments are left unchanged.
            if (!e.IsQcExperiment) return;
            foreach (LcRun lRun in e)
            {
                try
                {
                RawAccess raw = RawAccess.getRawAccess(lRun);
                raw.getNumberOfScans();
                double maxMs2 = double.NaN;
                double maxMs1 = double.NaN;
                int num = raw.getNumberOfScans();
                int numMs1 = 0;
                int numMs2 = 0;
                Dictionary<int, double> ms2ScanNumberToIT = new Dictionary<int, double>();

                for (int i = 0; i <= num; i++)
                {
                    // Every scan whose order is not 1 is treated as MS2 below.
                    int mzLevel = raw.getMsOrderForScanNumber(i);
                    float retnTime = (float)raw.getRTFromScanNumber(i);

                    Dictionary<string, string> keyValuePairs = new Dictionary<string, string>(); ;
                    raw.getMetaInfoFromScanNum(i, ref keyValuePairs);

                    if (mzLevel == 1)
                    {
                        string ms1InjectionTime;
                        // Scans without this meta key, or whose value does not parse to a number,
                        // are not recorded.
                        if (keyValuePairs.TryGetValue("Ion Injection Time (ms):", out ms1InjectionTime))
                        {
                            double ms1InjectionTimeValue = double.NaN;
                            Util.TrySafeParse(ms1InjectionTime, false, out ms1InjectionTimeValue);
                            if (!double.IsNaN(ms1InjectionTimeValue))
                            {
                                // Keeps the running maximum and its count: times 50, 30, 50, 60
                                // give max 50 with count 1, no change, count 2, then max 60 with
                                // count 1.
                                if (double.IsNaN(maxMs1) || ms1InjectionTimeValue > maxMs1)
                                {
                                    numMs1 = 1;
                                    maxMs1 = ms1InjectionTimeValue;
                                }
                                else if (ms1InjectionTimeValue == maxMs1)
                                {
                                    numMs1++;
                                }
                                lRun.msInjectionTimes.Add(ms1InjectionTimeValue);
                                lRun.ms1RetentionTime.Add(retnTime);
                            }
                        }
                    }
                    else
                    {
                        string ms2InjectionTime;
                        if (keyValuePairs.TryGetValue("Ion Injection Time (ms):", out ms2InjectionTime))
                        {
                            double ms2InjectionTimeValue = double.NaN;
                            Util.TrySafeParse(ms2InjectionTime, false, out ms2InjectionTimeValue);
                            if (!double.IsNaN(ms2InjectionTimeValue))
                            {
                                if (double.IsNaN(maxMs2) || ms2InjectionTimeValue > maxMs2)
                                {
                                    numMs2 = 1;
                                    maxMs2 = ms2InjectionTimeValue;
                                }
                                else if (ms2InjectionTimeValue == maxMs2)
                                {
                                    numMs2++;
                                }
                                lRun.ms2InjectionTimes.Add(ms2InjectionTimeValue);
                                lRun.ms2RetentionTime.Add(retnTime);
                                // MS2 scan numbers are mapped to their injection time so that
                                // identified spectra can be matched to their scan's fill time.
                                ms2ScanNumberToIT[i] = ms2InjectionTimeValue;
                            }
                        }
                    }
                }
                // The sets count each scan once, even when several significant spectra point to
                // it.
                HashSet<int> numMs2AtMax = new HashSet<int>();
                HashSet<int> numMs2NotMax = new HashSet<int>();
                foreach (Precursor precursor in lRun)
                {
                    if (!precursor.IsDecoy)
                    {
                        foreach (FragmentGroup frag in precursor)
                        {
                            foreach (MS2Spectra spec in frag)
                            {
                                if (spec.Significant)
                                {
                                    double ms2IT = double.NaN;
                                    ms2ScanNumberToIT.TryGetValue(spec.Ms2ScanNumber, out ms2IT);
                                    if (!double.IsNaN(ms2IT))
                                    {
                                        if (ms2IT == maxMs2)
                                        {
                                            numMs2AtMax.Add(spec.Ms2ScanNumber);
                                        }
                                        else
                                        {
                                            numMs2NotMax.Add(spec.Ms2ScanNumber);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (numMs2 > 0)
                    lRun.PercentIdentificationAtMaxMs2FillTime = numMs2AtMax.Count / (numMs2 * 1.0) * 100;
                // MS2 scans below the maximum are all recorded MS2 times minus those at the
                // maximum, and their identified share is computed only when there are any.
                int scansNotFullFill = lRun.ms2InjectionTimes.Count - numMs2;
                lRun.NumMS2NotReachedMaxFillTime = scansNotFullFill;
                if (scansNotFullFill > 0)
                    lRun.PercentIdentitifedAtNotMaxMs2FillTime = numMs2NotMax.Count / (scansNotFullFill * 1.0) * 100;

                // Shares of MS1 and MS2 scans that reached the maximum fill time, relative to the
                // recorded retention-time lists; for example, 5 of 200 MS1 scans gives 2.5
                // percent.
                if (lRun.ms1RetentionTime.Count > 0)
                    lRun.PercentReachedMaxMS1FillTime = numMs1 / (lRun.ms1RetentionTime.Count * 1.0) * 100;
                if (lRun.ms2RetentionTime.Count > 0)
                    lRun.PercentReachedMaxMS2FillTime = numMs2 / (lRun.ms2RetentionTime.Count * 1.0) * 100;

                }
                catch (Exception)
                {
                }
            }
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Fetching Scan Meta Info...";
        }

        public override bool allowBroadcast()
        {
            return true;
        }
    }
}
