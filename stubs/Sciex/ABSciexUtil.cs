// Stand-in for the Sciex WIFF reader wrapper (ABSciexUtility.ABSciexUtil), whose vendor library no
// registry serves. It reads a *.wiff file in the plain text format of
// stubs/RawText/RawTextFile.cs (see the README). Scans have a linear index from 0 in file order,
// and, once initializeChronoligicalOrder has run, a cycle (scan index) and an experiment (scan
// event) within it: each survey (MS1) scan starts a new cycle.
using System.Collections.Generic;
using System.Linq;
using RawText;

namespace ABSciexUtility
{
    public class ABSciexUtil
    {
        public const string INSTRUMENT_NAME = RawTextFile.INSTRUMENT_NAME;
        public const string INSTRUMENT_SN = RawTextFile.INSTRUMENT_SN;
        public const string RUN_DATE = RawTextFile.RUN_DATE;

        private readonly RawTextFile file;
        private readonly Dictionary<KeyValuePair<int, int>, int> linearIndex = new Dictionary<KeyValuePair<int, int>, int>();
        private int[] cycles;
        private int[] experiments;

        public ABSciexUtil(string wiffFilePath)
        {
            file = new RawTextFile(wiffFilePath);
        }

        public void initializeChronoligicalOrder()
        {
            cycles = new int[file.Scans.Count];
            experiments = new int[file.Scans.Count];
            for (int i = 0; i < file.Scans.Count; i++)
            {
                bool newCycle = i > 0 && file.Scans[i].MSOrder == 1;
                cycles[i] = i == 0 ? 0 : cycles[i - 1] + (newCycle ? 1 : 0);
                experiments[i] = i == 0 || newCycle ? 0 : experiments[i - 1] + 1;
                linearIndex[new KeyValuePair<int, int>(cycles[i], experiments[i])] = i;
            }
        }

        /// <summary>
        /// The scan index and scan event of a linear index; false when there is no such scan.
        /// </summary>
        public bool translateIndex(int linearIndex, out int scanIndex, out int scanEvent)
        {
            bool known = cycles != null && linearIndex >= 0 && linearIndex < cycles.Length;
            scanIndex = known ? cycles[linearIndex] : -1;
            scanEvent = known ? experiments[linearIndex] : -1;
            return known;
        }

        /// <summary>
        /// The linear index of the last scan.
        /// </summary>
        public int getNumberOfScans()
        {
            return file.Scans.Count - 1;
        }

        public int getMSOrderForScanNumber(int linearIndex)
        {
            return file.Scans[linearIndex].MSOrder;
        }

        public double[,] getSpectrum(int linearIndex)
        {
            return file.getPeaks(linearIndex);
        }

        public double[,] getSpectrum(int scanEvent, int scanIndex)
        {
            return file.getPeaks(linearIndex[new KeyValuePair<int, int>(scanIndex, scanEvent)]);
        }

        public double[,] getWindowSizesForScanNumber(int linearIndex)
        {
            return file.getWindow(linearIndex);
        }

        public double[,] getWindowSizesForScanNumber(int scanEvent, int scanIndex)
        {
            return file.getWindow(linearIndex[new KeyValuePair<int, int>(scanIndex, scanEvent)]);
        }

        public double getRTFromScanNumber(int linearIndex)
        {
            return file.Scans[linearIndex].RT;
        }

        public double getStartRT()
        {
            return file.Scans.First().RT;
        }

        public double getEndRT()
        {
            return file.Scans.Last().RT;
        }

        public string getInstrumentName()
        {
            return file.Instrument;
        }

        public string getInstrumentSN()
        {
            return file.SerialNumber;
        }

        public Dictionary<string, string> readMeta()
        {
            return file.readMeta();
        }

        public bool isCentroid(int linearIndex)
        {
            return file.Scans[linearIndex].Centroid;
        }

        /// <summary>
        /// The median peak intensity of the survey scans, or of the fragment scans.
        /// </summary>
        public double EstimateCutoff(bool isMS1)
        {
            return file.estimateCutoff(scan => (scan.MSOrder == 1) == isMS1);
        }

        public bool IsShotgun()
        {
            return file.isMode("DDA");
        }

        public bool isMRM()
        {
            return file.isMode("MRM");
        }

        public void close()
        {
        }
    }
}
