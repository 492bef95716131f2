using System.Collections.Generic;
using BGSRawAPI;

namespace TELVOTRORawAPI
{
    /// <summary>
    /// One scan of a .bgms file: its peaks (row 0 m/z, row 1 intensity) held as floats, retention
    /// time in minutes, MS level, centroid flag and precursor selections. BGSRawAPI.ScanEvent, the
    /// type the writer and readers take, derives from it, so a comparer of these scans orders
    /// those too.
    /// </summary>
    public class ScanEvent
    {
        public ScanEvent(double[,] scan, double rt, MSLevel msLevel, bool isCentroid, PrecursorSelection[] precursorSelection)
        {
            Scan = ConvertToFloatScan(scan);
            RT = rt;
            MSLevel = msLevel;
            IsCentroid = isCentroid;
            PrecusorSelection = precursorSelection;
        }

        /// <summary>
        /// Null once a writer has put the peaks on disk.
        /// </summary>
        public float[,] Scan { get; internal set; }

        public double RT { get; private set; }

        public MSLevel MSLevel { get; private set; }

        public bool IsCentroid { get; private set; }

        public PrecursorSelection[] PrecusorSelection { get; private set; }

        /// <summary>
        /// The points of the scan above the cutoff intensity; the baseline points at or below it
        /// are dropped.
        /// </summary>
        public static double[,] CutoffBaseLine(double[,] scan, double cutoff)
        {
            if (scan == null)
            {
                return null;
            }
            List<int> kept = new List<int>();
            for (int i = 0; i < scan.GetLength(1); i++)
            {
                if (scan[1, i] > cutoff)
                {
                    kept.Add(i);
                }
            }
            double[,] result = new double[2, kept.Count];
            for (int i = 0; i < kept.Count; i++)
            {
                result[0, i] = scan[0, kept[i]];
                result[1, i] = scan[1, kept[i]];
            }
            return result;
        }

        public static float[,] ConvertToFloatScan(double[,] scan)
        {
            float[,] result = new float[scan.GetLength(0), scan.GetLength(1)];
            for (int row = 0; row < scan.GetLength(0); row++)
            {
                for (int i = 0; i < scan.GetLength(1); i++)
                {
                    result[row, i] = (float)scan[row, i];
                }
            }
            return result;
        }
    }
}
