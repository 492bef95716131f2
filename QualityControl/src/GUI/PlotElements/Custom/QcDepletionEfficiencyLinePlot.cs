/*
 * Plots one series per run: the percentage that the DepletionEfficiency calculator returns for the
 * run's file, placed at x = index + 1. Initialization sorts the kit peptides into the calculator's
 * depleted and control groups by their "DepletionStatus" entry and picks up a "PercentNonDepleted"
 * value. It then reads each run file and stores on the run how many kit peptides were not
 * identified. doLoadData depends on the groups that initialization fills, so initialization has to
 * run before any run is loaded.
 */
using QualityControl.Enums;
using QualityControl.QCReaderNS;
using QualityControl.QcPanels;
using System;
using System.Collections.Generic;
using System.Linq;
using EnvironmentVariables;

namespace QualityControl.GUI.PlotElements.Custom
{
    /// <summary>
    /// Keeps the run-based line plot's series, axis and zoom handling and only changes how the
    /// series and per-run values are produced.
    /// </summary>
    public class QcDepletionEfficiencyLinePlot : QCRunBasedLinePlot
    {
        /// <summary>
        /// Holds the peptide groups and the non-depleted percentage that initializePlot fills and
        /// getDepletionRatio reads, shared across every run of one build.
        /// </summary>
        private DepletionEfficiency depRatioCalculator = new DepletionEfficiency();

        private QcDepletionEfficiencyLinePlot() { }

        /// <summary>
        /// The title is passed as empty and the legend is always hidden.
        /// </summary>
        public QcDepletionEfficiencyLinePlot(
            Enum[] yValues,
            string yLabel,
            bool normalize = false,
            bool logScale = false,
            DataMode[] supportedDataModes = null
        ) :
            base(yValues, yLabel, "", normalize, logScale: logScale, hideLegend: true, supportedDataModes: supportedDataModes)
        {

        }

        protected override void doInitializePlot(RunData[] qcRuns, Dictionary<string, QcKitPeptide> qcPeptides)
        {
            // The base call must come first because it creates the LineSeries for each y value
            // that doLoadData writes into.
            base.doInitializePlot(qcRuns, qcPeptides);

            initializePlot(qcPeptides);
            // build up lists of not found peptides
            HashSet<string> lostPeptidesMap = new HashSet<string>();
            for (int i = 0; i < qcRuns.Length; i++)
            {
                QCReader reader = new QCReader("");
                // Only assay entries for the kit peptide ids are requested from the run file.
                List<QCAssay> current = reader.getQCAssayEntries(qcRuns[i].File, new HashSet<string>(qcPeptides.Keys));
                HashSet<string> foundIds = new HashSet<string>();

                foreach (QCAssay q in current)
                {
                    // A peptide counts as found only when its EG_IsIdentified value parses to
                    // exactly 1; a value that is not an integer makes int.Parse throw.
                    if (int.Parse(q.Values[QcEnum.EG_IsIdentified].ToString()) == 1)
                    {
                        foundIds.Add(q.MId);
                    }
                }

                int recordedLossCounter = 0;
                // Every kit peptide missing from foundIds counts as lost; for example, with 10 kit
                // peptides and 7 identified, the run gets 3.
                foreach (string id in qcPeptides.Keys.ToList())
                {
                    if (!foundIds.Contains(id))
                    {
                        lostPeptidesMap.Add(id);
                        recordedLossCounter++;
                    }
                }

                qcRuns[i].NumPeptidesNotFound = recordedLossCounter;
            }
        }

        private void initializePlot(Dictionary<string, QcKitPeptide> qcPeptides)
        {
            // The groups are cleared so that re-initializing with another peptide set does not
            // keep entries from the previous one; keys come from a dictionary, so Add cannot meet
            // a duplicate.
            depRatioCalculator.depleted.Clear();
            depRatioCalculator.control.Clear();
            foreach (KeyValuePair<string, QcKitPeptide> p in qcPeptides)
            {
                object value;
                if (p.Value.TryGetValue("DepletionStatus", out value))
                {
                    // Matching ignores case against the enum names, and a peptide whose status
                    // matches neither class joins no group.
                    if (value.ToString().Equals(QcDepletionClasses.Depleted.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        depRatioCalculator.depleted.Add(p.Key, p.Value);
                    }
                    else if (value.ToString().Equals(QcDepletionClasses.Control.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        depRatioCalculator.control.Add(p.Key, p.Value);
                    }
                }
                if (p.Value.TryGetValue("PercentNonDepleted", out value))
                {
                    // Equals is used because NaN == NaN is false, while double.Equals treats NaN
                    // as equal to NaN; the value is written only while the calculator's percentage
                    // is still NaN.
                    if (depRatioCalculator.nonDepletionPercent.Equals(Double.NaN))
                    {
                        Util.TrySafeParse(value.ToString(), false, out depRatioCalculator.nonDepletionPercent);
                    }
                }
            }
        }

        protected override void doLoadData(RunData rd, int index, Dictionary<string, QcKitPeptide> idFilter)
        {
            buildRunMeta(rd, index);

            try
            {
                // Only the first y value is plotted, and the ratio is scaled to percent, so 0.35
                // becomes 35.
                lineSeriesData[yValues[0]].addYValueAt(depRatioCalculator.getDepletionRatio(rd.File, idFilter, yValues[0]) * 100, index);
                lineSeriesData[yValues[0]].addXValueAt(index + 1, index);
            }
            catch (Exception e)
            {
                // Any failure in the calculation is written to the console, and the point for this
                // run is not written.
                Console.WriteLine(e.ToString());
            }
        }

    }
}
