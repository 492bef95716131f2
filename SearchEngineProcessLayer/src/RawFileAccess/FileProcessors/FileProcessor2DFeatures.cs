/*
 * Reads every scan of a raw file once. MS1 scans go to run data kept per precursor window. Each
 * MS2 scan with a nonzero isolation window becomes a deferred feature-detection task paired with
 * the most recent MS1 scan. Tasks pile up until the estimated scan memory reaches the configured
 * limit; a batch then trains each window's ppm predictor, detects features in parallel and writes
 * one MS2 event per top-scoring feature, falling back to peak detection with charges 1 to 3 when
 * none are found. After the loop the last tasks run, files are finalized and retention-time,
 * analyzer and metadata statistics fill the returned RawFileResults.
 */
namespace SearchEngineProcessLayer.RawFileAccess.FileProcessors
{
    using ProteomicsTools.MSAlgorithms.Resolution;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using SearchEngine_TransferObjects;
    using BGSRawAPI;
    using ProteomicsTools.MSAlgorithms;
    using SearchEngineProcessLayer.RawFileAccess.FileReaders;

    /// <summary>
    /// Holds no instance state, so each processAllScans call builds its own dictionary, scan lists
    /// and task queue.
    /// </summary>
    public class FileProcessor2DFeatures : IFileProcessor
    {
        private static Func<MSPeak, float> fl = null;
        private static Func<MSFeature, double> fm = null;

        /// <summary>
        /// One MS2 scan awaiting MS1 feature detection: references to the MS1 scan read before it
        /// and to its own spectrum, its isolation window, retention time and raw scan index;
        /// features stays null until run is called.
        /// </summary>
        private class FeatureDetectionTask {
            public double precWindowCenter;
            public readonly double[,] ms1Scan;
            public readonly double[,] ms2Scan;
            public List<MSFeature> features;
            public readonly double startMZ;
            public readonly double endMZ;
            public readonly double rt;
            /// <summary>
            /// Raw-file scan index, later stored against each written scan event so it can be
            /// mapped back to the source file.
            /// </summary>
            public readonly int originalIndex;
            /// <summary>
            /// Predictor of the SeparatedRunData that was active for the MS1 scan; it is trained at
            /// the start of each batch, before any task of that batch runs.
            /// </summary>
            private ResolutionBasedPPMTolerancePredictor ppmPredictor;
            public bool isCentroided;

            public FeatureDetectionTask(double precWindowCenter, double[,] ms1Scan, double[,] ms2Scan,
                double startMZ, double endMZ, double rt, int originalIndex, ResolutionBasedPPMTolerancePredictor ppmPredictor, bool isCentroided) {
                this.precWindowCenter = precWindowCenter;
                this.ms1Scan = ms1Scan;
                this.ms2Scan = ms2Scan;
                this.startMZ = startMZ;
                this.endMZ = endMZ;
                this.rt = rt;
                this.originalIndex = originalIndex;
                this.ppmPredictor = ppmPredictor;
                this.isCentroided = isCentroided;
            }

            /// <summary>
            /// Tolerance is queried at the window midpoint, e.g. a 500 to 502 window asks for 501.
            /// Any exception leaves an empty list, so the scan takes the peak-detection path
            /// instead of aborting the whole batch.
            /// </summary>
            public void run(DDAMS1FeatureDetector featureDetector) {
                try {
                    double ppmtol = ppmPredictor.getPPMTolerance((startMZ + endMZ) / 2);
                    features = featureDetector.detectFeatures(ms1Scan, startMZ, endMZ, ppmtol);
                }
                catch(Exception e) {
                    features = new List<MSFeature>();
                    Console.WriteLine("Feature Detection failed: " + e);
                }
            }

            private static Random rand = new Random();

            /// <summary>
            /// Static body for Parallel.ForEach; each task writes only its own features field, so
            /// tasks share no mutable task state.
            /// </summary>
            public static void RunTask(FeatureDetectionTask task, DDAMS1FeatureDetector featureDetector) {
                task.run(featureDetector);
            }
        }

        public FileProcessor2DFeatures() { }

