/*
 * Turns one MS2 scan into mass-hashed, ranked fragment features for later matching. After
 * construction, threatExecute runs the pipeline: peak picking on the scan, grouping peaks into
 * isotope features, and adding single-peak candidates for leftover peaks. It then removes features
 * already explained by ions matched in a first search pass and ranks what remains into
 * featureDictionary. featureDictionary stays null until that call, so readers of it and
 * ClearFeatureDictionaryAndFirstPassMatches must come after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BGSRawAPI;
using SearchEngine_TransferObjects;
using ProteomicsTools;
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.MSAlgorithms.PeakDefinitions;
using ProteomicsTools.TransferObjects.BasicObjects;
using SearchEngineProcessLayer.Searching;

namespace SearchEngineProcessLayer.RawFileAccess
{
    public class ProcessedScanEvent
    {
        /// <summary>
        /// Tolerances for the peak detector and the feature detector; as static fields they are
        /// shared by every instance.
        /// </summary>
        private static double ppmPeakPicking = 40;
        private static double ppmFeatureDetection = 20;
        public ScanEvent scan;
        public Dictionary<int, List<RankedMSFeature>> featureDictionary;
        public int featuresFound;
        /// <summary>
        /// Held by reference, so clearing it in ClearFeatureDictionaryAndFirstPassMatches also
        /// empties the list the caller passed in.
        /// </summary>
        private List<PSMObject> firstPassMatches;
        public int MS2FileNumber;
        public int scanIndex;
        public int originalScanIndex;

        public ProcessedScanEvent(ScanEvent scan, int MS2FileNumber, int scanIndex, int originalScanIndex, List<PSMObject> firstPassMatches)
        {
            this.scan = scan;
            this.MS2FileNumber = MS2FileNumber;
            this.scanIndex = scanIndex;
            this.originalScanIndex = originalScanIndex;
            this.firstPassMatches = firstPassMatches;
        }

        public override string ToString()
        {
            return "MS2 search: " + MS2FileNumber + "; scan index: " + scanIndex + "; original scan index: " + originalScanIndex;
        }

        private int determineMaxIsotopesFragmented(PrecursorSelection precursorSelection)
        {
            double precIsolationWindowMin = precursorSelection.PrecursorMZ;
            double precIsolationWindowMax = precursorSelection.EndMZ;
            ushort precursorCharge = precursorSelection.PrecursorCharge;

            // Isolation width is EndMZ minus PrecursorMZ; isotopes sit about 1/charge apart, so
            // width times charge estimates how many fit. Example: charge 3, width 1.5 gives 4; the
            // result is never below 2.
            int maxIsotopesFragmented = Math.Max(2, (int)Math.Round(precursorCharge * (precIsolationWindowMax - precIsolationWindowMin), 0));
            return maxIsotopesFragmented;
        }


        /// <summary>
        /// Entry point for running detection on a given instance; the scan's own centroid flag
        /// picks which peak detector is used.
        /// </summary>
        public static void threatExecute(ProcessedScanEvent scanEvent)
        {
            scanEvent.doFeatureDetection(scanEvent.scan.IsCentroid);
        }
        /// <summary>
        /// Only the first precursor selection of the scan supplies the charge and the isolation
        /// width. Matched first-pass ions are removed before ranking, so the ranker sees only the
        /// remaining features.
        /// </summary>
        private void doFeatureDetection(bool isCentroidedMS2)
        {
            Dictionary<int, List<MSFeature>> features = detectFeatures(scan.Scan, scan.PrecusorSelection[0].PrecursorCharge, determineMaxIsotopesFragmented(scan.PrecusorSelection[0]), isCentroidedMS2, out featuresFound);
            features = processFeatures(features);

            // A repeated call replaces any earlier ranked result.
            featureDictionary = new MS2FeatureRanking(100).getRankedFeatures(features);
        }

        /// <summary>
        /// Changes the passed dictionary in place and returns that same object. Each matched ion's
        /// mass is hashed with the same MassToHash used to build the dictionary, so only features
        /// in that one bucket are compared with the ion.
        /// </summary>
        protected Dictionary<int, List<MSFeature>> processFeatures(Dictionary<int, List<MSFeature>> features)
        {
            foreach (PSMObject psm in firstPassMatches)
            {
                foreach (SlimFragmentIon frgIon in psm.matchedIons)
                {
                    int keyForFeatures = MSFeatureDetector.MassToHash(MSUtil.getMass(frgIon.MeasuredMZ, (ushort)frgIon.Charge));
                    List<MSFeature> featuresFetched = new List<MSFeature>();
                    if (features.TryGetValue(keyForFeatures, out featuresFetched))
                    {
                        // A feature counts as already matched when its m/z is within 0.0001 of the
                        // ion's measured m/z; one ion can remove several features.
                        featuresFetched.RemoveAll(feature => Math.Abs(feature.MZ - frgIon.MeasuredMZ) < 0.0001);
                        if (featuresFetched.Count == 0)
                        {
                            // Empty buckets are dropped, so no key is left holding an empty list.
                            features.Remove(keyForFeatures);
                        }
                        else
                        {
                            features[keyForFeatures] = featuresFetched;
                        }
                    }
                }
            }
            return features;

        } 

        private Dictionary<int, List<MSFeature>> detectFeatures(float[,] scan, int precursorCharge, int maxIsotopesFragmented, bool isCentroidedMS2, out int featuresFound)
        {
            // Centroided scans get the centroided detector and profile scans get the base
            // detector; both use the same tolerance and arguments.
            FloatMSPeakDetector peakDetectorCentroided = isCentroidedMS2
                ? new FloatCentroidedMSPeakDetector(ppmPeakPicking, 2, (APeakDefinition)null)
                : new FloatMSPeakDetector(ppmPeakPicking, 2, (APeakDefinition)null);

            DDAMS2FeatureDetector featureDetector = new DDAMS2FeatureDetector(ppmFeatureDetection);
            List<MSPeak> peaksCentroided = new List<MSPeak>();

            peaksCentroided = peakDetectorCentroided.detect(scan);
            List<MSFeature> featuresDetected = featureDetector.detectFeatures(peaksCentroided, 4, maxIsotopesFragmented);

            // Features charged above the precursor are discarded; for a 2+ precursor, a 3+ feature
            // is dropped.
            featuresDetected = featuresDetected.Where(f => f.Charge <= precursorCharge).ToList();

            // Each peak still carrying a negative IsotopeIndex with apex above 250 m/z is copied
            // into two one-peak features, one at charge 1 and one at charge 2. Each copy gets
            // IsotopeIndex 0, and the original peak object is left unchanged.
            foreach (MSPeak peak in peaksCentroided)
            {
                if (peak.IsotopeIndex < 0 && peak.ApexMZ > 250)
                {
                    for (ushort charge = 1; charge <= 2; charge++)
                    {
                        MSPeak peakMonoisotopic = new MSPeak(peak.StartMz, peak.EndMz, peak.Intensity, peak.ApexIndex, peak.ApexMZ);
                        peakMonoisotopic.IsotopeIndex = 0;
                        List<MSPeak> isotopicPeaks = new List<MSPeak>();
                        isotopicPeaks.Add(peakMonoisotopic);
                        featuresDetected.Add(new MSFeature(isotopicPeaks, charge));
                    }
                }
            }
            // The count includes these added single-peak features, so each qualifying leftover
            // peak adds 2.
            featuresFound = featuresDetected.Count;
            // Features are grouped under MassToHash of their mass, and features with the same key
            // share one list.
            Dictionary<int, List<MSFeature>> features = new Dictionary<int, List<MSFeature>>();
            foreach (MSFeature feature in featuresDetected)
            {
                int key = MSFeatureDetector.MassToHash(feature.Mass);
                if (!features.ContainsKey(key))
                {
                    features[key] = new List<MSFeature>();
                }
                features[key].Add(feature);
            }
            return features;
        }

        /// <summary>
        /// Throws if feature detection has not run yet, since featureDictionary is only assigned
        /// there.
        /// </summary>
        public void ClearFeatureDictionaryAndFirstPassMatches()
        {
            featureDictionary.Clear();
            firstPassMatches.Clear();
        }
    }
}
