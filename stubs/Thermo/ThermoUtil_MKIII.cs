// Stand-in for the Thermo raw-file reader wrapper (ThermoUtility.ThermoUtil_MKIII), whose vendor
// library no registry serves. It reads a *.raw file in the plain text format of
// stubs/RawText/RawTextFile.cs (see the README). Scan numbers count from 1.
using System;
using CustomDataStructures;
using RawText;

namespace ThermoUtility
{
    public class ThermoUtil_MKIII
    {
        private readonly RawTextFile file;

        public ThermoUtil_MKIII(string rawFilePath)
        {
            file = new RawTextFile(rawFilePath);
        }

        public void close()
        {
        }

        public int getNumberOfScans()
        {
            return file.Scans.Count;
        }

        public int getMSOrderForScanNumber(int scanNumber)
        {
            return file.Scans[scanNumber - 1].MSOrder;
        }

        public double[,] getScan(int scanNumber)
        {
            return file.getPeaks(scanNumber - 1);
        }

        /// <summary>
        /// In minutes.
        /// </summary>
        public double getRTFromScanNumber(int scanNumber)
        {
            return file.Scans[scanNumber - 1].RT;
        }

        /// <summary>
        /// The isolation window of the scan ([0, 0] low, [1, 0] high); msOrder is the scan's own
        /// MS order.
        /// </summary>
        public double[,] getWindowSizesForScanNumber(int scanNumber, int msOrder)
        {
            return file.getWindow(scanNumber - 1);
        }

        public string getInstName()
        {
            return file.Instrument;
        }

        public string getInstSerialNumber()
        {
            return file.SerialNumber;
        }

        public DateTime getRunDate()
        {
            return file.RunDate;
        }

        public bool IsCentroidScan(int scanNumber)
        {
            return file.Scans[scanNumber - 1].Centroid;
        }

        /// <summary>
        /// The analyzer named in the file, for every scan.
        /// </summary>
        public MassAnalyzerType getMassAnalyzerType(int scanNumber)
        {
            return (MassAnalyzerType)Enum.Parse(typeof(MassAnalyzerType), file.Analyzer, true);
        }

        public bool IsShotgun()
        {
            return file.isMode("DDA");
        }

        public bool isMRM()
        {
            return file.isMode("MRM");
        }
    }
}