        /// <summary>
        /// sepRunData is replaced by the dictionary's values, one entry per distinct precursor
        /// window ID; nrOfSearches caps how many features per MS2 scan are written and thus which
        /// ms2files indices are used.
        /// </summary>
        public RawFileResults processAllScans(IFileReader fileReader, ref List<SeparatedRunData> sepRunData, int nrOfSearches)
        {
            #region prepare
            RawFileResults rawFileResults = new RawFileResults();
            Dictionary<double, SeparatedRunData> sepRunDataDict = new Dictionary<double, SeparatedRunData>();
            // Placeholder until the first MS1 scan is read; MS2 tasks capture whichever array this
            // holds at their time.
            double[,] activeMS1scan = new double[1, 1];
            SeparatedRunData currMS1runData = null;

            List<PrecursorSelection> currPrecursor = new List<PrecursorSelection>();

            LinkedList<FeatureDetectionTask> task_list = new LinkedList<FeatureDetectionTask>();
            // Estimate of queued scan data: 8 bytes per double element of every non-empty scan
            // read since the last batch, MS1 scans included.
            ulong taskMemUsage = 0;
            // The restriction setting is taken as MiB and converted to bytes, e.g. 512 gives
            // 536,870,912.
            ulong maxMemoryUsage = (ulong)SearchEngineProcessLayer.Settings.SearchEngineGlobalSettings.getInstance().getMemoryRestrictionRW() * 1024 * 1024;

            List<int> ms1Scans = new List<int>();
            List<int> ms2Scans = new List<int>();
            int currentMS1freq = 0;
            // Starts at int.MinValue and is only raised through Math.Max; it is reported as
            // maxFreqMS1.
            int maxMS1freq = int.MinValue;
            int nonSpecMS1freq = 0;

            int currentMS2numContinuousScanFreq = 0;
            int maxMS2numContinuousScanFreq = int.MinValue;
            int nonSpecMS2numContinuousScanFreq = 0;
            #endregion

            // The upper bound is inclusive, so the scan at index getNumberOfScans is also read.
            for (int scanIndex = fileReader.getInitialScanIndex(); scanIndex <= fileReader.getNumberOfScans(); scanIndex++)
            {
                try
                {
                    #region scan filering
                    if (scanIndex % 1000 == 0) Console.Write("\rProcessing scan " + scanIndex + " of " + fileReader.getNumberOfScans());

                    int MSOrder = fileReader.getMSOrder(scanIndex);
                    double[,] currentScan = fileReader.getSpectrum(scanIndex);
                    // Baseline cutoff runs before the emptiness check, which also catches a null
                    // result.
                    currentScan = ScanEvent.CutoffBaseLine(currentScan, 2);
                    
                    // Skipped scans are neither counted nor added to the memory estimate.
                    if (currentScan == null || currentScan.GetLength(0) == 0 || currentScan.GetLength(1) == 0) continue;

                    // Calculate scan data size for correct processing
                    taskMemUsage += (ulong)(currentScan.Length * 8);

                    #endregion

                    #region read Scans
                    double rt = fileReader.getRT(scanIndex);
                    // Column 0 of row 0 is read as the window start and column 0 of row 1 as its
                    // end everywhere below.
                    double[,] precursorRange = fileReader.getPrecursorMassRange(scanIndex);


                    // if precursorRange is null
                    // use the minimum and maximum m/z values of the current scan as
                    // start and end values for the range
                    if (precursorRange == null) precursorRange = new double[,] { { currentScan[0, 0] }, { currentScan[0, (currentScan.GetLength(1) - 1)] } };

                    // Only MS order 2 is treated as MS2; every other order goes through the MS1
                    // branch, whose ScanEvent level is MSOrder - 1.
                    if (MSOrder == 2)
                    {
                        // count ms2 Scans in bgms File
                        // to correct index offset

                        ms2Scans.Add(scanIndex);
                        // The retention time is compared with the counter of earlier scans that
                        // took the else branch; while it is smaller the run length grows,
                        // otherwise the longest run seen so far is kept and the counter increases.
                        if (rt < currentMS2numContinuousScanFreq)
                        {
                            nonSpecMS2numContinuousScanFreq++;
                        }
                        else
                        {
                            maxMS2numContinuousScanFreq = Math.Max(nonSpecMS2numContinuousScanFreq, maxMS2numContinuousScanFreq);
                            nonSpecMS2numContinuousScanFreq = 0;
                            currentMS2numContinuousScanFreq++;
                        }

                        bool isCentroided = fileReader.isCentroided(scanIndex);

                        // An MS2 scan whose window start or end is exactly 0 stays in the ms2Scans
                        // list but is not counted in rawFileResults.ms2Scans and gets no task.
                        if (precursorRange[0, 0] != 0.0 && precursorRange[1, 0] != 0.0)
                        {

                            rawFileResults.ms2Scans++;
                            // A zero-width window is widened by 1 on each side, e.g. 650.3 to
                            // 650.3 becomes 649.3 to 651.3.
                            if (precursorRange[0, 0] == precursorRange[1, 0])
                            {
                                precursorRange[0, 0] = (double)(precursorRange[0, 0] - 1);
                                precursorRange[1, 0] = (double)(precursorRange[1, 0] + 1);
                            }

                            PrecursorSelection pSel = new PrecursorSelection(precursorRange[0, 0],
                                precursorRange[1, 0]);

                            // add scan data size statistic
                            int size = currentScan.GetLength(0) * currentScan.GetLength(1);
                            // Size is the element count of the spectrum array, rows times columns.
                            rawFileResults.scanSizeDistribution.AddValue(size);

                            // create task for MS1 feature detection
                            task_list.AddLast(new FeatureDetectionTask(currMS1runData.precWindowCenter, activeMS1scan, currentScan, pSel.StartMZ, pSel.EndMZ, rt, scanIndex, currMS1runData.ppmTolPredictor, isCentroided));

                            // run feature detection once the memory limit is reached
                            if(taskMemUsage >= maxMemoryUsage) {
                                // The batch clears task_list itself; only the memory counter is
                                // reset here. Until then every queued task keeps its MS1 and MS2
                                // arrays alive.
                                processFeatureDetectionTasks(task_list, rawFileResults, ref sepRunDataDict, fileReader.getFeatureDetector(), fileReader.getPeakDetector(), nrOfSearches, fileReader);
                                taskMemUsage = 0;
                            }
                        }
                    }
                    else
                    {
                        ms1Scans.Add(scanIndex);
                        if (rt < currentMS1freq)
                        {
                            nonSpecMS1freq++;
                        }
                        else
                        {
                            maxMS1freq = Math.Max(nonSpecMS1freq, maxMS1freq);
                            nonSpecMS1freq = 0;
                            currentMS1freq++;
                        }

                        // The reader's peak detector is switched on each MS1 scan, while the
                        // detector passed to a batch is fetched from the reader only when that
                        // batch runs.
                        bool isCentroided = fileReader.isCentroided(scanIndex);
                        if (isCentroided)
                        {
                            fileReader.ChangePeakDetector(true);
                        }
                        else
                        {
                            fileReader.ChangePeakDetector(false);
                        }

                        PrecursorSelection ps = new PrecursorSelection(precursorRange[0, 0],
                                                                                   precursorRange[1, 0]);

                        rawFileResults.ms1Scans++;
                        // Replaced on every MS1 scan and attached to that scan's ScanEvent only.
                        currPrecursor = new List<PrecursorSelection> { ps };
                        // Following MS2 tasks reference this array until the next MS1 scan
                        // replaces it.
                        activeMS1scan = currentScan;

                        // The window ID keys the run data; a new entry gets the current key count
                        // as its index, so windows are numbered 0, 1, 2 in first-seen order.
                        double x = fileReader.GetPrecursorWindowID(scanIndex);
                        if (sepRunDataDict.ContainsKey(x))
                        {
                            currMS1runData = sepRunDataDict[x];
                        }
                        else
                        {
                            currMS1runData = new SeparatedRunData(fileReader, nrOfSearches, x, sepRunDataDict.Keys.Count);
                            sepRunDataDict.Add(x, currMS1runData);
                        }

                        // add every 20's scan to calculate 
                        // the resolution
                        if (rawFileResults.ms1Scans % 20 == 0)
                        {
                            // The counter was already incremented, so the 20th, 40th and later MS1
                            // scans overall, not per window, feed the predictor of the window they
                            // belong to.
                            float[,] scanFloat = ScanEvent.ConvertToFloatScan(currentScan);
                            currMS1runData.ppmTolPredictor.addScan(scanFloat);
                        }

                        // generate ScanEvents for Thermo BGS Files
                        ScanEvent scanEvent = new ScanEvent(currentScan, rt, (MSLevel)(MSOrder - 1), isCentroided, currPrecursor.ToArray());
                        currMS1runData.ms1File.fileWriterMS1.AddScan(scanEvent);
                        // The map is keyed by the ScanEvent object and records its raw scan index.
                        currMS1runData.ms1File.tempDictScanToOriginalIndex.Add(scanEvent, scanIndex);
                    }
                    #endregion
                }
                catch (Exception err)
                {
                    // The error is logged and rethrown, so one bad scan ends processing of the
                    // whole file and queued tasks never run.
                    Console.WriteLine(err.ToString());
                    throw err;
                }
            }

            // do not forget to run the last scans
            processFeatureDetectionTasks(task_list, rawFileResults, ref sepRunDataDict, fileReader.getFeatureDetector(), fileReader.getPeakDetector(), nrOfSearches, fileReader);

            // processedMS2Scans counts written scan events, so it can exceed ms2Scans when several
            // features or charges are written per scan.
            Console.Write($"\rFinished writing of {rawFileResults.processedMS2Scans} processed MS2 scans out of {rawFileResults.ms2Scans} MS2 scans");
            // Must happen before finalizing, which iterates the returned list.
            sepRunData = sepRunDataDict.Values.ToList();
            #region Finish writing of Files & logging & meta data
            Console.WriteLine("\nFinalizing bgms files");
            foreach (SeparatedRunData run in sepRunData)
            {
                run.FinalizeFiles(fileReader);
            }
            rawFileResults.maxFreqMS1 = maxMS1freq;
            rawFileResults.maxFreqMS2 = maxMS2numContinuousScanFreq;

            // Gradient length is the retention time of the last scan index minus that of the
            // first.
            rawFileResults.gradientLength = fileReader.getRT(fileReader.getNumberOfScans())
                                            - fileReader.getRT(fileReader.getInitialScanIndex());
            // With 100 MS1 scans the indices are Ceiling(25)=25, 50 and 75, and Q4 takes the last
            // entry; each retention time is divided by the gradient length. The MS2 lines index
            // the list of every MS2 scan with the counter of MS2 scans that got a task.
            rawFileResults.RTMS1Q1 = fileReader.getRT(ms1Scans[(int)Math.Ceiling(0.25 * rawFileResults.ms1Scans)]) / rawFileResults.gradientLength;
            rawFileResults.RTMS1Q2 = fileReader.getRT(ms1Scans[(int)Math.Ceiling(0.50 * rawFileResults.ms1Scans)]) / rawFileResults.gradientLength;
            rawFileResults.RTMS1Q3 = fileReader.getRT(ms1Scans[(int)Math.Ceiling(0.75 * rawFileResults.ms1Scans)]) / rawFileResults.gradientLength;
            rawFileResults.RTMS1Q4 = fileReader.getRT(ms1Scans[ms1Scans.Count - 1]) / rawFileResults.gradientLength;
            rawFileResults.RTMS2Q1 = fileReader.getRT(ms2Scans[(int)Math.Ceiling(0.25 * rawFileResults.ms2Scans)]) / rawFileResults.gradientLength;
            rawFileResults.RTMS2Q2 = fileReader.getRT(ms2Scans[(int)Math.Ceiling(0.5 * rawFileResults.ms2Scans)]) / rawFileResults.gradientLength;
            rawFileResults.RTMS2Q3 = fileReader.getRT(ms2Scans[(int)Math.Ceiling(0.75 * rawFileResults.ms2Scans)]) / rawFileResults.gradientLength;
            rawFileResults.RTMS2Q4 = fileReader.getRT(ms2Scans[ms2Scans.Count - 1]) / rawFileResults.gradientLength;
            // Analyzer types and centroid flags come from the first MS1 and first MS2 scan only.
            rawFileResults.ms1MassAnalyzerType = fileReader.getMassAnalyzerType(ms1Scans[0]);
            rawFileResults.ms2MassAnalyzerType = fileReader.getMassAnalyzerType(ms2Scans[0]);
            rawFileResults.ms1centroided = fileReader.isCentroided(ms1Scans[0]);
            rawFileResults.ms2centroided = fileReader.isCentroided(ms2Scans[0]);

            // Shotgun is tested first, then MRM; anything else is recorded as PRM.
            if (fileReader.isShotgun()) rawFileResults.methodType = ProteomicsTools.Data.MethodType.Shotgun;
            else if (fileReader.isMRM()) rawFileResults.methodType = ProteomicsTools.Data.MethodType.MRM;
            else rawFileResults.methodType = ProteomicsTools.Data.MethodType.PRM;

            // Values come straight from the reader; the run date is stored through ToString.
            Dictionary<string, string> meta = new Dictionary<string, string>();
            meta["vendor"] = fileReader.getVendor();
            meta["instrument"] = fileReader.getInstrument();
            meta["instrumentSerialNumber"] = fileReader.getInstrumentSerialNumber();
            meta["acquisitionDate"] = fileReader.getRunDate().ToString();
            rawFileResults.meta = meta;
            #endregion

            // just to make sure.
            fileReader.Close();
            // The reader has been closed before returning, so no further reader calls can follow
            // on this result.
            return rawFileResults;
        }

