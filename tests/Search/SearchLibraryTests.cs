/*
 * Tests single steps of the search library on inputs built in memory: survey-scan features with a
 * tolerance taken from peak resolution, fragment-scan isotope marking, a bgms file written and
 * read back, scoring a scan against a peptide's c and z ions, mass recalibration, and protein
 * grouping. The helpers profileScan, envelope, fragmentScan and calibrationPoints make the inputs,
 * and each test checks results against the numbers it built. xUnit makes a new instance per test,
 * so each test gets its own temp folder from the constructor, removed again in Dispose; only the
 * bgms test writes into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BGSRawAPI;
using CustomDataStructures;
using EnvironmentVariables;
using FragLib.Fragments;
using FragLib.TransferObjects;
using IDPickerTry1;
using MassRecalibrationLibrary;
using PelbeRex.Stats;
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.MSAlgorithms.PeakDefinitions;
using ProteomicsTools.MSAlgorithms.Resolution;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.Interfaces;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.RawFileAccess;
using SearchEngineProcessLayer.Scoring;
using Xunit;

namespace Tests.Search
{
    public class SearchLibraryTests : IDisposable
    {
        /// <summary>
        /// Same values as RawFileGenerator's constants, so m/z computed here match the fragment m/z
        /// it returns.
        /// </summary>
        private const double PROTON = 1.007276466812, ISOTOPE = 1.0033548378;

        private readonly string folder = Path.Combine(Path.GetTempPath(), "SearchLibraryTests_" + Guid.NewGuid().ToString("N"));

        public SearchLibraryTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Recursive, so files a test leaves behind, such as a second reader's, go with the
            // folder.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Profile points every 0.002 m/z of Gaussian peaks (m/z, height) of resolution 50 000.
        /// </summary>
        private static double[,] profileScan(params double[][] peaks)
        {
            // Keyed on m/z so overlapping peaks add up on shared points and come out in ascending
            // m/z.
            SortedDictionary<double, double> points = new SortedDictionary<double, double>();
            foreach (double[] peak in peaks)
            {
                // The peak's full width at half height is m/z / 50000, and that width is 2.3548
                // sigma; at 700 m/z sigma is about 0.00595, so the ±4 sigma loop spans about 24
                // points.
                double sigma = peak[0] / 50000 / 2.3548;
                // Rounding every step to 3 decimals keeps all peaks on one 0.002 grid, so sums
                // land on the same key instead of on near-duplicates from floating drift.
                for (double mz = Math.Round(peak[0] - 4 * sigma, 3); mz <= peak[0] + 4 * sigma; mz = Math.Round(mz + 0.002, 3))
                {
                    double intensity;
                    points.TryGetValue(mz, out intensity);
                    points[mz] = intensity + peak[1] * Math.Exp(-(mz - peak[0]) * (mz - peak[0]) / (2 * sigma * sigma));
                }
            }
            // Row 0 holds m/z and row 1 intensity, both in ascending m/z order.
            double[,] scan = new double[2, points.Count];
            int i = 0;
            foreach (KeyValuePair<double, double> point in points)
            {
                scan[0, i] = point.Key;
                scan[1, i++] = point.Value;
            }
            return scan;
        }

        private static double[][] envelope(double mass, int charge, params double[] heights)
        {
            // Isotope k of a charge-z envelope lies k·ISOTOPE/z above the monoisotopic m/z; mass
            // 1398.6923 at charge 2 gives 700.3534, 700.8551, 701.3568 and 701.8585.
            return heights.Select((height, k) => new[] { mass / charge + PROTON + k * ISOTOPE / charge, height }).ToArray();
        }

        [Fact]
        public void SurveyScanEnvelopesInTheWindowGiveMonoisotopicMassAndCharge()
        {
            // Two precursors in the window 699.8-701.8, an envelope below it and a lone peak.
            double massA = 1398.6923, massB = 2098.7782;
            // Precursor B (charge 3) starts at 700.6000 and steps by 0.3345; the third envelope
            // starts at 697.0073, below the window.
            double[,] scan = profileScan(envelope(massA, 2, 1e6, 7.5e5, 3.5e5, 1.2e5)
                .Concat(envelope(massB, 3, 4e5, 4.4e5, 2.6e5, 1e5))
                .Concat(envelope(1392.0, 2, 2e6, 1.5e6, 7e5))
                .Concat(new[] { new[] { 700.70, 3e5 } }).ToArray());

            // The tolerance comes from the resolution of the survey scans, half the peak width.
            ResolutionBasedPPMTolerancePredictor predictor = new ResolutionBasedPPMTolerancePredictor();
            predictor.addScan(ScanEvent.ConvertToFloatScan(scan));
            predictor.train();
            double ppm = predictor.getPPMTolerance(700.8);
            // At resolution 50 000 the peak width is 20 ppm of m/z, so half of it is about 10 ppm.
            Assert.InRange(ppm, 8.5, 11.5);

            DDAMS1FeatureDetector detector = new DDAMS1FeatureDetector(new LinearRegression(15 / 1e6, 0), new ThermoSciexPeak());
            List<MSFeature> features = detector.detectFeatures(scan, 699.8, 701.8, ppm).OrderByDescending(f => f.Score).ToList();

            // Descending score puts A first; the envelope below the window and the lone peak at
            // 700.70 give no feature.
            Assert.Equal(2, features.Count);
            Assert.Equal(2, features[0].Charge);
            // Compared to 3 decimal places.
            Assert.Equal(massA, features[0].Mass, 3);
            Assert.Equal(4, features[0].Isotopes.Count);
            Assert.Equal(3, features[1].Charge);
            Assert.Equal(massB, features[1].Mass, 3);
        }

        [Fact]
        public void FragmentEnvelopesMarkTheirPeaksAndLeaveLonePeaksOut()
        {
            // A doubly charged fragment envelope and a lone peak, centroided.
            double[][] peaks = envelope(998.5, 2, 500, 450, 200).Concat(new[] { new[] { 300.2, 800.0 } }).OrderBy(p => p[0]).ToArray();
            // Floats because FloatCentroidedMSPeakDetector takes a float matrix, rows m/z and
            // intensity.
            float[,] scan = new float[2, peaks.Length];
            for (int i = 0; i < peaks.Length; i++)
            {
                scan[0, i] = (float)peaks[i][0];
                scan[1, i] = (float)peaks[i][1];
            }

            List<MSPeak> centroids = new FloatCentroidedMSPeakDetector(40, 2, null).detect(scan);
            List<MSFeature> features = new DDAMS2FeatureDetector(20).detectFeatures(centroids, 4, 3);

            MSFeature feature = Assert.Single(features);
            Assert.Equal(2, feature.Charge);
            Assert.Equal(998.5, feature.Mass, 3);
            // After sorting, the lone peak at 300.2 comes first and stays unmarked (-1); the
            // envelope at 500.2573, 500.7590 and 501.2606 gets isotope indices 0, 1 and 2.
            Assert.Equal(new[] { -1, 0, 1, 2 }, centroids.Select(p => p.IsotopeIndex));
            // The found mass must fall in the same hash bucket as the mass the envelope was built
            // from.
            Assert.Equal(MSFeatureDetector.MassToHash(998.5), MSFeatureDetector.MassToHash(feature.Mass));
        }

        /// <summary>
        /// Orders like the search's MassSort: by the first precursor's mass.
        /// </summary>
        private class ByPrecursorMass : IComparer<TELVOTRORawAPI.ScanEvent>
        {
            public int Compare(TELVOTRORawAPI.ScanEvent a, TELVOTRORawAPI.ScanEvent b)
            {
                // Reads only the first selection; every scan here carries exactly one.
                return a.PrecusorSelection[0].PrecursorMass.CompareTo(b.PrecusorSelection[0].PrecursorMass);
            }
        }

        private static ScanEvent fragmentScan(double rt, float mass, ushort charge, double[,] peaks)
        {
            // All scans share the isolation window 499-501 whatever their mass; the reader hands
            // StartMZ back as 499.
            PrecursorSelection selection = new PrecursorSelection(499.0, 501.0) { PrecursorMass = mass, PrecursorCharge = charge };
            return new ScanEvent(peaks, rt, MSLevel.MS2, true, new[] { selection });
        }

        [Fact]
        public void BgmsFileReadsBackItsScansInTheWritersOrder()
        {
            // The writer takes a path without extension; the reader opens it with ".bgms" added.
            string basePath = Path.Combine(folder, "run_0_MS2_0");
            BGSRawFileWriter writer = new BGSRawFileWriter("Thermo", "Orbitrap", "SN1", new DateTime(2020, 1, 2), BGMSMethodType.FILE_DDA,
                "/data/run.raw", basePath, false, true) { CustomOrder = new ByPrecursorMass() };
            ScanEvent heavy = fragmentScan(12.5, 1500.25f, 3, new double[,] { { 200.1, 300.2, 400.3 }, { 10, 20, 30 } });
            ScanEvent light = fragmentScan(13.0, 900.5f, 2, new double[,] { { 150.05 }, { 5 } });
            ScanEvent middle = fragmentScan(13.5, 1200.75f, 2, new double[,] { { 250.5, 350.5 }, { 7, 8 } });
            // Heavy and light go in before the flush and middle after it, yet the finished order
            // is by precursor mass (900.5, 1200.75, 1500.25) across the flush.
            writer.AddScan(heavy);
            writer.AddScan(light);
            writer.Flush();
            writer.AddScan(middle);
            writer.Finalize(false);
            Assert.Equal(new[] { light, middle, heavy }, writer.scanEvents);

            BGSRawFileReader reader = new BGSRawFileReader(basePath + ".bgms", -1);
            Assert.Equal(3, reader.getNrOfScans());
            // Retention times follow the mass order, not the order the scans were added.
            Assert.Equal(new[] { 13.0, 13.5, 12.5 }, reader.getRTs());
            Assert.Equal(new[] { 900.5f, 1200.75f, 1500.25f }, reader.getPrecursorInfos().Select(p => p[0].PrecursorMass));
            // Index 2 is the heaviest scan in that order.
            PrecursorSelection precursor = reader.getPrecursorInfo(2)[0];
            Assert.Equal(3, precursor.PrecursorCharge);
            Assert.Equal(499.0f, precursor.StartMZ);
            // Derived from mass and charge: 1500.25 / 3 + 1.007276 = 501.0906.
            Assert.Equal(1500.25 / 3 + PROTON, precursor.PrecursorMZ, 4);
            Assert.Equal(MSLevel.MS2, reader.getMSLevel(2));
            Assert.True(reader.IsCentroidScan(2));
            // The m/z come back at float precision, so the expected values are cast to float.
            Assert.Equal(new double[,] { { (float)200.1, (float)300.2, (float)400.3 }, { 10, 20, 30 } }, reader.getScanAsDouble(2));

            // A second reader opens the same file while the first is still open; its index 1 is
            // the middle scan.
            TELVOTRORawAPI.TELVOTRORawFileReader second = new TELVOTRORawAPI.TELVOTRORawFileReader(basePath + ".bgms");
            Assert.Equal(1200.75f, second.getPrecursorInfo(1)[0].PrecursorMass);
            second.Close();

            reader.CloseAndDeleteBGMSFile();
            Assert.False(File.Exists(basePath + ".bgms"));
        }

        [Fact]
        public void ScanMatchingNoIonOfThePeptideScoresZero()
        {
            // The peptide's c and z ions, as 009's InSilicoSpectrumBuilder makes them for the search.
            SpeclibPeptide peptide = new SpeclibPeptide("_LGGNEQVTR_", 2, 487.7648, "P1", "_LGGNEQVTR_", "_LGGNEQVTR_", "LGGNEQVTR", 0);
            // c and z-dot ions with no loss, from 200 m/z up, the same cut
            // RawFileGenerator.fragmentMZs applies.
            FragmentationOptions options = new FragmentationOptions(new HashSet<IonTypes> { IonTypes.C_Ion, IonTypes.Z_dot_Ion },
                new[] { CommonFragmentLossTypesFactory.getInstance().getNoLossLossType() }, 200, double.MaxValue);
            peptide.IonList = new Fragmentation().getFragmentsNoParamCheck(peptide.CMID, 1, options);
            AndromedaScore scoring = new AndromedaScore();

            // The scan's peaks (each with its first isotope) are the ions themselves or the ions
            // shifted by 3.3 m/z, which match none of them.
            Func<double, double> scoreOfPeaksShiftedBy = shift =>
            {
                // Each ion is followed by its first isotope; a 3.3 m/z shift moves every peak off
                // all the ions.
                List<double> mzs = Search.RawFileGenerator.fragmentMZs("LGGNEQVTR").SelectMany(mz => new[] { mz + shift, mz + shift + ISOTOPE }).ToList();
                double[,] peaks = new double[2, mzs.Count];
                for (int i = 0; i < mzs.Count; i++)
                {
                    peaks[0, i] = mzs[i];
                    // Even indices hold the ions and odd ones their isotopes, as SelectMany
                    // interleaves them.
                    peaks[1, i] = i % 2 == 0 ? 5e4 : 2e4;
                }
                // 973.5151 is the peptide's m/z 487.7648 at charge 2 less two protons.
                ProcessedScanEvent scan = new ProcessedScanEvent(fragmentScan(10, 973.5151f, 2, peaks), 0, 0, 0, new List<PSMObject>());
                ProcessedScanEvent.threatExecute(scan);
                // Feature detection must have found the ion envelopes before the score means
                // anything.
                Assert.True(scan.featuresFound > 0);
                return scoring.score(scan, new PSMObject(peptide, 0, 0, 0, double.NaN, new List<SlimFragmentIon>()));
            };

            Assert.Equal(0, scoreOfPeaksShiftedBy(3.3));
            Assert.True(scoreOfPeaksShiftedBy(0) > 0);
        }

        private static MassRecalEntry[] calibrationPoints(Func<double, double> ppmShiftAtRT)
        {
            // The fixed seed gives the same 500 points on every run.
            Random random = new Random(11);
            return Enumerable.Range(0, 500).Select(i =>
            {
                double predicted = 400 + random.NextDouble() * 1000, rt = random.NextDouble() * 60;
                // The requested shift plus uniform noise of ±0.5 ppm.
                double ppm = ppmShiftAtRT(rt) + (random.NextDouble() - 0.5);
                // The observed m/z is the predicted one shifted by the ppm; 1000 at 5 ppm gives
                // 1000.005.
                return new MassRecalEntry(predicted, predicted * (1 + ppm / 1e6), 1000, rt);
            }).ToArray();
        }

        [Fact]
        public void RecalibrationRemovesAKnownShift()
        {
            AMassRecalibration uncalibrated = AMassRecalibration.getDefaultCalibrationObject(MassAnalyzerType.Orbitrap, EnumMassSpecFileTypes.Specific);
            Assert.Equal(800, uncalibrated.getRecalibratedMass(800, 10));
            // The default tolerance is 20 ppm, 0.016 at m/z 800.
            Assert.Equal(800 * 20 / 1e6, uncalibrated.getTolerance(800, 10), 9);

            // A constant 5 ppm shift, fitted over m/z.
            AMassRecalibration constant = new MassRecalibrationV1(calibrationPoints(rt => 5), 1);
            Assert.Equal(5, constant.Delta_PMM_Before, 0);
            Assert.InRange(constant.Delta_PMM_After, -0.2, 0.2);
            Assert.InRange(MSUtil.getPPM(800 * (1 + 5 / 1e6), constant.getRecalibratedMass(800, 10)), -0.3, 0.3);
            // The fitted tolerance must lie between 2 ppm (0.0016) and half the default (0.008).
            Assert.InRange(constant.getTolerance(800, 10), 800 * 2 / 1e6, uncalibrated.getTolerance(800, 10) / 2);

            // A shift drifting from 0 to 10 ppm over the gradient, followed over retention time.
            AMassRecalibration drift = new LocalMassRecalibration(calibrationPoints(rt => rt / 6), false);
            Assert.InRange(MSUtil.getPPM(800 * (1 + 2.5 / 1e6), drift.getRecalibratedMass(800, 15)), -0.7, 0.7);
            Assert.InRange(MSUtil.getPPM(800 * (1 + 7.5 / 1e6), drift.getRecalibratedMass(800, 45)), -0.7, 0.7);

            // The first-pass calibration widens the new tolerance but never beyond the old one.
            Assert.Equal(1.5 * drift.getTolerance(800, 30), new SecondPassTemporaryCalibration(drift, uncalibrated, 1.5, useBothTolerances: true).getTolerance(800, 30), 12);
            // A factor of 100 would pass the old tolerance, so the old one is expected instead.
            Assert.Equal(uncalibrated.getTolerance(800, 30), new SecondPassTemporaryCalibration(drift, uncalibrated, 100, useBothTolerances: true).getTolerance(800, 30), 12);
        }

        [Fact]
        public void ProteinGroupingKeepsTheFewestGroupsThatExplainEveryPeptide()
        {
            // A and B hold the same peptides, C only one of them. E explains most, then D the
            // peptide E lacks; F's peptides are then explained, so F goes though no group holds it.
            DigestProtein a = new DigestProtein(1, "", "", ""), b = new DigestProtein(2, "", "", ""), c = new DigestProtein(3, "", "", "");
            DigestProtein d = new DigestProtein(4, "", "", ""), e = new DigestProtein(5, "", "", ""), f = new DigestProtein(6, "", "", "");
            List<IProtein>[] peptideProteins =
            {
                new List<IProtein> { a, b, c },
                new List<IProtein> { a, b },
                new List<IProtein> { d, f },
                new List<IProtein> { d, e },
                new List<IProtein> { e, f },
                new List<IProtein> { e },
                new List<IProtein>()
            };
            // One list per peptide, in the order of peptideProteins; the last peptide maps to no
            // protein.
            List<IInferenceGroupingObject>[] graphInput = peptideProteins.Select(proteins => new List<IInferenceGroupingObject>(proteins)).ToArray();

            // Per peptide, groups are joined by "|" and the proteins inside a group by ";".
            Func<bool, string[]> groups = groupOfGroups => new bipGraph(graphInput, groupOfGroups).getReducedProteinList()
                .Select(peptide => string.Join("|", peptide.Select(group => string.Join(";", group.Select(p => p.InferenceId))))).ToArray();

            // With groupOfGroups on, D and E stay two groups on the peptide they share; off, they
            // merge into one; the peptide without proteins gives an empty string, and C and F
            // appear nowhere.
            Assert.Equal(new[] { "1;2", "1;2", "4", "5|4", "5", "5", "" }, groups(true));
            Assert.Equal(new[] { "1;2", "1;2", "4", "5;4", "5", "5", "" }, groups(false));
        }
    }
}
