/*
 * Wraps a vendor utility over a .wiff file behind IFileReader, so callers read scans, spectra,
 * retention times, precursor windows and instrument details through one interface. The constructor
 * opens the file, sets up chronological ordering, and builds a feature detector and a peak
 * detector from pairs of tolerances. ChangePeakDetector later swaps the peak detector in place.
 * Scan access can take a scan event besides the scan index, and getOriginalIndex maps a linear
 * index back to that event and index pair. Close releases the utility.
 */
using System;
using System.Collections.Generic;
using PelbeRex.Stats;
using SearchEngine_TransferObjects.CachingObjects;

using ABSciexUtility;
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.MSAlgorithms.PeakDefinitions;
using CustomDataStructures;
using SearchEngineEnvironmentUtil;

namespace SearchEngineProcessLayer.RawFileAccess.FileReaders {
    class SciexReader : IFileReader {

        private ABSciexUtil util;
        private string rawPath;
        private string expName;
        private DDAMS1FeatureDetector featureDetector;
        private DoubleMSPeakDetector peakDetector;

        /// <summary>
        /// Each tolerance is a ppm value plus an absolute intercept. The ppm value is divided by
        /// 1e6 before it becomes the regression's first term, so 10 ppm becomes 1e-5. With the
        /// defaults, only the 0.005 intercepts are nonzero.
        /// </summary>
        public SciexReader(string rawFilePath, string expName, double ppmFeaturePickingTolerance = 0.0, double interceptFeaturePickingTolerance = 0.005, double ppmPeakPickingTolerance = 0.0, double interceptPeakPickingTolerance = 0.005) {
            util = new ABSciexUtil(rawFilePath);
            // Runs once, right after opening and before any other util call this class makes.
            util.initializeChronoligicalOrder();
            rawPath = rawFilePath;
            this.expName = expName;
            LinearRegression featureRegression = new LinearRegression(ppmFeaturePickingTolerance / 1e6, interceptFeaturePickingTolerance);
            featureDetector = new DDAMS1FeatureDetector(featureRegression, new ThermoSciexPeak());
            LinearRegression peakRegression = new LinearRegression(ppmPeakPickingTolerance / 1e6, interceptPeakPickingTolerance);
            peakDetector = new DoubleMSPeakDetector(peakRegression, DoubleMSPeakDetector.cutoffStandardValue, new ThermoSciexPeak());
        }


        public string getPathWithFileName() {
            // The raw file's name without ".wiff", inside the experiment's temp folder.
            return System.IO.Path.Combine(Util.getTempDir(expName), System.IO.Path.GetFileName(rawPath).Replace(".wiff", ""));
        }

        public void Close() {
            util.close();
        }

        public int getNumberOfScans() {
            return util.getNumberOfScans();
        }

        public int getMSOrder(int scanIndex) {
            return util.getMSOrderForScanNumber(scanIndex);
        }

        /// <summary>
        /// A negative scanEvent, which is the default, uses the lookup by index alone. A value of 0
        /// or more is passed first, ahead of the index.
        /// </summary>
        public double[,] getSpectrum(int scanIndex, int scanEvent = -1) {
            if (scanEvent > -1)
                return util.getSpectrum(scanEvent, scanIndex);
            else
                return util.getSpectrum(scanIndex);
        }

        public double getRT(int scanIndex) {
            return util.getRTFromScanNumber(scanIndex);
        }

        /// <summary>
        /// Uses the same event rule as getSpectrum: with an event of 0 or more, the event is passed
        /// before the index.
        /// </summary>
        public double[,] getPrecursorMassRange(int scanIndex, int scanEvent = -1) {
            if (scanEvent > -1)
                return util.getWindowSizesForScanNumber(scanEvent, scanIndex);
            else
                return util.getWindowSizesForScanNumber(scanIndex);
        }

        /// <summary>
        /// Ignores the given scanEvent and always reads event 0 at the same scan index, through
        /// getSpectrum's two-argument branch.
        /// </summary>
        public double[,] getAccordingMS1Scan(int scanIndex, int scanEvent = -1) {
            return getSpectrum(scanIndex, 0);
        }

        public string getVendor() {
            return "Sciex";
        }

        public string getInstrument() {
            return util.getInstrumentName();
        }

        public string getInstrumentSerialNumber() {
            return util.getInstrumentSN();
        }

        public DateTime getRunDate() {
            return DateTime.Now;
        }

        public string getRawPath() {
            return rawPath;
        }

        /// <summary>
        /// Scan indices for this reader start at 0, while ThermoReader's start at 1.
        /// </summary>
        public int getInitialScanIndex() {
            return 0;
        }

        public ProteomicsTools.MSAlgorithms.DDAMS1FeatureDetector getFeatureDetector() {
            return featureDetector;
        }

        public ProteomicsTools.MSAlgorithms.DoubleMSPeakDetector getPeakDetector() {
            return peakDetector;
        }

        /// <summary>
        /// The result lists the event first and the index second, e.g. {2, 517}. It is {-1, -1}
        /// when translateIndex reports failure.
        /// </summary>
        public List<int> getOriginalIndex(int linearScanIndex) {
            int scanIndex, scanEvent;
            if (util.translateIndex(linearScanIndex, out scanIndex, out scanEvent))
                return new List<int> { scanEvent, scanIndex };
            else
                return new List<int> { -1, -1 };
        }

        public double GetPrecursorWindowID(int scanIndex) {
            return 0.0;
        }

        public bool isCentroided(int scanIndex) {
            return util.isCentroid(scanIndex);
        }

        /// <summary>
        /// Passing true wraps the current detector in a centroided one. Passing false builds a
        /// plain detector from the current detector's tolerance regression, cutoff and peak
        /// definition, so the tolerances are carried over in both cases.
        /// </summary>
        public void ChangePeakDetector(bool centroidedPeakPicking) {
            if (centroidedPeakPicking) {
                peakDetector = 
                    new DoubleCentroidedMSPeakDetector(peakDetector);
            }
            else
                peakDetector = new DoubleMSPeakDetector(peakDetector.peakToleranceRegression, peakDetector.cutoffThreshold, peakDetector.peakDefinition);
        }
        public bool isAbSciex() {
            return true;
        }

        public MassAnalyzerType getMassAnalyzerType(int scannr) {
            return MassAnalyzerType.QuadTOF;
        }

        public bool isShotgun() {
            return util.IsShotgun();
        }

        public bool isMRM() {
            return util.isMRM();
        }
    }
}
