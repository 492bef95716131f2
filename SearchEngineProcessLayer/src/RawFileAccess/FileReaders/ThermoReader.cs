/*
 * Adapts a Thermo raw file, read through ThermoUtil_MKIII, to IFileReader, with scan indices
 * starting at 1. The constructor builds the same pair of feature and peak detectors as the Sciex
 * reader, but its default tolerances are in ppm only. The signatures accept scan events but never
 * use them, because each scan is addressed by its index alone. Precursor windows are looked up
 * using the scan's MS order, and GetPrecursorWindowID reduces such a window to a rounded midpoint.
 */
using System;
using System.Collections.Generic;
using PelbeRex.Stats;

using ThermoUtility;
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.MSAlgorithms.PeakDefinitions;
using SearchEngine_TransferObjects.CachingObjects;
using CustomDataStructures;
using SearchEngineEnvironmentUtil;

namespace SearchEngineProcessLayer.RawFileAccess.FileReaders {
    class ThermoReader : IFileReader {

        private ThermoUtil_MKIII util;
        private string rawPath;
        private string expName;
        private DDAMS1FeatureDetector featureDetector;
        private DoubleMSPeakDetector peakDetector;

        /// <summary>
        /// The default 15 ppm for features and 10 ppm for peaks become 1.5e-5 and 1e-5 after
        /// division by 1e6. Both intercepts default to 0, so the tolerance is purely relative.
        /// </summary>
        public ThermoReader(string rawFilePath, string expName, double ppmFeaturePickingTolerance = 15.0, double interceptFeaturePickingTolerance = 0.0, double ppmPeakPickingTolerance = 10, double interceptPeakPickingTolerance = 0.0) {
            util = new ThermoUtil_MKIII(rawFilePath);
            rawPath = rawFilePath;
            this.expName = expName;
            LinearRegression featureRegression = new LinearRegression(ppmFeaturePickingTolerance / 1e6, interceptFeaturePickingTolerance);
            featureDetector = new DDAMS1FeatureDetector(featureRegression, new ThermoSciexPeak());
            LinearRegression peakRegression = new LinearRegression(ppmPeakPickingTolerance / 1e6, interceptPeakPickingTolerance);
            peakDetector = new DoubleMSPeakDetector(peakRegression, DoubleMSPeakDetector.cutoffStandardValue, new ThermoSciexPeak());
        }

        public string getPathWithFileName() {
            // The raw file's name without ".raw", inside the experiment's temp folder.
            return System.IO.Path.Combine(Util.getTempDir(expName), System.IO.Path.GetFileName(rawPath).Replace(".raw", ""));
        }

        public void Close() {
            // The null check makes a second call to Close a no-op, because util is cleared after
            // the first one.
            if (util != null) {
                util.close();
                util = null;
            }
        }

        public int getInitialScanIndex() {
            return 1; // this never changes
        }

        public int getNumberOfScans() {
            return util.getNumberOfScans();
        }

        public int getMSOrder(int scanIndex) {
            return util.getMSOrderForScanNumber(scanIndex);
        }

        /// <summary>
        /// scanEvent is accepted for the interface but not used; the spectrum is read by index
        /// alone.
        /// </summary>
        public double[,] getSpectrum(int scanIndex, int scanEvent = -1) {
            return util.getScan(scanIndex);
        }

        public double getRT(int scanIndex) {
            return util.getRTFromScanNumber(scanIndex);
        }

        public double[,] getPrecursorMassRange(int scanIndex, int scanEvent = -1) {
            // Queries the scan's MS order first and passes it along with the index.
            return util.getWindowSizesForScanNumber(scanIndex, getMSOrder(scanIndex));
        }

        /// <summary>
        /// Walks backwards one scan at a time until it reaches an MS order 1 scan, so the given
        /// index must have such a scan at or before it. An MS1 index returns its own spectrum.
        /// </summary>
        public double[,] getAccordingMS1Scan(int scanIndex, int scanEvent = -1) {
            while (getMSOrder(scanIndex) != 1)
                scanIndex--;
            return getSpectrum(scanIndex, -1);
        }

        public string getVendor() {
            return "Thermo";
        }

        public string getInstrument() {
            return util.getInstName();
        }

        public string getInstrumentSerialNumber() {
            return util.getInstSerialNumber();
        }

        public DateTime getRunDate() {
            return util.getRunDate();
        }

        public string getRawPath() {
            return rawPath;
        }

        public ProteomicsTools.MSAlgorithms.DDAMS1FeatureDetector getFeatureDetector() {
            return featureDetector;
        }

        public ProteomicsTools.MSAlgorithms.DoubleMSPeakDetector getPeakDetector() {
            return peakDetector;
        }

        /// <summary>
        /// A Thermo scan has no separate event, so the linear index is returned unchanged as a
        /// one-element list.
        /// </summary>
        public List<int> getOriginalIndex(int linearScanIndex) {
            return new List<int> { linearScanIndex };
        }

        /// <summary>
        /// Takes the midpoint of the two column-0 values of the precursor range and rounds it to
        /// one decimal. For example, 400.0 and 425.0 give 400 + 12.5 = 412.5.
        /// </summary>
        public double GetPrecursorWindowID(int scanIndex) {
            double[,] precursors = getPrecursorMassRange(scanIndex);
            return Math.Round(precursors[0, 0] + ((precursors[1, 0] - precursors[0, 0]) / 2), 1);
        }

        public bool isCentroided(int scanIndex) {
            return util.IsCentroidScan(scanIndex);
        }

        /// <summary>
        /// Passing true wraps the current peak detector in a centroided one. Passing false rebuilds
        /// a plain detector that keeps the current regression, cutoff and peak definition.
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
            return false;
        }

        public MassAnalyzerType getMassAnalyzerType(int scannr) {
            return util.getMassAnalyzerType(scannr);
        }

        public bool isShotgun() {
            return util.IsShotgun();
        }

        public bool isMRM() {
            return util.isMRM();
        }
    }
}
