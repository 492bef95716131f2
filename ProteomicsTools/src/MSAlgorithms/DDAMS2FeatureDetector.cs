using System.Collections.Generic;

namespace ProteomicsTools.MSAlgorithms
{
    /// <summary>
    /// Finds the isotope envelopes of the fragment ions among the peaks of a fragment scan.
    /// </summary>
    public class DDAMS2FeatureDetector : MSFeatureDetector
    {
        private readonly double ppm;

        public DDAMS2FeatureDetector(double ppm)
        {
            this.ppm = ppm;
        }

        /// <summary>
        /// The envelopes of charge 1 to maxCharge with at most maxIsotopes peaks. The peaks taken
        /// into an envelope get their isotope index; the others keep -1.
        /// </summary>
        public List<MSFeature> detectFeatures(List<MSPeak> peaks, int maxCharge, int maxIsotopes)
        {
            return findEnvelopes(peaks, ppm, maxCharge, maxIsotopes);
        }
    }
}
