using System.Collections.Generic;
using System.Linq;
using PelbeRex.Stats;
using ProteomicsTools.MSAlgorithms.PeakDefinitions;

namespace ProteomicsTools.MSAlgorithms
{
    /// <summary>
    /// Finds the precursor ions of a data-dependent fragment scan in the survey scan before it:
    /// the isotope envelopes (charge 1 to 6) of which at least one peak lies in the isolation
    /// window. The score of a feature is the intensity of its peaks inside the window.
    /// </summary>
    public class DDAMS1FeatureDetector : MSFeatureDetector
    {
        private const int MAX_CHARGE = 6;
        private const int MAX_ISOTOPES = 8;

        /// <summary>
        /// Peaks are picked this far (m/z) around the window, so that envelopes reaching into it
        /// are seen whole.
        /// </summary>
        private const double ENVELOPE_MARGIN = 4;

        private readonly DoubleMSPeakDetector peakDetector;

        public DDAMS1FeatureDetector(LinearRegression peakToleranceRegression, APeakDefinition peakDefinition)
        {
            peakDetector = new DoubleMSPeakDetector(peakToleranceRegression, DoubleMSPeakDetector.cutoffStandardValue, peakDefinition);
        }

        /// <summary>
        /// The features of the survey scan for the isolation window from startMZ to endMZ,
        /// isotopes matching within ppmTolerance.
        /// </summary>
        public List<MSFeature> detectFeatures(double[,] scan, double startMZ, double endMZ, double ppmTolerance)
        {
            List<MSPeak> peaks = peakDetector.detect(scan, startMZ - ENVELOPE_MARGIN, endMZ + ENVELOPE_MARGIN);
            List<MSFeature> features = new List<MSFeature>();
            foreach (MSFeature feature in findEnvelopes(peaks, ppmTolerance, MAX_CHARGE, MAX_ISOTOPES))
            {
                feature.Score = feature.Isotopes.Where(p => p.ApexMZ >= startMZ && p.ApexMZ <= endMZ).Sum(p => (double)p.Intensity);
                if (feature.Score > 0)
                {
                    features.Add(feature);
                }
            }
            return features;
        }
    }
}
