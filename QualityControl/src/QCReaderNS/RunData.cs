/*
 * Describes one QC run (name, dates, tag, per-key float data and metadata) and orders a list of
 * saved run files for plotting. orderRuns reads each existing file through QCReader, sorts the
 * runs by acquisition date and then by analysis date, keeps only the newest
 * QCManager.PlotHistoryLength of them and returns their RunData in that order.
 */
namespace QualityControl.QCReaderNS
{
    using EnvironmentVariables;
    using ProteomicsTools.Data;
    using ReportableInterface.Export;
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class RunData
    {
        private string name;
        private string anadate;
        private string acqdate;
        private string tag;
        private MethodType methodType = MethodType.UNKNOWN;
        private Dictionary<Enum, string> meta = new Dictionary<Enum, string>();

        public RunData(string name, string acqdate, string anadate, string tag)
        {
            this.name = name;
            this.anadate = anadate;
            this.acqdate = acqdate;
            this.tag = tag;

            this.SimpleValueData = new Dictionary<Enum, float[]>();
        }

        public Dictionary<Enum, float[]> SimpleValueData { get; set; }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string AcquisitionDate
        {
            get
            {
                return acqdate;
            }
        }

        public string AnalysisDate
        {
            get
            {
                return anadate;
            }
        }

        public MethodType Method { get; set; }

        public string ToolTip
        {
            get
            {
                // For example, with dates D1 and D2 and tag "x" the text is "Acquisition
                // Date:\tD1\nAnalysis Date:\tD2\nx"; a null or empty tag adds no line.
                string ret = "Acquisition Date:\t" + AcquisitionDate + "\nAnalysis Date:\t" + AnalysisDate;
                if (!string.IsNullOrEmpty(tag))
                {
                    ret += "\n" + tag;
                }

                return ret;
            }
        }

        public string Tag
        {
            get
            {
                return tag;
            }

            set
            {
                this.tag = value;
            }
        }

        public Dictionary<Enum, string> Meta
        {
            get
            {
                return this.meta;
            }

            set
            {
                this.meta = value;
            }
        }

        public string File { get; set; }

        public static RunData[] orderRuns(string[] qcRuns)
        {
            var runFiles = qcRuns;
            var runDataMap = new Dictionary<string, RunData>();
            try
            {
                SortedList<DateTime, SortedList<DateTime, int>> orderedDates = new SortedList<DateTime, SortedList<DateTime, int>>();
                // current tracks the position in qcRuns, so the indices stored below point back
                // into the original array; it grows on every path, including skipped files.
                int current = 0;
                for (int i = 0; i < qcRuns.Length; i++)
                {
                    QCReader qcReader = new QCReader(string.Empty);
                    // A file that does not exist gets no entry in runDataMap, so the lookup at the
                    // end drops it.
                    if (!System.IO.File.Exists(qcRuns[i]))
                    {
                        ++current;
                        continue;
                    }

                    var run = qcReader.getRunData(qcRuns[i]);
                    runDataMap[qcRuns[i]] = run;

                    DateTime acquisitionDate;
                    DateTime analysisDate;

                    // Runs that fail to load or whose dates don't parse stay in runDataMap but get
                    // no index, so they are left out of the ordered list.
                    if (run != null && EnvironmentVariables.Util.TrySafeParseDateTime(run.AcquisitionDate, out acquisitionDate) && EnvironmentVariables.Util.TrySafeParseDateTime(run.AnalysisDate, out analysisDate))
                    {
                        if (!orderedDates.ContainsKey(acquisitionDate))
                        {
                            orderedDates[acquisitionDate] = new SortedList<DateTime, int>();
                        }

                        // Two runs with the same acquisition and analysis dates share a key, and
                        // the later one replaces the earlier.
                        orderedDates[acquisitionDate][analysisDate] = current;
                    }
                    ++current;
                }

                var runStrings = new List<int>();
                // Walking the outer and then the inner sorted lists yields indices by ascending
                // acquisition date, with ties broken by analysis date.
                foreach (var tmp in orderedDates.Values)
                {
                    foreach (int index in tmp.Values)
                    {
                        runStrings.Add(index);
                    }
                }

                var blah = runStrings.ToArray();
                var newRuns = new string[blah.Length];
                for (int i = 0; i < blah.Length; i++)
                {
                    newRuns[i] = qcRuns[blah[i]];
                }

                runFiles = newRuns;
            }
            catch
            {
                // Any exception while ordering falls back to the input order, unfiltered.
                runFiles = qcRuns;
            }

            var chosenFiles = runFiles;
            // Keeps the last PlotHistoryLength entries, which are the newest. For example, with 5
            // files and a length of 3, runFiles[2..4] are copied to chosenFiles[0..2]. A length of
            // zero or less keeps all of them.
            if (runFiles.Length > QCManager.PlotHistoryLength && QCManager.PlotHistoryLength > 0)
            {
                chosenFiles = new string[QCManager.PlotHistoryLength];
                for (int i = 0; i < chosenFiles.Length; i++)
                {
                    chosenFiles[chosenFiles.Length - 1 - i] = runFiles[runFiles.Length - 1 - i];
                }
            }

            var validFiles = new List<RunData>();
            for (int i = 0; i < chosenFiles.Length; ++i)
            {
                RunData run;
                // Entries without loaded data, such as missing files after the fallback, are
                // logged and skipped, so the result can be shorter than chosenFiles.
                if (runDataMap.TryGetValue(chosenFiles[i], out run))
                {
                    validFiles.Add(run);
                }
                else
                {
                    Console.WriteLine("Missing run data in ordering");
                }
            }

            return validFiles.ToArray();
        }

        public int NumPeptidesNotFound { get; set; }
    }
}
