/*
 * Draws a scatter plot of one QC value against another, with one data set per run. doLoadData
 * reads both values for each peptide from the run file and caches the RunData by file path.
 * doBuild looks up each requested run in that cache and plots the runs whose x and y arrays exist
 * and have equal lengths. It then empties the cache, so the runs must be loaded again before every
 * build. The settings are saved through QCPlotSerializableDictionary, and an older pipe-separated
 * format is still accepted when reading.
 */
using ChartLib;
using ChartLib.Elements;
using ChartLib.Lib.Enums;
using QualityControl.QCReaderNS;
using QualityControl.QcPanels;
using System;
using System.Collections.Generic;
using EnvironmentVariables;
using ZedGraph;

namespace QualityControl.GUI.PlotElements
{
    public class QCDotPlot : AQCPlot
    {
        /// <summary>
        /// Exactly one QC value per axis, unlike the line plot's array of y values.
        /// </summary>
        private Enum yValues;
        private Enum xValues;
        private string yLabel;
        private string xLabel;
        private bool showLines;
        /// <summary>
        /// Passed to the reader to decide whether NaN entries are kept in the value arrays.
        /// </summary>
        private bool allowNanValues;
        private LineChartPanel chart = new LineChartPanel(OneDataPointBehavior.SHOW_AS_POINT);
        /// <summary>
        /// Cache keyed by run file path, filled by doLoadData and cleared at the end of every
        /// doBuild.
        /// </summary>
        private Dictionary<string, RunData> runData = new Dictionary<string, RunData>();

        /// <summary>
        /// The public constructor chains to this one, so the chart is added to the panel before any
        /// setting is applied.
        /// </summary>
        private QCDotPlot()
        {
            chart.Dock = System.Windows.Forms.DockStyle.Fill;
            chartMainPanel.Controls.Add(chart);
        }

        public QCDotPlot(
            Enum xValues,
            Enum yValues,
            string xLabel = null,
            string yLabel = null,
            bool showLines = false,
            bool allowNAN = false,
            bool showLegend = true,
            bool useLogScale = false,
            int alphaChannel = 255
        ) :
            this()
        {
            this.yValues = yValues;
            this.xValues = xValues;
            this.allowNanValues = allowNAN;
            this.yLabel = yLabel;
            this.showLines = showLines;
            // A null label falls back to the enum's display name, while an empty string is kept as
            // given.
            this.xLabel = xLabel != null ? xLabel : xValues.GetDisplayName();
            this.yLabel = yLabel != null ? yLabel : yValues.GetDisplayName();
            chart.setAlphaChannel(alphaChannel);
            chart.Dock = System.Windows.Forms.DockStyle.Fill;
            UseLogScale = useLogScale;
            chart.showLegend(showLegend);
        }

        /// <summary>
        /// Needs no per-build setup, because all state lives in the runData cache.
        /// </summary>
        protected override void doInitializePlot(RunData[] qcRuns, Dictionary<string, QcKitPeptide> qcPeptides)
        {

        }

        protected override void doNormalize()
        {
            // no normalization impl.
        }

        private bool UseLogScale { get; set; }

        protected override void doLoadData(RunData rd, int index, Dictionary<string, QcKitPeptide> qcKitPeptides)
        {
            QCReader reader = new QCReader("");
            // Both enums are read in a single pass, with no assay-value or kit-meta filter.
            rd.SimpleValueData = reader.getSimpleValuesByID(new Enum[] { this.xValues, this.yValues }, rd.File, qcKitPeptides, null, null, allowNanValues);
            runData[rd.File] = rd;
        }

