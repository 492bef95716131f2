/*
 * Draws one or more ascending-sorted 1D data sets as overlaid histograms in a ZedGraph pane, with
 * an optional draggable x-range selection. refreshChart pools all sets and takes the largest bin
 * count the bin strategy proposes for any set. It derives one shared bin width from the overall
 * minimum and maximum, counts each set into those bins, and hands the counts to processDataSet,
 * which turns them into filled step curves. In shifted mode each bin is split into one slot per
 * data set, so bars stand side by side. The selection is kept as five points in a DataSet. A
 * SelectionPanel overlay reports a pixel rectangle, which is converted back to x values and drawn
 * as a box on the next refresh.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ChartLib.Elements.Histograms;
using GuiTemplates;
using ZedGraph;
using System;
using ChartLib.Coloring;

namespace ChartLib.Elements
{
    public class HistogramPanel : GenericTELVOTROChartPanel
    {
        #region Variables

        /// <summary>
        /// When true, each bin is split into equal slots, one per data set; the constructor always
        /// overwrites this default.
        /// </summary>
        private bool shifted = true;

        /// <summary>
        /// When true, bar heights are scaled so that each curve's area is 1 (count / total / bin
        /// width); otherwise raw counts are drawn.
        /// </summary>
        private bool homogenize = true;

        protected List<DataSet1D> chartData = new List<DataSet1D>();

        /// <summary>
        /// Proposes a bin count per data set; refreshChart uses the largest proposal across all
        /// sets.
        /// </summary>
        private AHistogramBinStrategy binStrategy = new OMBQuantileHistogramBinStrategy();

        private List<ToolStripItem> customMenuItems = new List<ToolStripItem>();

        protected ToolStripMenuItem shiftedItem = new ToolStripMenuItem();

        public event HistogramBuiltHandler HistogramBuilt;

        /// <summary>
        /// HistogramBuilding is raised before any curve is added and HistogramBuilt after
        /// AxisChange, both from refreshChart.
        /// </summary>
        public event HistogramBuiltHandler HistogramBuilding;

        public ColorGenerator colorGenerator = new ColorGenerator();

        /// <summary>
        /// Static, so it affects every panel; when set, refreshChart writes the bucket count into
        /// the chart corner.
        /// </summary>
        public static bool SHOW_NR_OF_BUCKETS_IN_PLOT = false;

        #endregion Variables

        #region Constructor

        public HistogramPanel(bool shifted = false, bool homogenize = true) : base()
        {
            this.shifted = shifted;
            this.homogenize = homogenize;
            this.setFontSize(12);
            graphControl.ZoomStepFraction = 0;
            shiftedItem.Text = "Use Shifted Bins";
            shiftedItem.Click += ShiftedItem_Click;
            this.setYLabel(homogenize ? "Frequency" : "Counts");
        }

        #endregion Constructor

        #region Selection

        public bool ShowSelection
        {
            get
            {
                return selection != null && selection.visible;
            }
            set
            {
                if (selection != null)
                {
                    selection.visible = value;
                    if (this.graphPane != null)
                        this.refreshChart();
                }
            }
        }

        public event ChartSelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Row 0 holds x values and row 1 y values of five points; the fifth repeats the first, so
        /// the outline is a closed rectangle.
        /// </summary>
        protected DataSet selection = new DataSet(new double[5], new double[5], "", true, true, TemplateColors.TELVOTRO_GREEN, DashStyle.Solid, null, 7.2f, SymbolType.None);

        private SelectionPanel selectionPanel;

        protected bool allowManualSelection;

        /// <summary>
        /// Must run before setSelection, adjust or LineChartPanel_Resize, since all of them use
        /// selectionPanel. Removing the handlers before adding them keeps repeated calls from
        /// doubling SelectionChanged and Resize handlers.
        /// </summary>
        public void InitSelectionPanel()
        {
            allowManualSelection = true;
            selectionPanel = new SelectionPanel();
            selectionPanel.Visible = false;
            selectionPanel.Dock = DockStyle.Fill;
            graphControl.MouseMove += LineChartPanel_MouseMove;
            this.ShowSelection = false;
            Controls.Add(selectionPanel);
            selectionPanel.BringToFront();
            selectionPanel.SelectionChanged -= selectionPanel_SelectionChanged;
            selectionPanel.SelectionChanged += selectionPanel_SelectionChanged;
            this.Resize -= LineChartPanel_Resize;
            this.Resize += LineChartPanel_Resize;
        }

        /// <summary>
        /// Only the left and right pixel edges matter: both are mapped back to x scale values and y
        /// is discarded. For example, a rectangle at X=100 with Width=50 becomes the scale values
        /// at pixels 100 and 150, and the selection width is their difference.
        /// </summary>
        private void selectionPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Rectangle rect = e.selection;
            double x1 = 0;
            double x2 = 0;
            double y = 0;
            graphPane.ReverseTransform(new PointF(rect.X, rect.Y), out x1, out y);
            graphPane.ReverseTransform(new PointF(rect.X + rect.Width, rect.Y), out x2, out y);
            setSelection((float)x1, (float)(x2 - x1));
            this.OnSelectionChanged(new ChartSelectionChangedEventArgs(x1, x2));
            this.refreshChart();
        }

        /// <summary>
        /// AxisChange runs first so the Y scale bounds read below are current. The Y scale is then
        /// frozen, so later autoscaling cannot move the box off its full-height span.
        /// </summary>
        public virtual void setSelection(float x, float width)
        {
            this.graphControl.AxisChange();
            //Points der x-Achse
            selection.dataPoints[0, 0] = x;
            selection.dataPoints[0, 1] = x;
            selection.dataPoints[0, 2] = x + width;
            selection.dataPoints[0, 3] = x + width;
            selection.dataPoints[0, 4] = selection.dataPoints[0, 0];
            //Points der y-Achse
            selection.dataPoints[1, 0] = (float)graphPane.YAxis.Scale.Min;
            selection.dataPoints[1, 1] = (float)graphPane.YAxis.Scale.Max;
            selection.dataPoints[1, 2] = (float)graphPane.YAxis.Scale.Max;
            selection.dataPoints[1, 3] = (float)graphPane.YAxis.Scale.Min;
            selection.dataPoints[1, 4] = selection.dataPoints[1, 0];
            graphPane.YAxis.Scale.MaxAuto = false;
            graphPane.YAxis.Scale.MinAuto = false;

            //Panel
            var leftBottom = graphPane.GeneralTransform(graphPane.XAxis.Scale.Min, graphPane.Y2Axis.Scale.Min, CoordType.AxisXY2Scale);
            var rightTop = graphPane.GeneralTransform(graphPane.XAxis.Scale.Max, graphPane.Y2Axis.Scale.Max, CoordType.AxisXY2Scale);
            selectionPanel.setBoundries((int)leftBottom.X, (int)rightTop.Y - 1, (int)rightTop.X, (int)leftBottom.Y - 1);
        }

        protected virtual void OnSelectionChanged(ChartSelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, e);
        }

        /// <summary>
        /// With no button pressed, the overlay is shown only when the pointer is within 7 pixels of
        /// either selection edge and vertically inside the plot. This lets the user drag the edges.
        /// </summary>
        private void LineChartPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.None && allowManualSelection && ShowSelection)
            {
                PointF PosStart = graphPane.GeneralTransform(selection.dataPoints[0, 0], graphPane.YAxis.Scale.Min, CoordType.AxisXYScale);
                PointF PosEnd = graphPane.GeneralTransform(selection.dataPoints[0, 2], graphPane.YAxis.Scale.Max, CoordType.AxisXYScale);
                // Screen Y grows downward, so PosStart (scale minimum) has the larger Y and PosEnd
                // the smaller.
                if ((e.X >= PosStart.X - 7 && e.X <= PosStart.X + 7) || (e.X >= PosEnd.X - 7 && e.X <= PosEnd.X + 7))
                    if (e.Y <= PosStart.Y && e.Y >= PosEnd.Y)
                        if (!selectionPanel.Visible)
                        {
                            adjust(selection.dataPoints[0, 0], selection.dataPoints[0, 2]);
                        }
            }
        }

        public void getSelection(out float x, out float width)
        {
            x = (float)selection.dataPoints[0, 0];
            width = (float)selection.dataPoints[0, 2] - x;
        }

        /// <summary>
        /// The bounds are refreshed before the overlay is shown, so it matches the current plot
        /// area; the rectangle carries only x position and width.
        /// </summary>
        private void adjust(double x1, double x2)
        {
            int start = getX(x1);
            int end = getX(x2);
            LineChartPanel_Resize(this, null);
            selectionPanel.setSelection(new Rectangle(start, 0, end - start, 0), false, AdjustmentMode.X_Axis);
            selectionPanel.Visible = true;
        }

        /// <summary>
        /// Converts an x scale value to a pixel column; getY below uses the Y2 axis instead of the
        /// Y axis.
        /// </summary>
        public int getX(double x)
        {
            var p = graphPane.GeneralTransform(x, 0, CoordType.AxisXYScale);
            return (int)p.X;
        }

        public int getY(double y)
        {
            var p = graphPane.GeneralTransform(0, y, CoordType.AxisXY2Scale);
            return (int)p.Y;
        }

        /// <summary>
        /// Keeps the overlay bounds in step with the plot rectangle whenever the panel resizes; the
        /// same computation as in setSelection.
        /// </summary>
        public void LineChartPanel_Resize(object sender, EventArgs e)
        {
            var leftBottom = graphPane.GeneralTransform(graphPane.XAxis.Scale.Min, graphPane.Y2Axis.Scale.Min, CoordType.AxisXY2Scale);
            var rightTop = graphPane.GeneralTransform(graphPane.XAxis.Scale.Max, graphPane.Y2Axis.Scale.Max, CoordType.AxisXY2Scale);
            selectionPanel.setBoundries((int)leftBottom.X, (int)rightTop.Y - 1, (int)rightTop.X, (int)leftBottom.Y - 1);
        }

        #endregion Selection

        #region Properties

        public bool Homogenize
        {
            get { return homogenize; }
            set { homogenize = value; }
        }

        /// <summary>
        /// Write-only; refreshChart takes colors from it only for data sets that have no userColor
        /// yet.
        /// </summary>
        public ColorGenerator ColorGenerator
        {
            set
            {
                this.colorGenerator = value;
            }
        }

        /// <summary>
        /// Toggles the mode, rebuilds the curves, then resets the axes, since the bar layout
        /// changes.
        /// </summary>
        private void ShiftedItem_Click(object sender, EventArgs e)
        {
            shifted = !shifted;
            shiftedItem.Checked = shifted;
            this.refreshChart();
            resetAxis();
        }

        /// <summary>
        /// The shifted toggle always comes first, followed by any custom items, and its check mark
        /// is synced on each build.
        /// </summary>
        protected override List<ToolStripItem> getDerivedPlotSpecificMenuItems()
        {
            List<ToolStripItem> itemsAll = new List<ToolStripItem>();
            shiftedItem.Checked = shifted;
            itemsAll.Add(shiftedItem);
            itemsAll.AddRange(customMenuItems);
            return itemsAll;
        }

        /// <summary>
        /// Replaces the custom items; passing null just empties the list.
        /// </summary>
        public void setCustomMenuStripItems(IEnumerable<ToolStripItem> items)
        {
            customMenuItems.Clear();
            if (items != null)
            {
                customMenuItems.AddRange(items);
            }
        }

        public object Root { get; set; }

        public object GroupKey { get; set; }

        #endregion Properties

        #region Methods

        public override GraphPane getGraphPane()
        {
            return this.graphPane;
        }

        public ZedGraphControl getGraphControl()
        {
            return this.graphControl;
        }

        protected override void init()
        {
            base.init();
            // Keeps fonts at a fixed size instead of scaling them with the pane.
            this.graphPane.IsFontsScaled = false;
        }

        public void addData(DataSet1D data)
        {
            chartData.Add(data);
        }

        public void addData(DataSet1D[] data)
        {
            chartData.AddRange(data);
        }

        /// <summary>
        /// Any exception during teardown, including from base.Dispose, is silently swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                chartData.Clear();
                this.graphPane.CurveList.Clear();
                this.graphControl.Dispose();
                base.Dispose(disposing);
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds all curves from chartData. Each set must be non-empty and sorted ascending:
        /// First and Last serve as its minimum and maximum, and the binning loop only moves
        /// forward.
        /// </summary>
        public virtual void refreshChart()
        {
            this.graphPane.CurveList.Clear();
            double max = double.MinValue;
            double min = double.MaxValue;

            List<double> data = new List<double>();
            int nrOfBucketsTotal = 0;
            int idx = 0;
            // One color per data set; idx advances only for sets lacking a userColor, so generated
            // colors are handed out in order to those sets.
            Color[] colors = colorGenerator.getColors(chartData.Count, 255);
            foreach (var ds in this.chartData)
            {
                data.AddRange(ds.dataPoints);
                nrOfBucketsTotal = Math.Max(nrOfBucketsTotal, this.binStrategy.getAppropriateBinNr(ds.dataPoints));
                max = Math.Max(max, ds.dataPoints.Last());
                min = Math.Min(min, ds.dataPoints.First());
                ds.userColor = ds.userColor != null ? ds.userColor.Value : colors[idx++];
            }

            int stepNumber = nrOfBucketsTotal;
            // Example: min 0, max 10 and 4 buckets give stepWidth 2.5; in shifted mode with 2 data
            // sets, drawingWidth is 1.25.
            double stepWidth = (max - min) / stepNumber;
            double drawingWidth = this.shifted ? stepWidth / this.chartData.Count : stepWidth;

            this.graphPane.GraphObjList.Clear();
            if (SHOW_NR_OF_BUCKETS_IN_PLOT)
            {
                this.addTextItem("Nr of Buckets: " + stepNumber.ToString(), 0.025, 0.075, CoordType.ChartFraction, Color.Gray, 11f, true, AlignH.Left, AlignV.Center);
            }
            #region Calculate Radiation Way

            //2D array for simpler display of the selected Bins
            int index = 1;
            if (this.HistogramBuilding != null)
                this.HistogramBuilding(this, new HistogramBuiltEventArgs(this.graphPane, this.chartData, homogenize));
            // Sets are walked from last to first while index counts up from 1, so the last set
            // gets the leftmost slot in each bin.
            for (int i = this.chartData.Count - 1; i >= 0; i--, index++)                                             //e.g.:3D flight:42counts/4interval
            {
                var ds = this.chartData[i];
                double[,] curData = new double[2, stepNumber];                                                      //[count, 0-0.25]
                int counter = 0;
                int innerIndex = 1;
                // The slot centre in the first bin: with min 0 and drawingWidth 1.25, index 1
                // gives 0.625 and index 2 gives 1.875. Unshifted bars start at the bin's left edge
                // instead.
                double intervalOffset = min + ((drawingWidth * index) - (drawingWidth / 2));     //start:0-0.25 ->0.125
                if (!this.shifted)
                    intervalOffset = min;
                for (int z = 0; z < ds.dataPoints.Length; z++)
                {
                    // Bin n holds values up to min + n * stepWidth inclusive. The last bin uses
                    // max + 1, so the largest value cannot fall outside the array.
                    double currentUpperLimit = innerIndex == curData.GetLength(1) ? max + 1 : min + (innerIndex * stepWidth);
                    // A value above the current limit closes the bin, even an empty one with count
                    // 0, and moves on. Example: values 0, 1, 6 with step 2.5 close bin 1 with 2
                    // and bin 2 with 0, then count 6 in bin 3.
                    while (ds.dataPoints[z] > currentUpperLimit)                            //next interval
                    {
                        curData[0, innerIndex - 1] = intervalOffset;
                        curData[1, innerIndex - 1] = counter;
                        counter = 0;
                        innerIndex++;
                        currentUpperLimit = min + (innerIndex * stepWidth);
                        // Once innerIndex reaches the last bin, the limit is raised above max,
                        // so no later value opens another bin and rounding in min + n * stepWidth
                        // cannot push a value past the array.
                        if (innerIndex == curData.GetLength(1))
                            currentUpperLimit = max + 1;    //Every data value should fit inside <['index' bucket]. Limit has to be adjusted because of rouning errors...
                        // Each closed bin moves the x position by a full bin width, so a set's
                        // slot stays at the same offset within every bin.
                        intervalOffset += stepWidth;
                    }
                    if (ds.dataPoints[z] <= currentUpperLimit)
                        counter++;
                }
                //Last bucket:
                if (innerIndex <= curData.GetLength(1))
                {
                    // The bin holding the final value is never closed inside the loop, so its
                    // count is written here.
                    curData[0, innerIndex - 1] = intervalOffset;
                    curData[1, innerIndex - 1] = counter;
                }

                //display
                var lineColor = ds.userColor.Value;
                // Unshifted bars overlap, so they get a lower alpha (160) than side-by-side bars
                // (200).
                processDataSet(curData, drawingWidth, stepWidth, ds.label, lineColor, ds.dashStyle, shifted ? 200 : 160);
            }

            #endregion Calculate Radiation Way

            #region Selection

            if (this.ShowSelection)
            {
                this.selection.dataPoints[1, 0] = (float)this.graphPane.YAxis.Scale.Min;
                this.selection.dataPoints[1, 1] = (float)this.graphPane.YAxis.Scale.Max;
                this.selection.dataPoints[1, 2] = (float)this.graphPane.YAxis.Scale.Max;
                this.selection.dataPoints[1, 3] = (float)this.graphPane.YAxis.Scale.Min;
                this.selection.dataPoints[1, 4] = this.selection.dataPoints[1, 0];
                this.graphPane.YAxis.Scale.MaxAuto = false;
                this.graphPane.YAxis.Scale.MinAuto = false;

                // The box uses x scale values but chart-fraction y, so 0 to 1 spans the full plot
                // height whatever the Y scale is; its fill is nearly transparent.
                BoxObj box = new BoxObj(this.selection.dataPoints[0, 0], 0, this.selection.dataPoints[0, 2] - this.selection.dataPoints[0, 0], 1, TemplateColors.TELVOTRO_GREEN, Color.FromArgb(13, TemplateColors.TELVOTRO_GREEN));
                box.Border.Style = DashStyle.Dash;
                box.Location.CoordinateFrame = CoordType.XScaleYChartFraction;
                box.IsClippedToChartRect = true;
                box.ZOrder = ZOrder.D_BehindAxis;
                this.graphPane.GraphObjList.Add(box);
            }

            #endregion Selection

            // The default zoom pads one bin width on each side of the data; the null y bounds are
            // left unset.
            this.DefaultZoomLevel = new ZoomSetting(min - stepWidth, max + stepWidth, null, null);

            this.graphControl.AxisChange();
            if (this.HistogramBuilt != null)
                this.HistogramBuilt(this, new HistogramBuiltEventArgs(this.graphPane, this.chartData, homogenize));
        }

        /// <summary>
        /// Each bin becomes four points (up, across, down), so the outline drops to zero between
        /// bins, and Line.Fill shades the area under it.
        /// </summary>
        protected virtual void processDataSet(double[,] data, double drawingWidth, double stepWidth, string label, Color lineColor, DashStyle lineStyle = DashStyle.Solid, int alpha = 200)
        {
            double entries = 0;
            for (int i = 0; i < data.GetLength(1); i++)
                entries += data[1, i];
            PointPairList list = new PointPairList();
            for (int i = 0; i < data.GetLength(1); i++)
            {
                // Density divides by the full stepWidth even in shifted mode. Example: 2 of 4
                // entries in a bin of width 2.5 gives 2 / 4 / 2.5 = 0.2.
                double yt = this.homogenize ? data[1, i] / entries / stepWidth : data[1, i];
                if (shifted)
                {
                    // Shifted bars are centred on the stored slot centre, half a drawing width on
                    // each side.
                    list.Add(data[0, i] - drawingWidth / 2, 0);
                    list.Add(data[0, i] - drawingWidth / 2, yt);
                    list.Add(data[0, i] + drawingWidth / 2, yt);
                    list.Add(data[0, i] + drawingWidth / 2, 0);
                }
                else
                {
                    // Unshifted bars start at the stored left edge and span drawingWidth, which
                    // here equals stepWidth.
                    list.Add(data[0, i], 0);
                    list.Add(data[0, i], yt);
                    list.Add(data[0, i] + drawingWidth, yt);
                    list.Add(data[0, i] + drawingWidth, 0);
                }
            }
            LineItem curve = this.graphPane.AddCurve(label, list, Color.Black, SymbolType.None);
            curve.Line.IsAntiAlias = false;
            curve.Line.Style = lineStyle;
            curve.Color = Color.Black;
            curve.Symbol.Fill = new Fill(lineColor);
            curve.Line.Fill = new Fill(Color.FromArgb(alpha, lineColor));
        }

        /// <summary>
        /// Only data and curves are cleared; graph objects such as the selection box stay until the
        /// next refreshChart. repaintMe redraws at once through Refresh.
        /// </summary>
        public void clear()
        {
            chartData.Clear();
            graphPane.CurveList.Clear();
            repaintMe();
        }

        public void repaintMe()
        {
            this.Refresh();
        }

        #endregion Methods
    }
}
