/*
 * Ranks MS2 features by intensity within fixed-width mass windows. Features from every spectrum
 * are pooled by floor(mass / thWidth), and each window is sorted by monoisotopic intensity,
 * highest first. Ranks start at 1 in each window. The ranked features are then regrouped under a
 * key computed by MSFeatureDetector.MassToHash, and the input's spectrum keys are not kept.
 */
using System.Collections.Generic;
using System.Linq;
using ProteomicsTools.MSAlgorithms;

namespace SearchEngineProcessLayer.Searching
{
    public class MS2FeatureRanking
    {
        /// <summary>
        /// The constructor always overwrites this initial value.
        /// </summary>
        private double thWidth = 100;

        public MS2FeatureRanking(double thWidth = 100)
        {
            this.thWidth = thWidth;
        }

        public Dictionary<int, List<RankedMSFeature>> getRankedFeatures(Dictionary<int, List<MSFeature>> features)
        {
            int fCount = 0;
            // fCount ends as the total number of pooled features; it is not returned.
            var th100Map = build100ThMap(features, ref fCount);
            return rankFeatures(th100Map);
        }

        private Dictionary<int, List<MSFeature>> build100ThMap(Dictionary<int, List<MSFeature>> features, ref int fCount)
        {
            Dictionary<int, List<MSFeature>> th100Map = new Dictionary<int, List<MSFeature>>();
            int thousandDaSlot;
            foreach (var spectrumFeatures in features)
            {
                foreach (var singleFeature in spectrumFeatures.Value)
                {
                    // With a width of 100, mass 1234.5 falls into slot 12, covering 1200 up to
                    // 1300.
                    thousandDaSlot = (int)(singleFeature.Mass / thWidth);
                    if (!th100Map.ContainsKey(thousandDaSlot))
                    {
                        th100Map[thousandDaSlot] = new List<MSFeature>();
                    }
                    th100Map[thousandDaSlot].Add(singleFeature);
                    ++fCount;
                }
            }
            foreach (var featuresPer100 in th100Map)
            {
                // OrderByDescending is stable, so features with equal intensity keep their
                // insertion order.
                var orderByInt = featuresPer100.Value.OrderByDescending(x => x.MonoIsotopic.Intensity).ToList();
                // Replacing the contents in place avoids writing to the dictionary while it is
                // being enumerated.
                featuresPer100.Value.Clear();
                featuresPer100.Value.AddRange(orderByInt);
            }
            return th100Map;
        }

        /// <summary>
        /// A list under one hash key can hold features from different windows if MassToHash maps
        /// them together. Each feature keeps the rank from its own window.
        /// </summary>
        private Dictionary<int, List<RankedMSFeature>> rankFeatures(Dictionary<int, List<MSFeature>> th100Map)
        {
            var rankedFeatures = new Dictionary<int, List<RankedMSFeature>>();
            int rank;
            int hashfromMass;
            foreach (var featuresPer100 in th100Map)
            {
                rank = 1;
                foreach (var singleFeature in featuresPer100.Value)
                {
                    hashfromMass = MSFeatureDetector.MassToHash(singleFeature.Mass);
                    if (!rankedFeatures.ContainsKey(hashfromMass))
                    {
                        rankedFeatures[hashfromMass] = new List<RankedMSFeature>();
                    }
                    // Post-increment gives the most intense feature in each window rank 1.
                    rankedFeatures[hashfromMass].Add(new RankedMSFeature(singleFeature, rank++));
                }
            }
            return rankedFeatures;
        }
    }

    /// <summary>
    /// Pairs a feature with its intensity rank inside its mass window. Mass, MZ and Charge read
    /// through to the feature.
    /// </summary>
    public class RankedMSFeature
    {
        public readonly MSFeature Feature;
        public readonly int Rank;

        public RankedMSFeature(MSFeature feature, int rank)
        {
            this.Feature = feature;
            this.Rank = rank;
        }

        public double Mass
        {
            get
            {
                return Feature.Mass;
            }
        }
        public double MZ
        {
            get
            {
                return Feature.MZ;
            }
        }
        public ushort Charge
        {
            get
            {
                return Feature.Charge;
            }
        }
    }
}