        /// <summary>
        /// Steps run in a fixed order: train every predictor, detect features in parallel, then
        /// write results one task at a time in list order so scan order and the shared writers and
        /// dictionaries are touched by one thread, then flush writers and clear the list.
        /// </summary>
        private void processFeatureDetectionTasks(LinkedList<FeatureDetectionTask> tasks, RawFileResults rawFileResults, ref Dictionary<double, SeparatedRunData> sepRunDataDict, DDAMS1FeatureDetector featureDetector, DoubleMSPeakDetector peakDetector, int nrOfSearches, IFileReader fileReader) {
            Console.WriteLine("  ->  Detect Features: " + tasks.Count + " Entries");

            foreach(SeparatedRunData sep in sepRunDataDict.Values) {
                // Every predictor is trained on each call, including windows that received no new
                // scans since the last batch.
                sep.ppmTolPredictor.train();
            }

            Parallel.ForEach(tasks, task => FeatureDetectionTask.RunTask(task, featureDetector));

            foreach (FeatureDetectionTask task in tasks) {
                // The indexer throws KeyNotFoundException if the task's precWindowCenter is not a
                // key of the dictionary.
                SeparatedRunData currentSepRunData = sepRunDataDict[task.precWindowCenter];
                double[,] ms1Scan = task.ms1Scan;
                double[,] ms2Scan = task.ms2Scan;

                PrecursorSelection pSel = new PrecursorSelection(task.startMZ, task.endMZ);
                var features = task.features;

                // Histogram of feature count to number of MS2 scans, e.g. scans with 0, 2 and 2
                // features give {0:1, 2:2}.
                if (rawFileResults.featuresAndNumberOfScans.ContainsKey(features.Count)) {
                    rawFileResults.featuresAndNumberOfScans[features.Count]++;
                }
                else {
                    rawFileResults.featuresAndNumberOfScans.Add(features.Count, 1);
                }

                int numberOfFeatures = features.Count;
                if (numberOfFeatures == 0)
                {
                    // check if there is a peak
                    // detection necessary
                    SeparatedRunData sepRunData = sepRunDataDict[task.precWindowCenter];
                    // Scans without any feature are routed to peak detection on the same MS1
                    // window.
                    doPeakDetectionAndAssignMultCharges(ref sepRunData, ref rawFileResults, ms1Scan, ms2Scan, task.rt, pSel, task.originalIndex, peakDetector, task.isCentroided, fileReader);
                }
                else
                {

                    rawFileResults.ms2FeatureScans++;
                    // Takes at most nrOfSearches features by Score; feature rank j goes to
                    // ms2files[j], so with 2 features and nrOfSearches 3 the scan lands in files 0
                    // and 1 but not 2.
                    MSFeature[] nLargestFeatures = getNHighestIntensityFeature(features, nrOfSearches);
                    for (int j = 0; j < nLargestFeatures.Length; j++)
                    {
                        PrecursorSelection tempPSel = new PrecursorSelection((double)pSel.StartMZ, (double)pSel.EndMZ);
                        tempPSel.PrecursorMass = (float)nLargestFeatures[j].Mass;
                        tempPSel.PrecursorCharge = nLargestFeatures[j].Charge;
                        List<PrecursorSelection> currPSel = new List<PrecursorSelection> { tempPSel };

                        // generate ScanEvents for Thermo BGS Files
                        ScanEvent scanEvent = new ScanEvent(ms2Scan, task.rt, MSLevel.MS2, task.isCentroided, currPSel.ToArray());
                        currentSepRunData.ms2files[j].MS2writer.AddScan(scanEvent);
                        currentSepRunData.ms2files[j].tempDictScanToOriginalIndex.Add(scanEvent, task.originalIndex);

                        // only save intensity of most intense feature for intensity-based
                        // file truncation
                        if (j == 0)
                        {
                            currentSepRunData.ms2files[j].addPrecursorIntensity(task.originalIndex, nLargestFeatures[j].MonoIsotopic.Intensity);
                        }
                        // Incremented once per written event, not once per scan.
                        rawFileResults.processedMS2Scans++;
                    }
                }
            }
            // flush all bufferd writers to make sure all data
            // are saved on disk
            foreach (SeparatedRunData sep in sepRunDataDict.Values) {
                sep.FlushMS2Writers();
            }

            // clear all tasks, otherwise the memory will be overloaded after the first huge calculation cycle
            tasks.Clear();
        }

