/*
 * Serves as the base line plot that draws one point per run for each selected QC value.
 * doInitializePlot creates one LineSeries per y value, sized to the run count. doLoadData reduces
 * each run's filtered per-peptide values with the active DataMode to one y value at x = index + 1,
 * and writes NaN when nothing was read. doNormalize either turns the series into z-scores or
 * computes the mean and standard deviation for the marker lines. doBuild draws the highlight boxes
 * for tagged runs and the series, and sets the zoom from the mu and sigma1 values that doNormalize
 * left. The settings are saved through QCPlotSerializableDictionary, and an older pipe-separated
 * format is still accepted when reading.
 */
using PelbeRex;
using ChartLib;
using ChartLib.Elements;
using ChartLib.XYScatter;
using ChartLib.Lib.Enums;
using QualityControl.Enums;
using QualityControl.GUI.PlotElements.PlotFilter;
using QualityControl.QCReaderNS;
using QualityControl.QcPanels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using EnvironmentVariables;
using ZedGraph;

namespace QualityControl.GUI.PlotElements
{
    /// <summary>
    /// Subclasses replace the loading steps and can override the getColorForSeries and
    /// allowNormalDistributionMarkerLines hooks.
    /// </summary>
    public class QCRunBasedLinePlot : ARunBasedQCPlot
    {
        /// <summary>
        /// Each entry becomes one series and is also its key in lineSeriesData.
        /// </summary>
        protected Enum[] yValues;
        protected string yLabel;
        protected bool normalize;
        protected bool logScale;

        /**
         * Mode for data extraction point by point
         * */
        protected DataMode dataMode = DataMode.MEDIAN;
        /// <summary>
        /// The first entry becomes the active dataMode in the constructor and in Parse.
        /// </summary>
        protected DataMode[] supportedDataModes;
        /**
         * Filter for data entries while parsing the raw data
         * */
        protected PlotQcAssayValueFilter[] valueFilter;
        /**
         * Filter for qc kit meta descriptions. Map stores key-values pairs.
         * We interpret the key as field delimta [that is not contained in the value], not contained in the field itself!
         * We interpret pairs  key:val as a Contains(val) statement that should be true for a particular element ( : not contained in val) 
         * */
        protected Dictionary<string, string> kitMetaFilter = new Dictionary<string, string>();

        protected LineChartPanel chart = new LineChartPanel(OneDataPointBehavior.SHOW_AS_POINT);
        /// <summary>
        /// Filled by doLoadData; doNormalize replaces the whole dictionary when normalizing.
        /// </summary>
        protected Dictionary<Enum, LineSeries> lineSeriesData = new Dictionary<Enum, LineSeries>();

        // mu and standard deviations for lines in plot
        private double mu;
        /// <summary>
        /// Reset to these defaults at the start of every doNormalize; in the z-score branch they
        /// stay as they are, so the marker lines sit at ±1 and ±1.96.
        /// </summary>
        private double sigma2 = 1.96;
        private double sigma1 = 1;
        private bool showNormalDistributionInformation = false;

