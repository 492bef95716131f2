/*
 * Lets scans held as float arrays use the double-based peak detection: the scan is copied into a
 * double array of the same shape and searched over its whole m/z range, and the constructors pass
 * the tolerance, cutoff and peak definition straight to the base.
 */
using System.Collections.Generic;
using PelbeRex.Stats;
using ProteomicsTools.MSAlgorithms.PeakDefinitions;

namespace ProteomicsTools.MSAlgorithms
{
    /// <summary>
    /// The profile peak detection for scans held as floats.
    /// </summary>
    public class FloatMSPeakDetector : DoubleMSPeakDetector
    {
        public FloatMSPeakDetector(LinearRegression peakToleranceRegression, double cutoffThreshold, APeakDefinition peakDefinition)
            : base(peakToleranceRegression, cutoffThreshold, peakDefinition)
        {
        }

        public FloatMSPeakDetector(double ppm, double cutoffThreshold, APeakDefinition peakDefinition)
            : base(ppm, cutoffThreshold, peakDefinition)
        {
        }

        public List<MSPeak> detect(float[,] scan)
        {
            double[,] values = new double[scan.GetLength(0), scan.GetLength(1)];
            for (int row = 0; row < scan.GetLength(0); row++)
            {
                for (int i = 0; i < scan.GetLength(1); i++)
                {
                    // Each float widens to a double exactly.
                    values[row, i] = scan[row, i];
                }
            }
            // This reaches the virtual ranged detect, so a subclass override such as the
            // centroided detector's applies here too.
            return detect(values);
        }
    }
}
