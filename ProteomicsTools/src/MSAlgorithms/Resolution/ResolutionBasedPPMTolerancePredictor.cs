using System;
using System.Collections.Generic;
using System.Linq;
using PelbeRex.Stats;

namespace ProteomicsTools.MSAlgorithms.Resolution
{
    /// <summary>
    /// Predicts the m/z tolerance of a peak from the resolution the instrument reached: the widths
    /// at half height of the highest profile peaks of the scans added are fitted as a power of the
    /// m/z (constant for time of flight, growing with the square root for orbitraps), and half the
    /// width is the tolerance. Centroided scans have no widths; until widths are trained the
    /// tolerance is the default.
    /// </summary>
    public class ResolutionBasedPPMTolerancePredictor
    {
        public const double DEFAULT_PPM_TOLERANCE = 20;
        private const int PEAKS_PER_SCAN = 20;
        private const int MIN_WIDTHS = 10;

        /// <summary>
        /// Profile points lie closer than this (ppm); a wider step leaves the peak.
        /// </summary>
        private const double MAX_STEP_PPM = 100;

        private readonly List<double> logMZ = new List<double>();
        private readonly List<double> logWidthPPM = new List<double>();
        private LinearRegression model;

        /// <summary>
        /// Measures the widths of the highest peaks of a scan (row 0 m/z, row 1 intensity).
        /// </summary>
        public void addScan(float[,] scan)
        {
            int n = scan.GetLength(1);
            IEnumerable<int> tops = Enumerable.Range(1, Math.Max(0, n - 2))
                .Where(i => scan[1, i] > scan[1, i - 1] && scan[1, i] >= scan[1, i + 1])
                .OrderByDescending(i => scan[1, i]).Take(PEAKS_PER_SCAN);
            foreach (int top in tops)
            {
                double left = halfHeightMZ(scan, top, -1), right = halfHeightMZ(scan, top, 1);
                if (!double.IsNaN(left) && !double.IsNaN(right))
                {
                    logMZ.Add(Math.Log(scan[0, top]));
                    logWidthPPM.Add(Math.Log((right - left) / scan[0, top] * 1e6));
                }
            }
        }

        /// <summary>
        /// The m/z where the peak falls to half the height of its top, walking from the top in
        /// the given direction; NaN when the peak does not fall that far on close points.
        /// </summary>
        private static double halfHeightMZ(float[,] scan, int top, int direction)
        {
            double half = scan[1, top] / 2.0;
            for (int i = top, j = top + direction; j >= 0 && j < scan.GetLength(1); i = j, j += direction)
            {
                if (Math.Abs(scan[0, j] - scan[0, i]) / scan[0, i] * 1e6 > MAX_STEP_PPM || scan[1, j] > scan[1, i])
                {
                    return double.NaN;
                }
                if (scan[1, j] < half)
                {
                    return scan[0, j] + (half - scan[1, j]) / (scan[1, i] - scan[1, j]) * (scan[0, i] - scan[0, j]);
                }
            }
            return double.NaN;
        }

        /// <summary>
        /// Fits the widths measured so far.
        /// </summary>
        public void train()
        {
            model = logMZ.Count >= MIN_WIDTHS && logMZ.Distinct().Count() > 1
                ? new LinearRegression(logMZ.ToArray(), logWidthPPM.ToArray())
                : null;
        }

        public double getPPMTolerance(double mz)
        {
            return model == null ? DEFAULT_PPM_TOLERANCE : Math.Exp(model.predict(Math.Log(mz))) / 2;
        }
    }
}
