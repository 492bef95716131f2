using System.Collections.Generic;
using PelbeRex.Stats;
using ProteomicsTools.MSAlgorithms.PeakDefinitions;

namespace ProteomicsTools.MSAlgorithms
{
    /// <summary>
    /// Finds the peaks of a profile scan (row 0 m/z, row 1 intensity, ascending m/z). A peak runs
    /// over rising points to its top and over falling points after it; points at or below the
    /// cutoff intensity, and a step in m/z wider than the peak tolerance at that m/z, end a peak.
    /// The peak definition places the top; without one the top is the highest point.
    /// </summary>
    public class DoubleMSPeakDetector
    {
        /// <summary>
        /// The intensity at or below which a point is taken as baseline.
        /// </summary>
        public const double cutoffStandardValue = 2;

        /// <summary>
        /// The widest m/z step within one peak as a function of m/z.
        /// </summary>
        public readonly LinearRegression peakToleranceRegression;
        public readonly double cutoffThreshold;
        public readonly APeakDefinition peakDefinition;

        public DoubleMSPeakDetector(LinearRegression peakToleranceRegression, double cutoffThreshold, APeakDefinition peakDefinition)
        {
            this.peakToleranceRegression = peakToleranceRegression;
            this.cutoffThreshold = cutoffThreshold;
            this.peakDefinition = peakDefinition;
        }

        /// <summary>
        /// With a peak tolerance of ppm parts per million of the m/z.
        /// </summary>
        public DoubleMSPeakDetector(double ppm, double cutoffThreshold, APeakDefinition peakDefinition = null)
            : this(new LinearRegression(ppm / 1e6, 0), cutoffThreshold, peakDefinition)
        {
        }

        public List<MSPeak> detect(double[,] scan)
        {
            return detect(scan, double.MinValue, double.MaxValue);
        }

        /// <summary>
        /// The peaks made of points from startMZ to endMZ, in m/z order.
        /// </summary>
        public virtual List<MSPeak> detect(double[,] scan, double startMZ, double endMZ)
        {
            List<MSPeak> peaks = new List<MSPeak>();
            int n = scan.GetLength(1);
            int i = 0;
            while (i < n && scan[0, i] < startMZ)
            {
                i++;
            }
            for (; i < n && scan[0, i] <= endMZ; i++)
            {
                if (scan[1, i] <= cutoffThreshold)
                {
                    continue;
                }
                int first = i;
                while (continues(scan, i, endMZ) && scan[1, i + 1] >= scan[1, i])
                {
                    i++;
                }
                int apex = i;
                while (continues(scan, i, endMZ) && scan[1, i + 1] < scan[1, i])
                {
                    i++;
                }
                double apexMZ = peakDefinition == null ? scan[0, apex] : peakDefinition.getApexMZ(scan, first, apex, i);
                peaks.Add(new MSPeak((float)scan[0, first], (float)scan[0, i], (float)scan[1, apex], apex, (float)apexMZ));
            }
            return peaks;
        }

        /// <summary>
        /// Whether the point after i belongs to the same peak as point i.
        /// </summary>
        private bool continues(double[,] scan, int i, double endMZ)
        {
            return i + 1 < scan.GetLength(1) && scan[0, i + 1] <= endMZ && scan[1, i + 1] > cutoffThreshold
                && scan[0, i + 1] - scan[0, i] <= peakToleranceRegression.predict(scan[0, i]);
        }

        /// <summary>
        /// Every point of a centroided scan from startMZ to endMZ above the cutoff is a peak.
        /// </summary>
        protected List<MSPeak> detectCentroids(double[,] scan, double startMZ, double endMZ)
        {
            List<MSPeak> peaks = new List<MSPeak>();
            for (int i = 0; i < scan.GetLength(1); i++)
            {
                if (scan[0, i] >= startMZ && scan[0, i] <= endMZ && scan[1, i] > cutoffThreshold)
                {
                    float mz = (float)scan[0, i];
                    peaks.Add(new MSPeak(mz, mz, (float)scan[1, i], i, mz));
                }
            }
            return peaks;
        }
    }
}