        protected override void doBuild(string[] qcRuns, Dictionary<string, QcKitPeptide> qcKitPeptides)
        {
            bool atLeastOneData = false;
            // The legend appears only when it is not hidden and fewer than 10 runs are plotted.
            chart.showLegend(!HideLegend && qcRuns.Length < 10);

            for (int i = 0; i < qcRuns.Length; i++)
            {
                RunData rd = null;
                // A run that was never loaded leaves rd null and is skipped.
                runData.TryGetValue(qcRuns[i], out rd);

                if (rd != null && rd.SimpleValueData.ContainsKey(this.xValues) && rd.SimpleValueData.ContainsKey(this.yValues))
                {
                    double[] xvals = Util.convertFloatsToDoubles(rd.SimpleValueData[this.xValues]);
                    double[] yvals = Util.convertFloatsToDoubles(rd.SimpleValueData[this.yValues]);

                    // x and y must have the same length to pair into points; a run that fails this
                    // is dropped without error.
                    if (xvals.Length == yvals.Length)
                    {
                        // The point size shrinks with the point count as 8 − ln(n), with a floor
                        // of 2: 20 points give about 5.0, while 1000 points give 1.1, which is
                        // raised to 2.
                        float pointSize = (float)Math.Max(2, 8 - Math.Log(xvals.Length));

                        chart.addData(new DataSet(
                            xvals,
                            yvals,
                            rd.Name,

                            showLines
                        , false,
                        null
                        , System.Drawing.Drawing2D.DashStyle.Solid, null, pointSize
                        ));

                        // The labels are set again for each plotted run, with the same values each
                        // time.
                        chart.setXLabel(xLabel);
                        chart.setYLabel(yLabel);
                        chart.setTitle("");
                        atLeastOneData = true;
                    }
                }
            }
            chart.setLogScale(UseLogScale);
            // The cache is cleared before the no-data check, so it is also empty after the
            // exception is thrown.
            runData.Clear();
            if (!atLeastOneData)
            {
                throw new QCPlottingException("Selected runs do not contain the selected data.");
            }
            chart.resetAxis();
        }

        public override void reset()
        {
            chart.clear();
        }

        public override string getName()
        {
            return "Dot Plot";
        }

        /// <summary>
        /// Saves the axis variables, the labels, the line setting and the log setting; legend
        /// visibility, NaN handling and alpha are not saved.
        /// </summary>
        public override string ToParsableString()
        {
            return new QCPlotSerializableDictionary()
            {
                QCVariablesXAxis = new Enum[] { this.xValues },
                QCVariablesYAxis = new Enum[] { this.yValues },
                XLabel = xLabel,
                YLabel = yLabel,
                ShowLines = showLines,
                UseLogScale = UseLogScale
            }.Serialize();
        }

        /// <summary>
        /// Any exception from the dictionary format makes Parse retry with the pipe-separated
        /// format.
        /// </summary>
        public override void Parse(string code)
        {
            try
            {
                QCPlotSerializableDictionary dict = QCPlotSerializableDictionary.Parse(code);
                this.xValues = dict.QCVariablesXAxis[0];
                this.yValues = dict.QCVariablesYAxis[0];
                this.yLabel = dict.YLabel;
                this.xLabel = dict.XLabel;
                this.showLines = dict.ShowLines;
                this.UseLogScale = dict.UseLogScale;
            }
            catch
            {
                //try old format;
                ParseOld(code);
            }
        }
        /// <summary>
        /// Expects "x|y|xLabel|yLabel|showLines" with an optional sixth log-scale field. With fewer
        /// than 5 fields only HideLegend is reset, and a bad boolean makes Boolean.Parse throw.
        /// </summary>
        public void ParseOld(string code)
        {
            string[] split = code.Split('|');
            HideLegend = false;
            if (split.Length >= 5)
            {
                this.xValues = QCManager.getInstance().parseEnum(split[0]);
                this.yValues = QCManager.getInstance().parseEnum(split[1]);
                this.xLabel = split[2];
                this.yLabel = split[3];
                this.showLines = Boolean.Parse(split[4]);

                // The log flag is read only when there are exactly six fields.
                if (split.Length == 6)
                {
                    UseLogScale = Boolean.Parse(split[5]);
                }
            }
        }

        public override string getId()
        {
            // The id combines both axis enums, so two dot plots on the same pair of values get the
            // same id.
            return xValues.ToString() + ":" + yValues.ToString();
        }

        public override Enum[] getVariables()
        {
            // The y value is listed before the x value.
            return new Enum[] { yValues, xValues };
        }
    }
}
