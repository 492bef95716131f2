/*
 * Draws one box per selected run, built from every value that run holds for a single metric. The
 * lifecycle is as follows: doInitializePlot clears stored values, doLoadData reads each run's
 * values into runValues keyed by file, and doBuild lays out the boxes in selection order.
 * doNormalize does nothing, so boxes show values exactly as read. The metric, axis label and
 * log-scale setting are the plot's whole state. They round-trip through ToParsableString and
 * Parse.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ChartLib.Elements.BoxPlot;
using QualityControl.QCReaderNS;
using QualityControl.QcPanels;
using ZedGraph;

namespace QualityControl.GUI.PlotElements
{
    /// <summary>
    /// One box per run over all values a run holds for one metric (e.g. every fragment intensity),
    /// run n at x = n + 1 like the other run-based plots.
    /// </summary>
    public class QCRunBasedBoxPlot : ARunBasedQCPlot
    {
        private Enum yValue;
        private string yLabel;
        private BoxPlotPanel chart = new BoxPlotPanel();
        /// <summary>
        /// Keyed by the run's file path; the values are the raw floats for yValue.
        /// </summary>
        private Dictionary<string, float[]> runValues = new Dictionary<string, float[]>();

        /// <summary>
        /// Leaves yValue and yLabel null. Parse must run before the plot is used, as it does when
        /// GuiCompiler rebuilds a plot.
        /// </summary>
        private QCRunBasedBoxPlot() : base(true)
        {
            chart.Dock = DockStyle.Fill;
            chartMainPanel.Controls.Add(chart);
        }

        public QCRunBasedBoxPlot(Enum yValue, string yLabel, bool logScale = false) : this()
        {
            this.yValue = yValue;
            this.yLabel = yLabel;
            chart.UseLogScale = logScale;
        }

        protected override ZedGraphControl getZedgraphControl()
        {
            return chart.getGraphControl();
        }

        protected override bool IsShowPointValues()
        {
            return chart.ShowPointValues;
        }

        protected override void addUserToolstripItem(IEnumerable<ToolStripMenuItem> items)
        {
            chart.setCustomMenuStripItems(items);
        }

        protected override void doInitializePlot(RunData[] qcRuns, Dictionary<string, QcKitPeptide> qcPeptides)
        {
            // Clearing drops values from runs in an earlier selection.
            runValues.Clear();
            initializeRunData(qcRuns);
        }

        protected override void doLoadData(RunData rd, int index, Dictionary<string, QcKitPeptide> idFilter)
        {
            buildRunMeta(rd, index);
            // A run with no values for yValue gets no entry, so doBuild later finds null for it.
            Dictionary<Enum, float[]> values = new QCReader("").getSimpleValuesByID(new Enum[] { yValue }, rd.File, idFilter);
            float[] runValue;
            if (values != null && values.TryGetValue(yValue, out runValue))
            {
                runValues[rd.File] = runValue;
            }
        }

        protected override void doNormalize()
        {
        }

        /// <summary>
        /// A run without at least two values gets an empty slot; with no box at all the plot
        /// shows an error.
        /// </summary>
        protected override void doBuild(string[] qcRuns, Dictionary<string, QcKitPeptide> idFilter)
        {
            chart.clear();
            chart.setYLabel(yLabel);
            chart.setXLabel("Run");
            bool anyBox = false;
            for (int i = 0; i < qcRuns.Length; i++)
            {
                float[] values;
                // On a miss, values stays null and the entry gets an empty slot rather than being
                // skipped. This keeps the x positions aligned with run order.
                runValues.TryGetValue(qcRuns[i], out values);
                RunData rd = getRunDataEntryFromCache(qcRuns[i]);
                // For example, the third selected run (i = 2) is labelled "3".
                BoxPlotDataEntry entry = new BoxPlotDataEntry(values, (i + 1).ToString(), rd != null ? rd.Name : "");
                anyBox = anyBox || entry.IsValid;
                chart.addChartData(entry);
            }
            if (!anyBox)
            {
                throw new QCPlottingException("Selected runs did not contain enough valid data points!\nTry a different selection.");
            }
            chart.refreshChart();
        }

        public override void reset()
        {
            chart.clear();
        }

        public override string getName()
        {
            return "Box Plot: " + yLabel;
        }

        public override string getId()
        {
            // Adding yValue keeps the id distinct when two plots share a label but show different
            // metrics.
            return getName() + ":" + yValue;
        }

        public override Enum[] getVariables()
        {
            return new Enum[] { yValue };
        }

        public override string ToParsableString()
        {
            return new QCPlotSerializableDictionary()
            {
                QCVariablesYAxis = new Enum[] { yValue },
                YLabel = yLabel,
                UseLogScale = chart.UseLogScale
            }.Serialize();
        }

        public override void Parse(string code)
        {
            QCPlotSerializableDictionary dict = QCPlotSerializableDictionary.Parse(code);
            // Only the first y variable is read back, matching the single one written by
            // ToParsableString.
            yValue = dict.QCVariablesYAxis[0];
            yLabel = dict.YLabel;
            chart.UseLogScale = dict.UseLogScale;
        }
    }
}
