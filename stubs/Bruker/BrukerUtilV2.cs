// Stand-in for the Bruker reader wrapper (BrukerUtility.BrukerUtilV2), whose vendor library no
// registry serves. It reads the file analysis.txt inside a .d folder, in the plain text format of
// stubs/RawText/RawTextFile.cs (see the README). Spectra count from 0.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RawText;

namespace BrukerUtility
{
    public class BrukerUtilV2
    {
        public const string INSTRUMENT_NAME = RawTextFile.INSTRUMENT_NAME;
        public const string INSTRUMENT_SN = RawTextFile.INSTRUMENT_SN;
        public const string RUN_DATE = RawTextFile.RUN_DATE;

        public enum SPECTRUM_TYPE
        {
            PROFILE,
            CENTROID
        }

        private readonly RawTextFile file;

        public BrukerUtilV2(string analysisFolder)
        {
            file = new RawTextFile(Path.Combine(analysisFolder, "analysis.txt"));
        }

        public int getNumberOfSpectra()
        {
            return file.Scans.Count;
        }

        public int getMSOrderForScanNumber(int index)
        {
            return file.Scans[index].MSOrder;
        }

        public double[,] getSpectrum(int index)
        {
            return file.getPeaks(index);
        }

        public double getRTFromScanNumber(int index)
        {
            return file.Scans[index].RT;
        }

        public double getGradientLength()
        {
            return file.Scans.Last().RT - file.Scans.First().RT;
        }

        public double[,] getPrecursorMassRange(int index)
        {
            return file.getWindow(index);
        }

        public bool IsCentroidScan(int index)
        {
            return file.Scans[index].Centroid;
        }

        public Dictionary<string, string> readMeta()
        {
            return file.readMeta();
        }

        /// <summary>
        /// The median peak intensity of the profile, or of the centroided, spectra.
        /// </summary>
        public double EstimateCutoff(SPECTRUM_TYPE type)
        {
            return file.estimateCutoff(scan => scan.Centroid == (type == SPECTRUM_TYPE.CENTROID));
        }

        public void close()
        {
        }
    }
}
