using System.Collections.Generic;

namespace ProteomicsTools.MSAlgorithms
{
    /// <summary>
    /// Peak detection on centroided scans, with the settings of a profile detector: each point
    /// above the cutoff is a peak.
    /// </summary>
    public class DoubleCentroidedMSPeakDetector : DoubleMSPeakDetector
    {
        public DoubleCentroidedMSPeakDetector(DoubleMSPeakDetector detector)
            : base(detector.peakToleranceRegression, detector.cutoffThreshold, detector.peakDefinition)
        {
        }

        public override List<MSPeak> detect(double[,] scan, double startMZ, double endMZ)
        {
            return detectCentroids(scan, startMZ, endMZ);
        }
    }
}
