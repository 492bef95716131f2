using System.Collections.Generic;
using ProteomicsTools.MSAlgorithms.PeakDefinitions;

namespace ProteomicsTools.MSAlgorithms
{
    /// <summary>
    /// Peak detection on centroided scans held as floats: each point above the cutoff is a peak.
    /// </summary>
    public class FloatCentroidedMSPeakDetector : FloatMSPeakDetector
    {
        public FloatCentroidedMSPeakDetector(double ppm, double cutoffThreshold, APeakDefinition peakDefinition)
            : base(ppm, cutoffThreshold, peakDefinition)
        {
        }

        public override List<MSPeak> detect(double[,] scan, double startMZ, double endMZ)
        {
            return detectCentroids(scan, startMZ, endMZ);
        }
    }
}
