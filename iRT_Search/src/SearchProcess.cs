/*
 * Matches each kit's reference peptides against the fragment spectra of a raw file.
 * readFragmentScans loads every scan with an MS order above 1 as its retention time, isolation
 * window and peak array, once per search. readKit groups each kit's fragment rows into peptides
 * keyed by sequence and charge. search then tests every peptide against every scan whose window
 * holds its precursor m/z, counts the fragments that have a peak within the ppm tolerance, and
 * scores each hit as the matched share of the peptide's library intensity. Results come out by
 * kit, then by peptide, in scan order unless only the best is kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ABSciexUtility;
using BrukerUtility;
using KitFilePackageManagement;
using ProteomicsTools.Data.TransitionMeasurement;
using ReaderInterface;
using ThermoUtility;

namespace iRT_Search
{
    /// <summary>
    /// Finds the reference peptides of kits in a raw file: each kit peptide (its precursor m/z,
    /// charge and fragment ions) is matched against the fragment spectra whose isolation window
    /// holds its precursor, and scored by the share of its fragment intensity found there.
    /// </summary>
    public class SearchProcess
    {
        /// <summary>
        /// The tolerance is relative to each fragment's m/z: at 20 ppm, a fragment at 500 m/z
        /// accepts peaks within 0.01 m/z (500 × 20 / 1e6).
        /// </summary>
        private const double DEFAULT_FRAGMENT_TOLERANCE_PPM = 20;
        private const int DEFAULT_MINIMUM_MATCHED_FRAGMENTS = 3;

        private readonly bool bestMatchOnly;

        /// <param name="bestMatchOnly">When true, each kit peptide gives only its best scored
        /// spectrum; otherwise every spectrum it matches.</param>
        public SearchProcess(bool bestMatchOnly)
        {
            this.bestMatchOnly = bestMatchOnly;
        }

        /// <summary>
        /// Searches the kits' peptides in the raw file (a Thermo .raw, a Sciex .wiff or a Bruker .d
        /// folder). Null tolerances take the defaults: 20 ppm and three matched fragments.
        /// </summary>
        public List<Match> search(string rawFile, string[] kits, double? fragmentTolerancePpm, int? minimumMatchedFragments)
        {
            double tolerance = fragmentTolerancePpm ?? DEFAULT_FRAGMENT_TOLERANCE_PPM;
            int minimumMatched = minimumMatchedFragments ?? DEFAULT_MINIMUM_MATCHED_FRAGMENTS;
            // The scans are read once and reused for every kit and peptide, so all fragment
            // spectra of the file stay in memory for the whole search.
            List<ScanData> scans = readFragmentScans(rawFile);
            List<Match> matches = new List<Match>();
            foreach (string kit in kits)
            {
                foreach (KitPeptide peptide in readKit(kit))
                {
                    List<Match> peptideMatches = new List<Match>();
                    foreach (ScanData scan in scans)
                    {
                        // Both window bounds are inclusive. A scan whose window misses the
                        // precursor is skipped before any fragment is checked.
                        if (peptide.PrecursorMz < scan.WindowLow || peptide.PrecursorMz > scan.WindowHigh)
                        {
                            continue;
                        }
                        int matched = 0;
                        double matchedIntensity = 0;
                        double totalIntensity = 0;
                        // totalIntensity sums all library intensities, found or not, and becomes
                        // the denominator. For example, with fragments of intensity 50, 30 and 20
                        // and the first two found, matched is 2 and the score is 80 / 100 = 0.8;
                        // under the default minimum of three matched fragments, that scan still
                        // gives no match.
                        foreach (double[] fragment in peptide.Fragments)
                        {
                            totalIntensity += fragment[1];
                            if (hasPeak(scan.Peaks, fragment[0], tolerance))
                            {
                                matched++;
                                matchedIntensity += fragment[1];
                            }
                        }
                        // The totalIntensity > 0 test keeps the division defined. A NaN intensity
                        // from an unreadable kit cell makes totalIntensity NaN, which fails the
                        // test, so that peptide never matches.
                        if (matched >= minimumMatched && totalIntensity > 0)
                        {
                            peptideMatches.Add(new Match(peptide.Sequence, peptide.CMID, peptide.Charge, peptide.iRT, peptide.HRMKit, scan.RT, matchedIntensity / totalIntensity));
                        }
                    }
                    // OrderByDescending is stable, so among equal scores the earliest scan is
                    // kept. A peptide with no matching scan adds nothing in either branch.
                    if (bestMatchOnly && peptideMatches.Count > 0)
                    {
                        matches.Add(peptideMatches.OrderByDescending(m => m.getMLScore()).First());
                    }
                    else
                    {
                        matches.AddRange(peptideMatches);
                    }
                }
            }
            return matches;
        }

        /// <summary>
        /// True when the spectrum (m/z ascending in row 0, intensities in row 1) holds a peak within
        /// the tolerance of the m/z.
        /// </summary>
        private static bool hasPeak(double[,] peaks, double mz, double tolerancePpm)
        {
            // The scan is linear over all peaks and does not use their m/z order. A peak with zero
            // intensity does not count, even inside the tolerance.
            double delta = mz * tolerancePpm / 1e6;
            for (int i = 0; i < peaks.GetLength(1); i++)
            {
                if (Math.Abs(peaks[0, i] - mz) <= delta && peaks[1, i] > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private class ScanData
        {
            public double RT;
            public double WindowLow;
            public double WindowHigh;
            public double[,] Peaks;
        }

        private class KitPeptide
        {
            public string Sequence;
            public string CMID;
            public int Charge;
            public double PrecursorMz;
            public double iRT;
            public bool HRMKit;
            public List<double[]> Fragments = new List<double[]>();
        }

        private static List<ScanData> readFragmentScans(string rawFile)
        {
            List<ScanData> scans = new List<ScanData>();
            // Trimming trailing slashes lets a .d folder path written with a final separator still
            // give ".d". Any extension other than .wiff or .d is opened as a Thermo file.
            string extension = Path.GetExtension(rawFile.TrimEnd('/', '\\')).ToLowerInvariant();
            if (extension == ".wiff")
            {
                ABSciexUtil reader = new ABSciexUtil(rawFile);
                for (int i = 0; i <= reader.getNumberOfScans(); i++)
                {
                    // Only scans with an MS order above 1 are kept, so survey (MS1) scans never
                    // take part in matching.
                    if (reader.getMSOrderForScanNumber(i) > 1)
                    {
                        scans.Add(toScan(reader.getRTFromScanNumber(i), reader.getWindowSizesForScanNumber(i), reader.getSpectrum(i)));
                    }
                }
                reader.close();
            }
            else if (extension == ".d")
            {
                BrukerUtilV2 reader = new BrukerUtilV2(rawFile);
                for (int i = 0; i < reader.getNumberOfSpectra(); i++)
                {
                    if (reader.getMSOrderForScanNumber(i) > 1)
                    {
                        scans.Add(toScan(reader.getRTFromScanNumber(i), reader.getPrecursorMassRange(i), reader.getSpectrum(i)));
                    }
                }
                reader.close();
            }
            else
            {
                ThermoUtil_MKIII reader = new ThermoUtil_MKIII(rawFile);
                for (int i = 1; i <= reader.getNumberOfScans(); i++)
                {
                    int msOrder = reader.getMSOrderForScanNumber(i);
                    if (msOrder > 1)
                    {
                        // The Thermo window call also takes the scan's MS order, which is read
                        // once and reused for the filter.
                        scans.Add(toScan(reader.getRTFromScanNumber(i), reader.getWindowSizesForScanNumber(i, msOrder), reader.getScan(i)));
                    }
                }
                reader.close();
            }
            return scans;
        }

        private static ScanData toScan(double rt, double[,] window, double[,] peaks)
        {
            // The window array is read as [0, 0] for the low m/z and [1, 0] for the high m/z. Each
            // reader's window method must return that layout.
            return new ScanData { RT = rt, WindowLow = window[0, 0], WindowHigh = window[1, 0], Peaks = peaks };
        }

        /// <summary>
        /// Reads a kit's rows (one fragment each) into its peptides: the sequence (PEP_SEQUENCE or
        /// IP_SEQUENCE), charge (Z), precursor m/z (PRECURSORMZ), iRT (EXPECTED_IRT) and the
        /// fragments' m/z and intensity (PRODUCTMZ, LIBRARYINTENSITY). A kit lacking one of these
        /// columns gives no peptides.
        /// </summary>
        private static List<KitPeptide> readKit(string kitPath)
        {
            KitFileManager kfm = new KitFileManager(kitPath);
            // The HRM flag belongs to the kit file, so every peptide of one kit carries the same
            // value.
            bool hrmKit = kfm.isHRMKit();
            IReader reader = kfm.getKitReader(true);
            Dictionary<string, KitPeptide> peptides = new Dictionary<string, KitPeptide>();
            string line = reader.ReadLine();
            // An empty kit gives an empty header, so every column index is -1 and no peptides are
            // read; the reader is still closed afterwards.
            string[] header = line == null ? new string[0] : line.Split(KitFileManager.KITSEPARATOR);
            // PEP_SEQUENCE is preferred, and IP_SEQUENCE is used only when the header lacks it.
            int seq = Array.IndexOf(header, EnumMTFKeys.PEP_SEQUENCE.ToString());
            if (seq < 0)
            {
                seq = Array.IndexOf(header, EnumMTFKeys.IP_SEQUENCE.ToString());
            }
            int z = Array.IndexOf(header, EnumMTFKeys.Z.ToString());
            int precursorMz = Array.IndexOf(header, EnumMTFKeys.PRECURSORMZ.ToString());
            int iRT = Array.IndexOf(header, EnumMTFKeys.EXPECTED_IRT.ToString());
            int productMz = Array.IndexOf(header, EnumMTFKeys.PRODUCTMZ.ToString());
            int intensity = Array.IndexOf(header, EnumMTFKeys.LIBRARYINTENSITY.ToString());
            if (seq >= 0 && z >= 0 && precursorMz >= 0 && iRT >= 0 && productMz >= 0 && intensity >= 0)
            {
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Split(KitFileManager.KITSEPARATOR);
                    KitPeptide peptide;
                    // Rows are grouped by sequence and charge, so one sequence listed at charges 2
                    // and 3 becomes two peptides. Precursor m/z, charge and iRT come from the
                    // group's first row; later rows only add fragments.
                    string key = parts[seq] + "." + parts[z];
                    if (!peptides.TryGetValue(key, out peptide))
                    {
                        string sequence = parts[seq];
                        // CMID wraps the sequence in underscores unless it already starts with
                        // one; for example, PEPTIDE becomes _PEPTIDE_.
                        peptide = new KitPeptide
                        {
                            Sequence = sequence,
                            CMID = sequence.StartsWith("_") ? sequence : "_" + sequence + "_",
                            Charge = (int)number(parts[z]),
                            PrecursorMz = number(parts[precursorMz]),
                            iRT = number(parts[iRT]),
                            HRMKit = hrmKit
                        };
                        peptides[key] = peptide;
                    }
                    // Each row adds one [m/z, intensity] pair. An unparsable m/z becomes NaN,
                    // which never falls within the tolerance in hasPeak, so that fragment counts
                    // toward the total but cannot be matched.
                    peptide.Fragments.Add(new[] { number(parts[productMz]), number(parts[intensity]) });
                }
            }
            reader.Close();
            return peptides.Values.ToList();
        }

        private static double number(string text)
        {
            double value;
            // A text that does not parse gives NaN instead of throwing, and the NaN then flows
            // through the comparisons described in search and hasPeak.
            return EnvironmentVariables.Util.TrySafeParse(text, false, out value) ? value : double.NaN;
        }
    }
}
