/*
 * Computes quality-control statistics for one SuperRun from its raw scans. Every MS1 and MS2 scan
 * of each separated run becomes a task that computes a TIC value and a peak count. Tasks are run
 * in parallel batches capped by the memory setting. After all batches finish, the tasks are sorted
 * by retention time. Their results are turned into quartile RTs of cumulative peak density,
 * quartile RTs of cumulative TIC as fractions of the gradient, log ratios between TIC quantiles
 * and spreads of scan-to-scan TIC change. All results and the elapsed seconds are written to the
 * run.
 */
using EnvironmentVariables;
using MessageLoggerNS;
using SearchEngine_TransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using SearchEngineProcessLayer.RawFileAccess;
using SearchEngineProcessLayer.RawFileAccess.QCCalculations;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.SuperRunPostProcesses
{
    public class CalculateQCData : ASuperRunPostProcess
    {
        #region ATTRIBUTES
        
        /// <summary>
        /// A single TIC calculator instance is shared by every task, across all parallel batches.
        /// </summary>
        private TIC ticCalculator = new TIC();

        #endregion

        #region METHODS

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Calculate QC data...";
        }

        internal override void executeSuperRun(ref SuperRun run, int runNr)
        {
            MessageLogger.getInstance().logLine("CALCULATING QC DATA", ErrorLevel.IMPORTANT, MessageType.GENERAL, null, run.getChannel());

            Stopwatch timer = Stopwatch.StartNew();
            // The peak counter is built once on the full file reader and shared by every task.
            ScanPeakCount peakCounter = new ScanPeakCount(DataManager.callOpenManager(run, DataManagerLoadingType.FULL).FileReader);
            List<SeparatedRunData> runs = DataManager.callOpenManager(run, DataManagerLoadingType.FULL).sepRunData;

            #region MULTITHREADED CALCULATION
           
            List<AExecutionTask> allExecutionTasks = new List<AExecutionTask>();
            List<AExecutionTask> taskList = new List<AExecutionTask>();
            ulong byteCount = 0;
            // The setting is read in megabytes; 512 becomes 512 * 1024 * 1024 = 536,870,912 bytes
            // of scan data per batch.
            ulong maxMemory = (ulong)SearchEngineProcessLayer.Settings.SearchEngineGlobalSettings.getInstance().getMemoryRestrictionRW() * 1024 * 1024;

            foreach(SeparatedRunData run_i in runs)
            {
                #region PERFORM TIC, PEAKCOUNT CALCULATION (multithreaded)

                //MS1 CALCULATION
                for (int ms1Scannr = 0; ms1Scannr < run_i.ms1File.fileReaderMS1.getNrOfScans(); ms1Scannr++)
                {
                    float[,] scan = run_i.ms1File.fileReaderMS1.getScan(ms1Scannr);
                    ExecutionTaskMS1 ms1ExecutionTask = new ExecutionTaskMS1(this.ticCalculator, peakCounter, scan, run_i.ms1File.fileReaderMS1.getRT(ms1Scannr));
                    allExecutionTasks.Add(ms1ExecutionTask);
                    taskList.Add(ms1ExecutionTask);
                    // A float takes 4 bytes, so a 2 x 500 scan array (1000 elements) adds 4000
                    // bytes.
                    byteCount += (ulong)(scan.Length*4);

                    // Once the budget is reached, the batch runs and the list is emptied.
                    // allExecutionTasks still holds the finished tasks and their results.
                    if(byteCount >= maxMemory)
                    {
                        this.processExecutionTasks(taskList);
                        byteCount = 0;
                        taskList.Clear();
                    }
                }

                //MS2 CALCULATION
                for (int ms2Scannr = 0; ms2Scannr < run_i.ms2files[0].fileReaderMS2.getNrOfScans(); ms2Scannr++)
                {
                    // Only the first MS2 file reader of each separated run is read.
                    float[,] scan = run_i.ms2files[0].fileReaderMS2.getScan(ms2Scannr);
                    ExecutionTaskMS2 ms2ExecutionTask = new ExecutionTaskMS2(this.ticCalculator, peakCounter, scan, run_i.ms2files[0].fileReaderMS2.getRT(ms2Scannr));
                    allExecutionTasks.Add(ms2ExecutionTask);
                    taskList.Add(ms2ExecutionTask);
                    byteCount += (ulong)(scan.Length*4);

                    if (byteCount >= maxMemory)
                    {
                        this.processExecutionTasks(taskList);
                        byteCount = 0;
                        taskList.Clear();
                    }
                }

                #endregion         
            }

            // Runs the last batch, which stayed below the memory budget.
            this.processExecutionTasks(taskList);
            taskList.Clear();


            #endregion

            // Sorting by RT after all batches is needed because tasks were queued per separated
            // run, with MS1 before MS2, not in time order.
            List<ExecutionTaskMS1> allMS1Tasks = allExecutionTasks.Where(task => task is ExecutionTaskMS1).OrderBy(task => task.RT).Cast<ExecutionTaskMS1>().ToList();
            List<ExecutionTaskMS2> allMS2Tasks = allExecutionTasks.Where(task => task is ExecutionTaskMS2).OrderBy(task => task.RT).Cast<ExecutionTaskMS2>().ToList();

            #region TIC over RT Density

            #region MS1
            run.TIC_RT_MS1 = new double[allMS1Tasks.Count];
            run.TIC_Intensities = new float[allMS1Tasks.Count];
            List<float> objectSum = new List<float>();
            float sum = 0;

            for (int scan_i_nr = 0; scan_i_nr < allMS1Tasks.Count; scan_i_nr++)
            {
                run.TIC_RT_MS1[scan_i_nr] = allMS1Tasks[scan_i_nr].RT;
                run.TIC_Intensities[scan_i_nr] = allMS1Tasks[scan_i_nr].TICIntensity;
                
                // objectSum holds the running peak-count total, so it rises steadily with RT.
                sum += allMS1Tasks[scan_i_nr].ScanPeakCounts;
                objectSum.Add(sum);
            }

            float subObjectSum_1 = 0.25f * sum;
            float subObjectSum_2 = 0.5f* sum;
            float subObjectSum_3 = 0.75f * sum;

            // Each quartile is the first scan whose running total reaches the threshold. For
            // counts 10, 20, 30, 40 the totals are 10, 30, 60, 100, so Q1 (25) lands on index 1,
            // Q2 (50) on index 2 and Q3 (75) on index 3. The index carries on from one search to
            // the next.
            int i = 0;
            for (; objectSum[i] < subObjectSum_1; i++) ;
            run.MS1DensityQ1 = allMS1Tasks[i].RT;

            for (;objectSum[i] < subObjectSum_2; i++) ;
            run.MS1DensityQ2 = allMS1Tasks[i].RT;

            for (;objectSum[i] < subObjectSum_3; i++) ;
            run.MS1DensityQ3 = allMS1Tasks[i].RT;

            #endregion

            #region MS2

            List<double> rt = new List<double>();
            List<float> ms2Sum = new List<float>();
            List<float> ms2Intensities = new List<float>();
            double lastRT = double.MinValue;
            float ms2sum = 0;
            for (i = 0; i < allMS2Tasks.Count; i++)
            {          
                // Only strictly increasing RTs are kept, so of several MS2 scans sharing one RT
                // only the first after the stable sort counts.
                if(allMS2Tasks[i].RT > lastRT)
                {
                    lastRT = allMS2Tasks[i].RT;
                    rt.Add(lastRT);

                    ms2sum += allMS2Tasks[i].ScanPeakCounts;
                    ms2Sum.Add(ms2sum);

                    ms2Intensities.Add(allMS2Tasks[i].MS2Intensity);
                }              
            }
            // Holds one intensity per distinct RT, aligned with the rt list rather than with
            // allMS2Tasks.
            run.MS2_Intensities = ms2Intensities.ToArray();

            subObjectSum_1 = 0.25f * ms2sum;
            subObjectSum_2 = 0.5f * ms2sum;
            subObjectSum_3 = 0.75f * ms2sum;

            i = 0;
            for (; ms2Sum[i] < subObjectSum_1; i++) ;
            run.MS2DensityQ1 = rt[i];

            for (; ms2Sum[i] < subObjectSum_2; i++) ;
            run.MS2DensityQ2 = rt[i];

            for (; ms2Sum[i] < subObjectSum_3; i++) ;
            run.MS2DensityQ3 = rt[i];
            #endregion

            #region Cumulative TIC per RT

            #region MS1
            float[,] cumTIC = new float[3, run.TIC_Intensities.Length];
            List<double> cumTICperRT = new List<double>();
            double smsum = 0;

            for (int j = 0; j < cumTIC.GetLength(1); j++)
            {
                cumTIC[0, j] = (float)run.TIC_RT_MS1[j];
                cumTIC[1, j] = run.TIC_Intensities[j];
                // cumTICperRT is the running TIC sum in RT order; the quartile searches below use
                // the same first-reaching rule as the density quartiles.
                smsum = smsum + run.TIC_Intensities[j];
                cumTICperRT.Add(smsum);
            }

            double tic_q1 = 0.25f * smsum;
            double tic_q2 = 0.5f * smsum;
            double tic_q3 = 0.75f * smsum;

            int k = 0;
            for (; cumTICperRT[k] < tic_q1; k++) ;
            // Dividing by GradientLength gives the quartile position as a fraction of the
            // gradient; an RT of 30 with a 120 gradient gives 0.25.
            run.TICPerRTQ1 = run.TIC_RT_MS1[k] / run.GradientLength;

            for (; cumTICperRT[k] < tic_q2; k++) ;
            run.TICPerRTQ2 = run.TIC_RT_MS1[k] / run.GradientLength;

            for (; cumTICperRT[k] < tic_q3; k++) ;
            run.TICPerRTQ3 = run.TIC_RT_MS1[k] / run.GradientLength;
            // Q4 is the RT of the last MS1 scan, taken as a fraction of the gradient.
            run.TICPerRTQ4 = run.TIC_RT_MS1[run.TIC_RT_MS1.Length -1] / run.GradientLength;
            #endregion

            #region TICratio
            float[] TIC = new float[run.TIC_Intensities.Length];

            for (int j = 0; j < TIC.Length; j++)
            {
                TIC[j] = run.TIC_Intensities[j];
            }
            // The sort acts on a copy, so run.TIC_Intensities keeps its RT order for the change
            // ratio below.
            TIC = TIC.OrderBy(x => x).ToArray();

            // Indices are floored; with 10 values they are 2, 5 and 7, and tic4 is the maximum at
            // index 9.
            float tic1 = TIC[(int)(.25 * TIC.Length)];
            float tic2 = TIC[(int)(.5 * TIC.Length)];
            float tic3 = TIC[(int)(.75 * TIC.Length)];
            float tic4 = TIC[TIC.Length - 1];

            // Natural-log ratios of neighbouring TIC quantiles.
            run.TICRatioQ2 = Math.Log(tic2 / tic1);
            run.TICRatioQ3 = Math.Log(tic3 / tic2);
            run.TICRatioQ4 = Math.Log(tic4 / tic3);

            #endregion

            #region TIC change ratio
            List<float> cumTicRatio = new List<float>();
            for (int j = 0; j < run.TIC_Intensities.Length - 1; j++)
            {
                // Each entry is the natural log of one scan's TIC over the next scan's TIC, giving
                // one fewer entry than there are MS1 scans.
                cumTicRatio.Add((float)Math.Log(run.TIC_Intensities[j] / run.TIC_Intensities[j + 1]));
            }

            cumTicRatio = cumTicRatio.OrderBy(x => x).ToList();
            // Indices are rounded up here; with 8 entries they are 2, 4 and 6, and val4 is the
            // largest at index 7.
            float val1 = cumTicRatio[(int)Math.Ceiling(0.25 * cumTicRatio.Count)];
            float val2 = cumTicRatio[(int)Math.Ceiling(0.50 * cumTicRatio.Count)];
            float val3 = cumTicRatio[(int)Math.Ceiling(0.75 * cumTicRatio.Count)];
            float val4 = cumTicRatio[cumTicRatio.Count-1];

            run.TICChangeRatioQ2 = val2 - val1;
            run.TICChangeRatioQ3 = val3 - val2;
            run.TICChangeRatioQ4 = val4 - val3;  

            #endregion
            #endregion
            #endregion
            timer.Stop();
            // Time is measured over the whole method, including raw data access.
            run.ExecutionTimeQCCalculations = timer.Elapsed.TotalSeconds;
        }
        /// <summary>
        /// Parallel.ForEach returns only when every task in the batch has finished, so batches
        /// never overlap.
        /// </summary>
        private void processExecutionTasks(List<AExecutionTask> executiontasks)
        {
            Parallel.ForEach(executiontasks, task =>
                {
                    task.performTask();
                }
            );
        }
        #endregion
        /// <summary>
        /// Holds one scan, its RT and the shared calculators until performTask runs; the RT stays
        /// available afterwards for sorting.
        /// </summary>
        abstract class AExecutionTask
        {
            protected TIC TicCalculator;
            protected ScanPeakCount scanPeakCounter;
            protected float[,] scan;
            protected double rt = Double.NaN;

            protected AExecutionTask(TIC TicCalculator, ScanPeakCount scanPeakCounter, float[,] scan, double RT)
            {
                this.TicCalculator = TicCalculator;
                this.scanPeakCounter = scanPeakCounter;
                this.scan = scan;
                this.rt = RT;
            }
            public abstract void performTask();

            public double RT
            {
                get { return this.rt; }
            }

        }
        class ExecutionTaskMS1 : AExecutionTask
        {
            private float ticIntensity = Single.NaN;
            private float scanPeakCounts = Single.NaN;

            public ExecutionTaskMS1(TIC TicCalculator, ScanPeakCount scanPeakCounter, float[,] scan, double RT)
                : base(TicCalculator, scanPeakCounter, scan, RT) { }

            public override void performTask()
            {
                this.ticIntensity = TicCalculator.getScanSummaryValue(scan);
                this.scanPeakCounts = this.scanPeakCounter.getScanSummaryValue(scan);
                // Clearing the references after computing lets the scan array be garbage
                // collected, while the small task object lives on in allExecutionTasks.
                this.TicCalculator = null;
                this.scanPeakCounter = null;
                this.scan = null;
            }
            public float TICIntensity
            {
                get { return this.ticIntensity; }
            }

            public float ScanPeakCounts
            {
                get { return this.scanPeakCounts;}
            }

        }

        /// <summary>
        /// Same as the MS1 task, but the TIC calculator's value is exposed as MS2Intensity.
        /// </summary>
        class ExecutionTaskMS2 : AExecutionTask
        {
            private float scanPeakCounts = Single.NaN;
            private float ms2Intensity = Single.NaN;

            public ExecutionTaskMS2(TIC TicCalculator, ScanPeakCount scanPeakCounter, float[,] scan, double RT)
                : base(TicCalculator, scanPeakCounter, scan, RT)
            { }

            public override void performTask()
            {
                this.scanPeakCounts = scanPeakCounter.getScanSummaryValue(scan);
                this.ms2Intensity = this.TicCalculator.getScanSummaryValue(scan);
                this.TicCalculator = null;
                this.scanPeakCounter = null;
                this.scan = null;
            }

            public float ScanPeakCounts
            {
                get { return this.scanPeakCounts; }
            }

            public float MS2Intensity
            {
                get { return this.ms2Intensity; }
            }
        }
    }

}
