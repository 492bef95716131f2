/*
 * Shows the inherited run-based line plot's per-metric values as stacked bars, one bar per run.
 * The constructor swaps the inherited chart control out of chartMainPanel for a stacked
 * BarChartPanel. The overridden hooks then point the base class at that panel's ZedGraph control,
 * point-value setting and menu items. doBuild reads the inherited lineSeriesData and makes each
 * metric one bar segment, and reset clears the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ChartLib;
using ChartLib.Elements;
using EnvironmentVariables;
using QualityControl.GUI.PlotElements.PlotFilter;
using QualityControl.QcPanels;
using ZedGraph;

namespace QualityControl.GUI.PlotElements
{
    /// <summary>
    /// The run-based line plot's values drawn as one stacked bar per run, one segment per metric
    /// (e.g. the PSM counts of each charge). Metrics without any value are left out.
    /// </summary>
    public class QCRunBasedStackedBarPlot : QCRunBasedLinePlot
    {
        /// <summary>
        /// The only chart shown on screen once the constructor has run; every override below goes
        /// through it.
        /// </summary>
        private BarChartPanel barChart = new BarChartPanel(1, BarType.Stack);

        private QCRunBasedStackedBarPlot() : this(new Enum[0], "")
        {
        }

        public QCRunBasedStackedBarPlot(Enum[] yValues, string yLabel,
            bool normalize = false,
            bool logScale = false,
            DataMode[] supportedDataModes = null,
            PlotQcAssayValueFilter[] plotFilter = null,
            bool allowRelative = true
        ) : base(yValues, yLabel, "", normalize, logScale, false, supportedDataModes, plotFilter)
        {
            barChart.AllowRelative = allowRelative;
            // The inherited chart is removed before barChart is added, so only barChart fills
            // chartMainPanel.
            chartMainPanel.Controls.Remove(chart);
            barChart.Dock = DockStyle.Fill;
            chartMainPanel.Controls.Add(barChart);
        }

        protected override ZedGraphControl getZedgraphControl()
        {
            return barChart.getGraphControl();
        }

        protected override bool IsShowPointValues()
        {
            return barChart.ShowPointValues;
        }

        protected override void addUserToolstripItem(IEnumerable<ToolStripMenuItem> items)
        {
            barChart.setCustomMenuStripItems(items);
        }

        protected override bool allowNormalDistributionMarkerLines()
        {
            return false;
        }

        protected override void doBuild(string[] qcRuns, Dictionary<string, QcKitPeptide> idFilter)
        {
            barChart.clear();
            barChart.setYLabel(yLabel);
            barChart.setXLabel("Run");
            barChart.setTitle(PlotTitle);
            // Labels are 1-based positions, not run names: three runs give "1", "2", "3".
            string[] runLabels = Enumerable.Range(1, qcRuns.Length).Select(i => i.ToString()).ToArray();
            List<DataSet> segments = new List<DataSet>();
            foreach (KeyValuePair<Enum, ChartLib.XYScatter.LineSeries> pair in lineSeriesData)
            {
                // A metric whose values are all NaN gets no segment and no legend entry.
                if (pair.Value.Y.Any(y => !double.IsNaN(y)))
                {
                    // NaN counts as 0, so each run still gets its bar: [2, NaN, 5] becomes [2, 0,
                    // 5].
                    double[] values = pair.Value.Y.Select(y => double.IsNaN(y) ? 0 : y).ToArray();
                    segments.Add(new DataSet(values, runLabels, pair.Key.GetDisplayName(), true, getColorForSeries(pair.Key)));
                }
            }
            // Reached when every metric was skipped above, which leaves nothing to draw.
            if (segments.Count == 0)
            {
                throw new QCPlottingException("Selected runs did not contain enough valid data points!\nTry a different selection.");
            }
            barChart.addData(segments);
            barChart.resetAxis();
        }

        public override void reset()
        {
            barChart.clear();
        }

        public override string getName()
        {
            return "Stacked Bar Plot: " + yLabel;
        }
    }
}
