using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Tests.Search
{
    /// <summary>
    /// Writes a raw file in the text format of the raw-file reader stand-ins (README, "Raw-file
    /// text format") for a list of peptides: data-dependent cycles of a profile survey scan with
    /// the isotope envelopes of the cycle's precursors, then one centroided fragment scan per
    /// precursor with the singly charged c and z ions that the search scores (009
    /// InSilicoSpectrumBuilder), each with its first isotope. A peptide written "ac-PEPTIDE" carries
    /// an N-terminal acetyl.
    /// </summary>
    internal static class RawFileGenerator
    {
        public const double PROTON = 1.007276466812, ISOTOPE = 1.0033548378, WATER = 18.0105646837, AMMONIA = 17.026549101;

        /// <summary>
        /// Monoisotopic residue masses; C carries the fixed carbamidomethyl of the default settings.
        /// </summary>
        private static readonly Dictionary<char, double> RESIDUES = new Dictionary<char, double>
        {
            { 'G', 57.02146372 }, { 'A', 71.03711381 }, { 'S', 87.03202840 }, { 'P', 97.05276388 },
            { 'V', 99.06841395 }, { 'T', 101.04767846 }, { 'C', 103.00918451 + 57.02146372 },
            { 'L', 113.08406402 }, { 'I', 113.08406402 }, { 'N', 114.04292744 }, { 'D', 115.02694303 },
            { 'Q', 128.05857751 }, { 'K', 128.09496302 }, { 'E', 129.04259309 }, { 'M', 131.04048463 },
            { 'H', 137.05891186 }, { 'F', 147.06841395 }, { 'R', 156.10111103 }, { 'Y', 163.06332853 },
            { 'W', 186.07931296 }
        };

        /// <summary>
        /// The N-terminal acetyl of a peptide written "ac-PEPTIDE".
        /// </summary>
        private const string ACETYL = "ac-";
        private const double ACETYL_MASS = 42.0105646863;

        private static double nTerminus(ref string sequence)
        {
            if (!sequence.StartsWith(ACETYL))
            {
                return 0;
            }
            sequence = sequence.Substring(ACETYL.Length);
            return ACETYL_MASS;
        }

        public static double peptideMass(string sequence)
        {
            double nTerm = nTerminus(ref sequence);
            return nTerm + sequence.Sum(aa => RESIDUES[aa]) + WATER;
        }

        /// <summary>
        /// c ions (prefix + NH3) and z ions (suffix + H2O - NH3) at charge 1, from 200 m/z up.
        /// </summary>
        public static List<double> fragmentMZs(string sequence)
        {
            double nTerm = nTerminus(ref sequence);
            List<double> mzs = new List<double>();
            for (int i = 1; i < sequence.Length; i++)
            {
                double prefix = nTerm + sequence.Substring(0, i).Sum(aa => RESIDUES[aa]);
                double suffix = sequence.Substring(sequence.Length - i).Sum(aa => RESIDUES[aa]);
                mzs.Add(prefix + AMMONIA + PROTON);
                mzs.Add(suffix + WATER - AMMONIA + PROTON);
            }
            return mzs.Where(mz => mz >= 200).OrderBy(mz => mz).ToList();
        }

        /// <summary>
        /// A fragment scan to write: the peptide fragmented at a charge into a share of its ions,
        /// the rest of them replaced by random peaks.
        /// </summary>
        public class Scan
        {
            public string Sequence;
            public int Charge;
            public double Share = 1;
            public double Mass { get { return peptideMass(Sequence); } }
            public double MZ { get { return Mass / Charge + PROTON; } }
        }

        /// <summary>
        /// The scans whose precursor lies in the survey range, mixed over the gradient in cycles of
        /// up to five fragment scans.
        /// </summary>
        public static void write(string path, IEnumerable<Scan> scans, int seed)
        {
            Random random = new Random(seed);
            List<Scan> precursors = scans.Where(p => p.MZ > 360 && p.MZ < 1590).OrderBy(p => random.Next()).ToList();

            StringBuilder text = new StringBuilder();
            text.Append("instrument\tOrbitrap Exploris 480\nserial\tSN1001\ndate\t2024-03-01 09:30:00\nanalyzer\tOrbitrap\nmode\tDDA\n");
            double rt = 0.5;
            while (precursors.Count > 0)
            {
                // No other envelope of the cycle reaches into an isolation window.
                List<Scan> selected = new List<Scan>();
                foreach (Scan precursor in precursors.ToList())
                {
                    if (selected.Count < 5 && selected.All(other => Math.Abs(other.MZ - precursor.MZ) > 3.5))
                    {
                        selected.Add(precursor);
                        precursors.Remove(precursor);
                    }
                }
                text.Append(line("scan", 1, rt, 0, 350, 1600));
                foreach (double[] point in surveyProfile(selected))
                {
                    text.Append(line(point[0], point[1]));
                }
                foreach (Scan precursor in selected)
                {
                    rt += 0.01;
                    text.Append(line("scan", 2, rt, 1, precursor.MZ - 1, precursor.MZ + 1));
                    List<double> fragments = fragmentMZs(precursor.Sequence);
                    if (precursor.Share < 1)
                    {
                        int kept = (int)Math.Round(fragments.Count * precursor.Share);
                        fragments = fragments.OrderBy(mz => random.Next()).Take(kept).ToList();
                        fragments.AddRange(Enumerable.Range(0, fragments.Count + 10).Select(i => 200 + random.NextDouble() * (precursor.Mass - 200)));
                    }
                    SortedDictionary<double, double> peaks = new SortedDictionary<double, double>();
                    foreach (double mz in fragments)
                    {
                        double height = 2e4 + random.NextDouble() * 8e4;
                        peaks[Math.Round(mz, 5)] = height;
                        peaks[Math.Round(mz + ISOTOPE, 5)] = height * 0.4;
                    }
                    foreach (KeyValuePair<double, double> peak in peaks)
                    {
                        text.Append(line(peak.Key, peak.Value));
                    }
                }
                rt += 0.05;
            }
            File.WriteAllText(path, text.ToString());
        }

        /// <summary>
        /// Gaussian profile points every 0.002 m/z, resolution 60 000, of the first four isotopes
        /// of each precursor.
        /// </summary>
        private static IEnumerable<double[]> surveyProfile(List<Scan> precursors)
        {
            SortedDictionary<double, double> points = new SortedDictionary<double, double>();
            foreach (Scan precursor in precursors)
            {
                double lambda = precursor.Mass / 1800;
                for (int k = 0; k < 4; k++)
                {
                    double mz = precursor.MZ + k * ISOTOPE / precursor.Charge;
                    double height = 1e6 * Math.Exp(-lambda) * Math.Pow(lambda, k) / factorial(k);
                    double sigma = mz / 60000 / 2.3548;
                    for (double x = Math.Round(mz - 4 * sigma, 3); x <= mz + 4 * sigma; x = Math.Round(x + 0.002, 3))
                    {
                        double intensity;
                        points.TryGetValue(x, out intensity);
                        points[x] = intensity + height * Math.Exp(-(x - mz) * (x - mz) / (2 * sigma * sigma));
                    }
                }
            }
            return points.Where(p => p.Value > 10).Select(p => new[] { p.Key, p.Value });
        }

        private static double factorial(int k)
        {
            return k <= 1 ? 1 : k * factorial(k - 1);
        }

        private static string line(params object[] values)
        {
            return string.Join("\t", values.Select(v => Convert.ToString(v is double ? Math.Round((double)v, 5) : v, CultureInfo.InvariantCulture))) + "\n";
        }
    }
}
