/*
 * Adapts one Bruker raw dataset to the IFileReader interface by passing scan calls on to a
 * BrukerUtilV2 instance. Instrument name, serial number and run date come from its metadata map.
 * The constructor also builds the feature and peak detectors from ppm-and-intercept tolerances,
 * and the peak detector can later be swapped for a centroided version.
 */
using System;
using System.Collections.Generic;

using BGSRawAPI;
using BrukerUtility;
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.MSAlgorithms.PeakDefinitions;
using PelbeRex.Stats;

using SearchEngineEnvironmentUtil;

namespace SearchEngineProcessLayer.RawFileAccess.FileReaders
{
    public class BrukerReader : IFileReader
    {
        private BrukerUtilV2 util;
        private string rawPath;
        private string expName;
        private DDAMS1FeatureDetector featureDetector;
        private DoubleMSPeakDetector peakDetector;

        public BrukerReader(string rawFilePath, string expName,
                            double ppmFeaturePickingTolerance = 0.000000000, 
                            double interceptFeaturePickingTolerance = 0.005,
                            double ppmPeakPickingTolerance = 0.000000000,
                            double interceptPeakPickingTolerance = 0.005)
        {
            util = new BrukerUtilV2(rawFilePath);
            this.rawPath = rawFilePath;
            this.expName = expName;
            // Dividing by 1,000,000 turns the ppm value into a relative factor that is passed with
            // the intercept. With the defaults the factor is 0 and only the 0.005 intercept is
            // left.
            LinearRegression regression1 = new LinearRegression(ppmFeaturePickingTolerance / 1000000, interceptFeaturePickingTolerance);
            featureDetector = new DDAMS1FeatureDetector(regression1, new BrukerPeak());
            LinearRegression regression2 = new LinearRegression(ppmPeakPickingTolerance / 1000000, interceptPeakPickingTolerance);
            peakDetector = new DoubleMSPeakDetector(regression2, DoubleMSPeakDetector.cutoffStandardValue ,new BrukerPeak());
        }

        /// <summary>
        /// The result is the raw folder's name placed inside the experiment's temp folder, and
        /// callers append suffixes to it for output files.
        /// </summary>
        public string getPathWithFileName()
        {
            // The name of the raw folder, inside the experiment's temp folder.
            return System.IO.Path.Combine(SearchEngineEnvironmentUtil.Util.getTempDir(expName), System.IO.Path.GetFileName(this.rawPath));
        }

        public void Close()
        {
            this.util.close();
        }

        public int getInitialScanIndex() { return 0; }

        /// <summary>
        /// One spectrum is held back as a dummy, so 1001 spectra report 1000 scans.
        /// </summary>
        public int getNumberOfScans()
        {
            // first spectrum is dummy
            return this.util.getNumberOfSpectra() - 1;// keep one dummy spectrum
        }

        public int getMSOrder(int scanIndex)
        {
            return this.util.getMSOrderForScanNumber(scanIndex);
        }

        /// <summary>
        /// The scan event argument is ignored.
        /// </summary>
        public double[,] getSpectrum(int scanIndex, int scanEvent = -1)
        {
            return this.util.getSpectrum(scanIndex);
        }

        public double getRT(int scanIndex)
        {
            return this.util.getRTFromScanNumber(scanIndex);
        }

        public double[,] getPrecursorMassRange(int scanIndex, int scanEvent = -1)
        {
            return this.util.getPrecursorMassRange(scanIndex);
        }

        /// <summary>
        /// The method walks backwards to the nearest MS1 scan. For example, if scan 5 is MS1 and
        /// scans 6 and 7 are MS2, index 7 returns spectrum 5.
        /// </summary>
        public double[,] getAccordingMS1Scan(int scanIndex, int scanEvent = -1)
        {
            while (getMSOrder(scanIndex) != 1)
                scanIndex--;
            return this.getSpectrum(scanIndex);
        }

        public string getVendor() { return "Bruker"; }

        public string getInstrument()
        {
            return this.util.readMeta()[BrukerUtilV2.INSTRUMENT_NAME];
        }

        public string getInstrumentSerialNumber()
        {
            return this.util.readMeta()[BrukerUtilV2.INSTRUMENT_SN];
        }

        public DateTime getRunDate()
        {
            // The date text is parsed with the current culture's format rules.
            return Convert.ToDateTime(this.util.readMeta()[BrukerUtilV2.RUN_DATE]);
        }

        public string getRawPath() { return this.rawPath; }


        public DDAMS1FeatureDetector getFeatureDetector()
        {
            return this.featureDetector;
        }
        public DoubleMSPeakDetector getPeakDetector()
        {
            return this.peakDetector;
        }

        /// <summary>
        /// Linear and original indices are the same here, so the result is always a one-element
        /// list holding the input.
        /// </summary>
        public List<int> getOriginalIndex(int linearScanIndex)
        {
            List<int> idx = new List<int>();
            
            idx.Add(linearScanIndex);

            return idx;
        }
        public double GetPrecursorWindowID(int scanIndex)
        {
            double[,] prec = getPrecursorMassRange(scanIndex);
            // The ID is the window midpoint rounded to one decimal, so 400.0 to 412.37 gives
            // 406.185, which becomes 406.2.
            return Math.Round(prec[0, 0] + (prec[1, 0] - prec[0, 0]) / 2, 1);
        }

        public Boolean isCentroided(int scanIndex)
        {
            return util.IsCentroidScan(scanIndex);
        }

        /// <summary>
        /// Centroided picking wraps the current detector. Switching back rebuilds a profile
        /// detector from the current tolerance, cutoff and peak definition, so those settings carry
        /// over.
        /// </summary>
        public void ChangePeakDetector(bool centroidedPeakPicking)
        {
            if(centroidedPeakPicking)
                peakDetector = new DoubleCentroidedMSPeakDetector(this.peakDetector);
            else
            {
                peakDetector = new DoubleMSPeakDetector(peakDetector.peakToleranceRegression, peakDetector.cutoffThreshold, peakDetector.peakDefinition);
            }
        }


        public Boolean isAbSciex()
        {
            return false;
        }

        public CustomDataStructures.MassAnalyzerType getMassAnalyzerType(int scannr) {
            return CustomDataStructures.MassAnalyzerType.TOF;
        }

        public bool isShotgun() { return true; }

        public bool isMRM() { return false; }
    }
}
