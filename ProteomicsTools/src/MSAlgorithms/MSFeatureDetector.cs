using System;
using System.Collections.Generic;
using System.Linq;

namespace ProteomicsTools.MSAlgorithms
{
    /// <summary>
    /// Groups peaks into isotope envelopes. Peaks are taken in m/z order, so an envelope starts at
    /// its monoisotopic peak; of the charges tried the one whose envelope holds the most peaks
    /// wins, the higher charge on a tie. An envelope needs two peaks; it ends at the first missing
    /// isotope or where the intensity rises again after falling.
    /// </summary>
    public abstract class MSFeatureDetector
    {
        /// <summary>
        /// The distance between neighbouring isotopes of a singly charged ion (13C - 12C).
        /// </summary>
        public const double ISOTOPE_SPACING = 1.0033548378;

        /// <summary>
        /// The bucket of a neutral mass, one per dalton; a mass within one dalton of another lies
        /// in its bucket or a neighbouring one.
        /// </summary>
        public static int MassToHash(double mass)
        {
            return (int)mass;
        }

        /// <summary>
        /// The envelopes of the peaks, the peaks matching within ppm parts per million. Each peak
        /// of an envelope gets its isotope index; the feature score is the summed intensity.
        /// </summary>
        protected static List<MSFeature> findEnvelopes(List<MSPeak> peaks, double ppm, int maxCharge, int maxIsotopes)
        {
            List<MSPeak> sorted = peaks.OrderBy(p => p.ApexMZ).ToList();
            bool[] used = new bool[sorted.Count];
            List<MSFeature> features = new List<MSFeature>();
            for (int i = 0; i < sorted.Count; i++)
            {
                if (used[i])
                {
                    continue;
                }
                List<int> best = null;
                ushort bestCharge = 0;
                for (ushort charge = (ushort)maxCharge; charge >= 1; charge--)
                {
                    List<int> envelope = followEnvelope(sorted, used, i, charge, ppm, maxIsotopes);
                    if (envelope.Count >= 2 && (best == null || envelope.Count > best.Count))
                    {
                        best = envelope;
                        bestCharge = charge;
                    }
                }
                if (best == null)
                {
                    continue;
                }
                List<MSPeak> isotopes = new List<MSPeak>();
                foreach (int index in best)
                {
                    used[index] = true;
                    sorted[index].IsotopeIndex = isotopes.Count;
                    isotopes.Add(sorted[index]);
                }
                features.Add(new MSFeature(isotopes, bestCharge) { Score = isotopes.Sum(p => (double)p.Intensity) });
            }
            return features;
        }

        private static List<int> followEnvelope(List<MSPeak> sorted, bool[] used, int start, int charge, double ppm, int maxIsotopes)
        {
            List<int> envelope = new List<int> { start };
            bool falling = false;
            for (int k = 1; k < maxIsotopes; k++)
            {
                double expected = sorted[start].ApexMZ + k * ISOTOPE_SPACING / charge;
                double tolerance = expected * ppm / 1e6;
                int last = envelope[envelope.Count - 1];
                int found = -1;
                for (int j = last + 1; j < sorted.Count && sorted[j].ApexMZ <= expected + tolerance; j++)
                {
                    if (!used[j] && Math.Abs(sorted[j].ApexMZ - expected) <= tolerance
                        && (found < 0 || sorted[j].Intensity > sorted[found].Intensity))
                    {
                        found = j;
                    }
                }
                if (found < 0 || (falling && sorted[found].Intensity > sorted[last].Intensity))
                {
                    break;
                }
                falling = sorted[found].Intensity < sorted[last].Intensity;
                envelope.Add(found);
            }
            return envelope;
        }
    }
}
