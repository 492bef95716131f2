/*
 * Draws one line per QC kit peptide across the selected runs: the x value is the run position from
 * 1 to n, and the y value is one chosen assay value. doBuild first marks tagged runs with boxes,
 * then creates an empty series for each peptide that passes the kit metadata filter. It then reads
 * each run's assay entries to fill the series and applies the virtual filter and color choice.
 * Points that are out of order are blanked, the optional normalization is applied, and every
 * series with at least one point is drawn. Subclasses change which peptides are shown, their
 * colors and their legend names through filter, getPeptideColors and getPeptideLegendName. The
 * settings round-trip through ToParsableString and Parse, and an older pipe-separated format is
 * still accepted.
 */
using ChartLib;
using ChartLib.Coloring;
using ChartLib.Elements;
using ChartLib.XYScatter;
using GuiTemplates;
using QualityControl.QCReaderNS;
using QualityControl.QcPanels;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace QualityControl.GUI.PlotElements
{
    public class QCRunBasedPeptideLinePlot : QCRunBasedLinePlot
    {
        #region constructors
        protected QCRunBasedPeptideLinePlot() : base() { }
        /// <summary>
        /// The single yValue is wrapped in an array, and doBuild reads only yValues[0].
        /// </summary>
        public QCRunBasedPeptideLinePlot(Enum yValue, string yLabel, 
            bool normalize = false, 
            bool logScale = false, 
            DataMode[] supportedDataModes = null,
            PlotFilter.PlotQcAssayValueFilter[] variableFilters = null,
            Dictionary<string, string> kitMetaFilter = null) : base(new Enum[] { yValue }, yLabel, "", normalize, logScale, true, supportedDataModes, variableFilters, kitMetaFilter) { }
        #endregion

        #region necessary overrides
        protected override void doBuild(string[] qcRuns, Dictionary<string, QcKitPeptide> qcKitPeptides)
        {
            Dictionary<string, LineSeries> cmidToYvalue = new Dictionary<string, LineSeries>();
            HashSet<string> allCmids = new HashSet<string>();

            chart.setYLabel(this.yLabel);
            chart.setXLabel("Run");
            chart.setTitle("");

            #region draw average intensity (analyte median) box
            // Each run with cached data and a non-empty Tag gets a dashed box spanning the full
            // chart height, centered on its x position. For example, run index 0 gets a box from
            // x=0.6 to x=1.4.
            for(int i = 0; i < qcRuns.Length; i++)
            {                
                RunData data = getRunDataEntryFromCache(qcRuns[i]);
                if (data != null)
                {
                    string separationTag = data.Tag;
                    if (!string.IsNullOrEmpty(separationTag))
                    {
                        chart.addBoxItem(i - 0.4 + 1, 0, 0.8, 1.0, ZedGraph.CoordType.XScaleYChartFraction, TemplateColors.TELVOTRO_LIGHT_BLUE, Color.FromArgb(150, TemplateColors.TELVOTRO_LIGHT_BLUE), System.Drawing.Drawing2D.DashStyle.Dash);
                    }
                }
            }
            #endregion

            #region all cmids
            if (qcKitPeptides != null)
            {
                foreach (KeyValuePair<string, QcKitPeptide> kvp in qcKitPeptides)
                {
                    QcKitPeptide cmid = kvp.Value;

                    //apply the optional filter for the meta data
                    bool applyThisCmid = true;
                    // A peptide is kept only if it has every filter key and each stored value
                    // equals the filter value, ignoring case. A null or empty filter keeps every
                    // peptide.
                    if (kitMetaFilter != null)
                    {
                        foreach (KeyValuePair<string, string> filterDic in kitMetaFilter)
                        {
                            object value;
                            if (!cmid.TryGetValue(filterDic.Key, out value) || !value.ToString().Equals(filterDic.Value, StringComparison.OrdinalIgnoreCase))
                            {
                                applyThisCmid = false;
                            }
                        }
                    }
                    if (applyThisCmid)
                    {
                        // Each series has one slot per run, so run index i fills slot i. The label
                        // comes from the external id through the virtual legend-name hook.
                        cmidToYvalue[kvp.Key] = new LineSeries(qcRuns.Length, "");
                        cmidToYvalue[kvp.Key].LineSeriesLabel = getPeptideLegendName(cmid.getExternalId());
                        allCmids.Add(kvp.Key);
                    }
                }
            }
            #endregion

            #region peptide values
            for(int i = 0; i < qcRuns.Length; i++)
            {
                QCReader reader = new QCReader("");
                reader.getRunData(qcRuns[i]);
                // Only the kit peptides that passed the metadata filter are requested for this
                // run.
                List<QCAssay> assayEntries = reader.getQCAssayEntries(qcRuns[i], allCmids);

                try
                {
                    foreach (QCAssay q in assayEntries)
                    {
                        // Without a kit dictionary, a series is created on first sight of each MId
                        // and labeled with that MId.
                        if (qcKitPeptides == null && !cmidToYvalue.ContainsKey(q.MId))
                        {
                            cmidToYvalue[q.MId] = new LineSeries(qcRuns.Length, q.MId);
                        }

                        if (cmidToYvalue.ContainsKey(q.MId))
                        {
                            // A missing value is stored as NaN, so the line shows a gap for that
                            // run instead of a zero.
                            if (q.Values.ContainsKey(yValues[0]))
                            {
                                cmidToYvalue[q.MId].addYValueAt(EnvironmentVariables.Util.SafeParse(q.Values[yValues[0]].ToString()), i);
                            }
                            else
                            {
                                cmidToYvalue[q.MId].addYValueAt(double.NaN, i);
                            }

                            // The x value is the 1-based run position, which the ordering check
                            // below relies on.
                            cmidToYvalue[q.MId].addXValueAt(i + 1, i);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
            // Filtering happens after reading, and only ids in the result get colors and lines.
            allCmids = filter(allCmids);
            #endregion

            #region colors
            Dictionary<string, Color> colors = getPeptideColors(allCmids);
            #endregion

            #region add line to chart
            bool validLinesInDataset = false;
            HashSet<string> legendTitles = new HashSet<string>();
            foreach (KeyValuePair<string, LineSeries> kvp in cmidToYvalue)
            {
                string cmid = kvp.Key;

                LineSeries series = kvp.Value;
                if (allCmids.Contains(cmid))
                {
                    #region Y
                    double[] y = series.Y;
                    double[] x = series.X;

                    // Each x[i] is compared with the previous slot, which has already been
                    // rewritten to i. A slot that was filled properly holds i+1 and stays. A slot
                    // holding i or less was not filled for its run, so its y becomes NaN. Finally
                    // every x is forced to i+1.
                    for (int i = 1; i < x.Length; i++)
                    {
                        if (x[i] <= x[i - 1])
                        {
                            y[i] = double.NaN;
                        }
                        x[i] = i + 1;
                    }
                    #endregion

                    string identifier = series.LineSeriesLabel;

                    #region Y NORMALIZATION
                    // Normalization is applied per line over its own y values.
                    if (normalize)
                    {
                        y = PelbeRex.Stats.Stats.standardNormalize(y);
                    }
                    #endregion

                    #region add new line
                    int numPointsInLine = 0;
                    for (int i = 0; i < y.Length; i++)
                    {
                        numPointsInLine += double.IsNaN(y[i]) ? 0 : 1;
                    }

                    // Lines with no non-NaN points are skipped, so a peptide missing from every
                    // run adds nothing.
                    if (numPointsInLine >= 1)
                    {
                        Color? color = colors.ContainsKey(kvp.Key) ? (Color?)colors[kvp.Key] : null;
                        //only show same line once in legend
                        string title = "";
                        // Several series can share a label, for example through the legend-name
                        // hook. Only the first one gets a legend title, and the rest get an empty
                        // title.
                        if (!legendTitles.Contains(identifier))
                        {
                            legendTitles.Add(identifier);
                            title = identifier;
                        }

                        chart.addData(new DataSet(x, y, title, true, false, color, System.Drawing.Drawing2D.DashStyle.Solid, null, 7.2f, ZedGraph.SymbolType.None));
                        validLinesInDataset = true;
                    }
                    #endregion
                }
            }
            #endregion

            // If no line had any valid point, the build fails with a message for the user instead
            // of showing an empty chart.
            if (!validLinesInDataset)
            {
                throw new QCPlottingException("Selected runs did not contain enough valid data points.\nTry a different selection.");
            }

            #region adjust Zoom range
            chart.DefaultZoomLevel = null;
            chart.resetAxis();
            #endregion

            #region look niec
            // The offset pads both ends by 1% of the run count. For example, 10 runs give an
            // offset of 0.1 and a range from 0.9 to 10.1. The lower bound is clamped at 0 once
            // there are 100 or more runs.
            if (qcRuns.Length > 1)
            {
                chart.GraphPane.XAxis.Type = ZedGraph.AxisType.Linear;
                double offset = (double)qcRuns.Length * 0.01;
                chart.setZoom(Math.Max(1 - offset, 0), qcRuns.Length + offset, null, null);
                chart.DefaultZoomLevel = new GenericTELVOTROChartPanel.ZoomSetting(Math.Max(1 - offset, 0), qcRuns.Length + offset, null, null);
            }
            else
            {
                // With a single run, a text axis is used and no default zoom is set.
                chart.GraphPane.XAxis.Type = ZedGraph.AxisType.Text;
                chart.DefaultZoomLevel = null;
            }
            chart.resetAxis();
            #endregion
        }

		public override void reset()
        {
            this.chart.clear();
        }
        #endregion

        #region optional overrides
        protected virtual HashSet<string> filter(HashSet<string> allCmids)
        {
            return allCmids;
        }

        protected override bool allowNormalDistributionMarkerLines()
        {
            return false;
        }

        /// <summary>
        /// Generates one color per id and assigns them in enumeration order. The count check guards
        /// against the generator returning fewer colors than requested.
        /// </summary>
        protected virtual Dictionary<string, Color> getPeptideColors(HashSet<string> cmids)
        {
            Color[] colors = new ColorGenerator().getColors(cmids.Count, 255);
            Dictionary<string, Color> ret = new Dictionary<string, Color>();
            foreach (string cmid in cmids)
            {
                if (ret.Count < colors.Length)
                {
                    ret[cmid] = colors[ret.Count];
                }
            }
            return ret;
        }

        protected virtual string getPeptideLegendName(string id)
        {
            return id;
        }
        #endregion

        #region get name
        public override string getName()
        {
            return "Peptide Line Plot: " + this.PlotTitle;
        }
        #endregion

        #region parse/export
        /// <summary>
        /// Serializes the y variables, label, normalize and log-scale flags, kit filter and value
        /// filter; Parse reads the same fields back.
        /// </summary>
        public override string ToParsableString()
        {
            return new QCPlotSerializableDictionary() { QCVariablesYAxis = this.yValues, YLabel = this.yLabel, Normalize = this.normalize, UseLogScale = this.logScale, KitMetaFilter = kitMetaFilter, YAxisValueFilter = valueFilter }.Serialize();
        }

        /// <summary>
        /// If the serialized form fails to parse for any reason, the older pipe format is tried
        /// instead. Errors from ParseOld, such as a bad bool, are not caught.
        /// </summary>
        public override void Parse(string code)
        {
            try
            {
                QCPlotSerializableDictionary dic = QCPlotSerializableDictionary.Parse(code);
                this.yValues = dic.QCVariablesYAxis;
                this.yLabel = dic.YLabel;
                this.normalize = dic.Normalize;
                this.logScale = dic.UseLogScale;
                this.kitMetaFilter = dic.KitMetaFilter;
                this.valueFilter = dic.YAxisValueFilter;
                this.chart.UseLogScale = this.logScale;
            }
            catch
            {
                ParseOld(code);
            }
        }

        /// <summary>
        /// The older format has 4 or 5 pipe-separated fields: the enum name, label, normalize flag
        /// and log flag, plus an optional kit filter. With any other field count, only HideLegend
        /// is changed.
        /// </summary>
        public void ParseOld(string code)
        {
            string[] splits = code.Split('|');
            HideLegend = false; //defaulting this to false for backwards compatibility
            if (splits.Length == 5)
            {
                this.yValues = new Enum[] { QCManager.getInstance().parseEnum(splits[0]) };
                this.yLabel = splits[1];
                this.normalize = bool.Parse(splits[2]);
                this.logScale = bool.Parse(splits[3]);
                // The kit filter has the form "key:value;key:value". An entry without exactly one
                // ':' is skipped, and a repeated key keeps its last value.
                string[] kitFilters = splits[4].Split(';');
                this.kitMetaFilter = new Dictionary<string, string>();
                for (int i = 0; i < kitFilters.Length; i++)
                {
                    string[] args = kitFilters[i].Split(':');
                    if (args.Length == 2)
                    {
                        this.kitMetaFilter[args[0]] = args[1];
                    }
                }
            }
            else if (splits.Length == 4)
            {
                this.yValues = new Enum[] { QCManager.getInstance().parseEnum(splits[0]) };
                this.yLabel = splits[1];
                this.normalize = bool.Parse(splits[2]);
                this.logScale = bool.Parse(splits[3]);
            }
        }
        #endregion
    }
}