        /// <summary>
        /// Works only on ms2files[0]. Up to two MS1 peaks inside the window, each tried at charges
        /// 1, 2 and 3, give up to six MS2 events whose mass comes from MSUtil.getMass on the apex
        /// m/z.
        /// </summary>
        private void doPeakDetectionAndAssignMultCharges(ref SeparatedRunData sepRunData, ref RawFileResults rawFileResults, double[,] MS1scan, double[,] MS2scan, double rt, PrecursorSelection precSel, int originalScanIndex, DoubleMSPeakDetector peakDetector, bool isCentroidedMS2, IFileReader fileReader)
        {
            MS2File file = sepRunData.ms2files[0];
            // Peaks are searched only between the window's start and end m/z on the paired MS1
            // scan.
            List<MSPeak> peakList = peakDetector.detect(MS1scan, precSel.StartMZ, precSel.EndMZ);

            // if the peak detection found any
            // peaks save them for later use
            if (peakList.Count > 0)
            {
                // The scan is recorded as having peaks but no feature before its events are
                // written.
                sepRunData.AddOriginalScanWithoutFeature(originalScanIndex);
                rawFileResults.ms2PeakScans++;

                // only 2 highest peaks
                List<MSPeak> nLargestMSPeak = getHighestNIntensityPeaks(peakList, 2);

                // assume charges from 1 - 3
                // and save it in a ms2 file
                for (ushort charge = 1; charge < 4; charge++)
                {
                    for (int j = 0; j < nLargestMSPeak.Count; j++)
                    {
                        PrecursorSelection tempPSel = new PrecursorSelection((double)precSel.StartMZ, (double)precSel.EndMZ);
                        // Mass is derived from the apex m/z for the assumed charge, then narrowed
                        // to float.
                        tempPSel.PrecursorMass = (float)MSUtil.getMass(nLargestMSPeak[j].ApexMZ, charge);
                        tempPSel.PrecursorCharge = charge;
                        List<PrecursorSelection> currPSel = new List<PrecursorSelection> { tempPSel };

                        // generate ScanEvents for Thermo BGS Files
                        ScanEvent scanEvent = new ScanEvent(MS2scan, rt, MSLevel.MS2, isCentroidedMS2, currPSel.ToArray());
                        file.MS2writer.AddScan(scanEvent);
                        file.tempDictScanToOriginalIndex.Add(scanEvent, originalScanIndex);
                        rawFileResults.processedMS2Scans++;
                    }
                }
            }
            // otherwise do not save it
            else
            {
                sepRunData.AddOriginalScanWithoutFeatureAndPeak(originalScanIndex);
                // Scans with neither feature nor peak write no event; only a mapping to the
                // reader's original index is kept in file 0.
                file.AddNonLinearIndex(originalScanIndex, fileReader.getOriginalIndex(originalScanIndex));
                rawFileResults.ms2NoFeatureNoPeakScans++;
            }
        }

        /// <summary>
        /// LINQ orderby is stable, so equal intensities keep their input order; Take returns all
        /// peaks when fewer than N exist.
        /// </summary>
        private List<MSPeak> getHighestNIntensityPeaks(List<MSPeak> peakList, int N)
        {
            return (from x in peakList orderby x.Intensity descending select x).Take(N).ToList();
        }

        /// <summary>
        /// Ranks by Score, not intensity; an empty list gives an empty array, which never happens
        /// here because the caller only uses it for non-empty lists.
        /// </summary>
        private MSFeature[] getNHighestIntensityFeature(List<MSFeature> featureList, int N)
        {
            return (from x in featureList orderby x.Score descending select x).Take(N).ToArray();
        }
    }
}