        protected QCRunBasedLinePlot()
            : base(true)
        {
            chart.Dock = DockStyle.Fill;
            chartMainPanel.Controls.Add(chart);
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


        /// <summary>
        /// When no data modes are given, the mode list becomes just the field's initial MEDIAN,
        /// since the field is set before the constructor body runs.
        /// </summary>
        public QCRunBasedLinePlot(Enum[] yValues, string yLabel = "",
            string plotTitle = "",
            bool normalize = false,
            bool logScale = false,
            bool hideLegend = false,
            DataMode[] supportedDataModes = null,
            PlotQcAssayValueFilter[] plotFilter = null,
            Dictionary<string, string> kitMetaFilter = null
        ) :
            this()
        {
            this.yValues = yValues;
            this.yLabel = yLabel;
            this.normalize = normalize;
            this.logScale = logScale;
            this.supportedDataModes = supportedDataModes;
            if (this.supportedDataModes == null || this.supportedDataModes.Length == 0)
            {
                this.supportedDataModes = new DataMode[] { dataMode };
            }
            this.dataMode = this.supportedDataModes[0];
            this.valueFilter = plotFilter;
            this.kitMetaFilter = kitMetaFilter;
            this.HideLegend = hideLegend;
            // Legend visibility is set directly on the ZedGraph pane as well as stored in
            // HideLegend.
            getZedgraphControl().GraphPane.Legend.IsVisible = !HideLegend;
            this.PlotTitle = plotTitle;

            chart.UseLogScale = this.logScale;
        }

        protected override void doInitializePlot(RunData[] qcRuns, Dictionary<string, QcKitPeptide> qcPeptides)
        {
            foreach (Enum e in yValues)
            {
                // Each initialization replaces the series, which drops any points from an earlier
                // build.
                lineSeriesData[e] = new LineSeries(qcRuns.Length);
            }
            initializeRunData(qcRuns);
        }

        protected override void doLoadData(RunData rd, int index, Dictionary<string, QcKitPeptide> qcKitPeptides)
        {
            buildRunMeta(rd, index);
            QCReader reader = new QCReader("");
            // The last argument is the same NaN-keeping flag that the dot plot passes; here it is
            // true only for the PERCENT_NOT_NA and PASSEDFILTER_COUNT modes.
            Dictionary<Enum, float[]> values = reader.getSimpleValuesByID(yValues, rd.File, qcKitPeptides,
                valueFilter, kitMetaFilter,
                this.dataMode == DataMode.PERCENT_NOT_NA || this.dataMode == DataMode.PASSEDFILTER_COUNT);
            foreach (Enum y in yValues)
            {
                // A missing or empty array still gets an entry (NaN), so each run keeps its own
                // index in the series.
                if (values.ContainsKey(y) && values[y].Length > 0)
                {
                    //calculate mean or median value
                    float yValue = dataMode.ProcessData(values[y]);
                    lineSeriesData[y].addYValueAt(yValue, index);
                }
                else
                {
                    // insert empty entry to prepare it for later
                    lineSeriesData[y].addYValueAt(double.NaN, index);
                }
                // x is 1-based, so the first run is drawn at x = 1.
                lineSeriesData[y].addXValueAt(index + 1, index);

            }
        }

        protected override void doBuild(string[] qcRuns, Dictionary<string, QcKitPeptide> idFilter)
        {
            chart.setYLabel(this.yLabel);
            chart.setXLabel("Run");
            chart.setTitle(this.PlotTitle);

            int nSeriesAdded = 0;

            // only one series -> only one color
            bool useSingleColor = lineSeriesData.Count == 1;

            // add intensity box for non-empty samples
            for (int i = 0; i < qcRuns.Length; i++)
            {
                // A run with a non-empty Tag gets a box 0.8 wide centred on its x and covering the
                // full chart height; run index 2 gets a box from 2.6 to 3.4.
                RunData runData = getRunDataEntryFromCache(qcRuns[i]);
                if (runData != null && !String.IsNullOrEmpty(runData.Tag))
                {
                    chart.addBoxItem(i - 0.4 + 1,
                        0, 0.8, 1, CoordType.XScaleYChartFraction, GuiTemplates.TemplateColors.TELVOTRO_LIGHT_BLUE,
                        Color.FromArgb(150, GuiTemplates.TemplateColors.TELVOTRO_LIGHT_BLUE), DashStyle.Dash);
                }
            }

            foreach (KeyValuePair<Enum, LineSeries> pair in lineSeriesData)
            {
                bool hasAtLeastOneDataPoint = false;
                // A series is drawn only if two consecutive values are both non-NaN, so [5, NaN,
                // 7] is dropped. With a single value, prevY starts at 0, so one non-NaN point is
                // enough.
                double prevY = pair.Value.Y.Length > 1 ? double.NaN : 0;
                for (int x = 0; x < pair.Value.Y.Length; x++)
                {
                    double val = pair.Value.Y[x];
                    if (!double.IsNaN(val) && !double.IsNaN(prevY))
                    {
                        hasAtLeastOneDataPoint = true;
                        break;
                    }
                    prevY = val;
                }
                if (hasAtLeastOneDataPoint && qcRuns.Length > 0)
                {
                    nSeriesAdded++;
                    // With only one series the hook's colour is ignored: it is black when there
                    // are several runs and gray for a single run.
                    Color? c = getColorForSeries(pair.Key);
                    if (useSingleColor)
                    {
                        c = qcRuns.Length > 1 ? Color.Black : Color.Gray;
                    }
                    chart.addData(new DataSet(pair.Value.X, pair.Value.Y, pair.Key.GetDisplayName(), true, false, c, DashStyle.Solid, null, 7.20f));
                }
            }

            // Throws when every series was dropped by the check above.
            if (nSeriesAdded <= 0)
            {
                throw new QCPlottingException("Selected runs did not contain enough valid data points!\nTry a different selection.");
            }

            // set default zoom
            chart.DefaultZoomLevel = null;
            chart.resetAxis();
            // The x range is padded by 1% of the run count on each side: 50 runs give 0.5, so the
            // range is 0.5 to 50.5. The lower bound never goes below 0, which matters once there
            // are more than 100 runs.
            double regularOffset = qcRuns.Length * 0.01;
            if (qcRuns.Length > 1)
            {
                chart.GraphPane.XAxis.Type = ZedGraph.AxisType.Linear;

                if (showNormalDistributionInformation)
                {
                    // With the marker lines shown, the y range is fixed at mu ± 3·sigma1; mu 10
                    // with sigma1 2 gives 4 to 16.
                    GenericTELVOTROChartPanel.ZoomSetting zs = new GenericTELVOTROChartPanel.ZoomSetting(Math.Max(1 - regularOffset, 0), qcRuns.Length + regularOffset, mu - 3 * sigma1, mu + 3 * sigma1);
                    chart.setZoom(zs);
                    chart.DefaultZoomLevel = zs;
                }
                else
                {
                    chart.setZoom(Math.Max(1 - regularOffset, 0), qcRuns.Length + regularOffset, null, null);
                    chart.DefaultZoomLevel = new GenericTELVOTROChartPanel.ZoomSetting(Math.Max(1 - regularOffset, 0), qcRuns.Length + regularOffset, null, null);
                }
            }
            else
            {
                // A single run uses a text axis and automatic zoom instead of the padded linear
                // range.
                chart.GraphPane.XAxis.Type = AxisType.Text;
                chart.DefaultZoomLevel = null;
                chart.resetAxis();
            }
        }

        protected virtual Color? getColorForSeries(Enum key)
        {
            return null;
        }

        public override void reset()
        {
            chart.clear();
        }

        public override string getName()
        {
            return "Line Plot: " + this.yLabel;
        }

        /// <summary>
        /// Always starts from default statistics, so the markers from a previous call do not carry
        /// over when neither branch succeeds.
        /// </summary>
        protected override void doNormalize()
        {
            mu = 0;
            sigma2 = 1.96;
            sigma1 = 1;
            showNormalDistributionInformation = false;
            bool allowed = false;
            
            try
            {
                if (normalize)
                {
                    Dictionary<Enum, LineSeries> newSeriesData = new Dictionary<Enum, LineSeries>();
                    foreach (KeyValuePair<Enum, LineSeries> pair in lineSeriesData)
                    {
                        // mu and sigma come from the non-NaN values only.
                        BasicNormalDistribution nd = new BasicNormalDistribution(pair.Value.Y.Where(y => !double.IsNaN(y)).ToArray());
                        double median = getQuantile(pair.Value.Y.ToList(), 0.5);
                        double q1 = getQuantile(pair.Value.Y.ToList(), 0.25);
                        double q3 = getQuantile(pair.Value.Y.ToList(), 0.75);
                        newSeriesData[pair.Key] = new LineSeries(pair.Value.X.Length);

                        for (int i = 0; i < pair.Value.Y.Length; i++)
                        {
                            double val = pair.Value.Y[i];
                            // Each value becomes a z-score: with mu 10 and sigma 2, the value 12
                            // becomes 1, and NaN stays NaN.
                            newSeriesData[pair.Key].addYValueAt((val - nd.getMu()) / nd.getSigma(), i);
                            newSeriesData[pair.Key].addXValueAt(pair.Value.X[i], i);
                        }
                    }

                    showNormalDistributionInformation = true;
                    allowed = true;

                    lineSeriesData = newSeriesData;

                }
                else if (lineSeriesData.Count == 1 && allowNormalDistributionMarkerLines())
                {
                    BasicNormalDistribution normalDistrubution = null;

                    foreach (KeyValuePair<Enum, LineSeries> pair in lineSeriesData)
                    {

                        // filter NaN and infinity
                        List<double> v = new List<double>();
                        for (int i = 0; i < pair.Value.Y.Length; i++)
                        {
                            double val = pair.Value.Y[i];
                            if (!double.IsNaN(val) && !double.IsInfinity(val))
                            {
                                v.Add(val);
                            }
                        }
                        normalDistrubution = new BasicNormalDistribution(v.ToArray());
                    }

                    mu = normalDistrubution.getMu();
                    sigma1 = normalDistrubution.getSigma();
                    // Here the outer lines are at 2·sigma, whereas in the z-score branch they stay
                    // at 1.96.
                    sigma2 = normalDistrubution.getSigma() * 2;

                    // A NaN mean or sigma, for example when there are no finite values, leaves the
                    // markers off.
                    if (!Double.IsNaN(mu) && !Double.IsNaN(sigma1))
                    {
                        showNormalDistributionInformation = true;
                        allowed = true;
                    }

                }

            }
            catch (Exception)
            {
                // Any exception from the statistics turns the markers off without showing an
                // error.
                showNormalDistributionInformation = false;
                allowed = false;
            }

            // The markers also need a positive sigma1, so a series of identical values or a NaN
            // sigma shows no lines.
            showNormalDistributionInformation = sigma1 > 0 ? allowed : false;
            // Log scale stays allowed unless the marker lines are drawn below.
            chart.AllowLogScale = true;
            if (showNormalDistributionInformation && allowNormalDistributionMarkerLines())
            {
                // create marker lines
                double starSpace = sigma1 * 6 * 0.02;
                chart.addTextItem("2σ", 0.02, mu + sigma2 + starSpace, CoordType.XChartFractionYScale, GuiTemplates.TemplateColors.TELVOTRO_RED, 12, true, AlignH.Left, AlignV.Center).FontSpec.Fill.IsVisible = true;
                chart.addTextItem("-2σ", 0.02, mu - (sigma2 + starSpace), CoordType.XChartFractionYScale, GuiTemplates.TemplateColors.TELVOTRO_RED, 12, true, AlignH.Left, AlignV.Center).FontSpec.Fill.IsVisible = true;

                chart.addTextItem("σ", 0.02, mu + (sigma1 + starSpace), CoordType.XChartFractionYScale, GuiTemplates.TemplateColors.TELVOTRO_GREEN, 12, true, AlignH.Left, AlignV.Center).FontSpec.Fill.IsVisible = true;
                chart.addTextItem("-σ", 0.02, mu - (sigma1 + starSpace), CoordType.XChartFractionYScale, GuiTemplates.TemplateColors.TELVOTRO_GREEN, 12, true, AlignH.Left, AlignV.Center).FontSpec.Fill.IsVisible = true;

                chart.addTextItem("μ", 0.02, mu + starSpace, CoordType.XChartFractionYScale, GuiTemplates.TemplateColors.TELVOTRO_BLUE, 12, true, AlignH.Left, AlignV.Center).FontSpec.Fill.IsVisible = true;

                chart.addLineItem(0, mu, 1, mu, CoordType.XChartFractionYScale, GuiTemplates.TemplateColors.TELVOTRO_BLUE, DashStyle.Dash, 2);
                chart.addLineItem(0, mu + sigma1, 1, mu + sigma1, CoordType.XChartFractionYScale, GuiTemplates.TemplateColors.TELVOTRO_GREEN, DashStyle.Dash, 2);
                chart.addLineItem(0, mu - sigma1, 1, mu - sigma1, CoordType.XChartFractionYScale, GuiTemplates.TemplateColors.TELVOTRO_GREEN, DashStyle.Dash, 2);
                chart.addLineItem(0, mu + sigma2, 1, mu + sigma2, CoordType.XChartFractionYScale, GuiTemplates.TemplateColors.TELVOTRO_RED, DashStyle.Dash, 2);
                chart.addLineItem(0, mu - sigma2, 1, mu - sigma2, CoordType.XChartFractionYScale, GuiTemplates.TemplateColors.TELVOTRO_RED, DashStyle.Dash, 2);
                chart.AllowLogScale = false;
            }
        }

        protected virtual bool allowNormalDistributionMarkerLines()
        {
            return true;
        }

        // simple quantile caluclation
        private double getQuantile(List<double> data, double q)
        {
            double[] allData = data.ToArray();
            Array.Sort(allData);
            int startIndex = 0;
            // exclude NaNs at the beginning
            for (int i = 0; i < allData.Length && double.IsNaN(allData[i]); i++)
            {
                startIndex = i + 1;
            }
            int index = Math.Min((int)((allData.Length - startIndex) * q + startIndex), allData.Length - 1);
            return allData[index];
        }

        /// <summary>
        /// Saves the whole set of supported data modes rather than only the active one.
        /// </summary>
        public override string ToParsableString()
        {
            return new QCPlotSerializableDictionary()
            {
                QCVariablesYAxis = yValues,
                YLabel = yLabel,
                Normalize = normalize,
                UseLogScale = logScale,
                DataModes = supportedDataModes,
                YAxisValueFilter = valueFilter,
                KitMetaFilter = kitMetaFilter,
                HideLegend = HideLegend,
                Title = PlotTitle
            }.Serialize();
        }

        public override void Parse(string code)
        {
            try
            {
                QCPlotSerializableDictionary dict = QCPlotSerializableDictionary.Parse(code);
                this.yValues = dict.QCVariablesYAxis;
                this.yLabel = dict.YLabel;
                this.normalize = dict.Normalize;
                this.logScale = dict.UseLogScale;
                this.supportedDataModes = dict.DataModes;
                // The active mode is reset to the first saved mode; an empty or null list throws,
                // which falls through to ParseOld.
                this.dataMode = supportedDataModes[0];
                this.valueFilter = dict.YAxisValueFilter;
                this.kitMetaFilter = dict.KitMetaFilter;
                this.HideLegend = dict.HideLegend;
                this.PlotTitle = dict.Title;
                chart.UseLogScale = this.logScale;
            }
            catch
            {
                //try old format;
                ParseOld(code);
            }
        }

        /// <summary>
        /// Expects "ys|yLabel|normalize|logScale" with an optional fifth data-mode field. With
        /// fewer than 4 fields only HideLegend changes.
        /// </summary>
        public void ParseOld(string code)
        {
            string[] split = code.Split('|');
            HideLegend = false;
            if (split.Length >= 4)
            {
                // The first and last character of the y field are dropped, and the rest is split
                // on ';' into enum names.
                split[0] = split[0].Substring(1, split[0].Length - 2);
                string[] yVals = split[0].Split(';');
                yValues = new Enum[yVals.Length];
                for (int i = 0; i < yVals.Length; i++)
                {
                    yValues[i] = QCManager.getInstance().parseEnum(yVals[i]);
                }
                yLabel = split[1];
                normalize = Boolean.Parse(split[2]);
                logScale = Boolean.Parse(split[3]);
            }

            // append datamode
            if (split.Length >= 5)
            {
                this.dataMode = (DataMode)int.Parse(split[4]);
                this.supportedDataModes = new DataMode[] { dataMode };
            }
        }

        /// <summary>
        /// The id starts from getName(), so with yLabel "Area" and values A and B it is "Line Plot:
        /// Area:A:B". Filter values follow after ':', and kit-meta pairs are added as "key|value;"
        /// with no leading separator.
        /// </summary>
        public override string getId()
        {
            string name = this.getName();
            foreach (Enum e in yValues)
            {
                if (string.IsNullOrEmpty(name))
                {
                    name = e.ToString();
                }
                else
                {
                    name = name + ":" + e.ToString();
                }

            }
            if (this.valueFilter != null)
            {
                foreach (PlotQcAssayValueFilter assayFilter in valueFilter)
                {
                    name += ":" + assayFilter.qcValue;
                }
            }
            if (kitMetaFilter != null)
            {
                foreach (KeyValuePair<string, string> x in kitMetaFilter)
                {
                    name += x.Key + "|" + x.Value + ";";
                }
            }
            return name;
        }

        /// <summary>
        /// Lists the y values first and then each filter's QC value; duplicates are not removed.
        /// </summary>
        public override Enum[] getVariables()
        {
            List<Enum> values = new List<Enum>();
            values.AddRange(yValues.ToList());
            if (valueFilter != null)
            {
                foreach (PlotQcAssayValueFilter filter in valueFilter)
                {
                    values.Add(filter.qcValue);
                }
            }
            return values.ToArray();
        }
    }
}
