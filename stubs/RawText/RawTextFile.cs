// Stand-in helper: the one plain text raw-file format that the stand-ins for the instrument
// vendors' raw-file readers (stubs/Thermo, stubs/Sciex, stubs/Bruker) read; the vendors' own
// libraries are not served by any registry. The README describes the format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RawText
{
    /// <summary>
    /// A raw file in the text format: tab-separated lines "instrument name", "serial text",
    /// "date yyyy-MM-dd HH:mm:ss", "analyzer name", "mode DDA|MRM", then per scan a line
    /// "scan msOrder rt(min) centroid(1|0) windowLow windowHigh" followed by one "m/z intensity"
    /// line per peak. Scans are held in file order, peaks in m/z order.
    /// </summary>
    internal class RawTextFile
    {
        public const string INSTRUMENT_NAME = "INSTRUMENT_NAME";
        public const string INSTRUMENT_SN = "INSTRUMENT_SN";
        public const string RUN_DATE = "RUN_DATE";

        internal class Scan
        {
            public int MSOrder;
            public double RT;
            public bool Centroid;
            public double WindowLow;
            public double WindowHigh;
            public double[,] Peaks;
        }

        public string Instrument = "";
        public string SerialNumber = "";
        public DateTime RunDate;
        public string Analyzer = "";
        public string Mode = "";
        public readonly List<Scan> Scans = new List<Scan>();

        public RawTextFile(string path)
        {
            List<double[]> peaks = new List<double[]>();
            foreach (string line in File.ReadLines(path))
            {
                string[] fields = line.Trim().Split(new[] { '\t', ' ' }, 2);
                string value = fields.Length > 1 ? fields[1].Trim() : "";
                switch (fields[0])
                {
                    case "":
                        break;
                    case "instrument":
                        Instrument = value;
                        break;
                    case "serial":
                        SerialNumber = value;
                        break;
                    case "date":
                        RunDate = DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                        break;
                    case "analyzer":
                        Analyzer = value;
                        break;
                    case "mode":
                        Mode = value;
                        break;
                    case "scan":
                        endScan(peaks);
                        double[] scan = numbers(value);
                        Scans.Add(new Scan { MSOrder = (int)scan[0], RT = scan[1], Centroid = scan[2] == 1, WindowLow = scan[3], WindowHigh = scan[4] });
                        break;
                    default:
                        peaks.Add(numbers(line));
                        break;
                }
            }
            endScan(peaks);
        }

        private static double[] numbers(string text)
        {
            return text.Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(number => double.Parse(number, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Gives the last scan read its peaks.
        /// </summary>
        private void endScan(List<double[]> peaks)
        {
            if (Scans.Count > 0)
            {
                List<double[]> sorted = peaks.OrderBy(peak => peak[0]).ToList();
                double[,] values = new double[2, sorted.Count];
                for (int i = 0; i < sorted.Count; i++)
                {
                    values[0, i] = sorted[i][0];
                    values[1, i] = sorted[i][1];
                }
                Scans[Scans.Count - 1].Peaks = values;
            }
            peaks.Clear();
        }

        public double[,] getPeaks(int index)
        {
            return (double[,])Scans[index].Peaks.Clone();
        }

        /// <summary>
        /// The isolation window of the scan: [0, 0] low and [1, 0] high m/z.
        /// </summary>
        public double[,] getWindow(int index)
        {
            return new double[,] { { Scans[index].WindowLow }, { Scans[index].WindowHigh } };
        }

        public Dictionary<string, string> readMeta()
        {
            return new Dictionary<string, string>
            {
                { INSTRUMENT_NAME, Instrument },
                { INSTRUMENT_SN, SerialNumber },
                { RUN_DATE, RunDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }
            };
        }

        /// <summary>
        /// The background intensity of the scans chosen: the median intensity of their peaks.
        /// </summary>
        public double estimateCutoff(Func<Scan, bool> chosen)
        {
            double[] intensities = Scans.Where(chosen).SelectMany(scan => Enumerable.Range(0, scan.Peaks.GetLength(1)).Select(i => scan.Peaks[1, i]))
                .OrderBy(intensity => intensity).ToArray();
            if (intensities.Length == 0)
            {
                throw new InvalidOperationException("No peaks to estimate the cutoff from");
            }
            return intensities[intensities.Length / 2];
        }

        public bool isMode(string mode)
        {
            return string.Equals(Mode, mode, StringComparison.OrdinalIgnoreCase);
        }
    }
}
