/*
 * Draws one box-and-whisker figure per BoxPlotDataEntry on a text x axis, with the entry at list
 * position k centered at x = k + 1. Entries are collected by addChartData and drawn only when
 * refreshChart runs, which clears the pane, rebuilds the drawing objects and BoxPlotItem records
 * through processDataSet, optionally adds a curve of mean markers, and sets the default zoom from
 * min/max fields that processDataSet widens. Every statistic is taken from the entry either raw or
 * log-transformed, as the log-scale menu toggle decides. On mouse move the pointer's x value is
 * mapped back to an entry index to show a tooltip with that entry's quartiles, median, mean and
 * comment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ZedGraph;
using ChartLib.Coloring;

using EnvironmentVariables;
using GuiTemplates;


namespace ChartLib.Elements.BoxPlot
{
    public class BoxPlotPanel: GenericTELVOTROChartPanel
    {
        protected List<BoxPlotDataEntry> chartData = new List<BoxPlotDataEntry>();
        private bool useLogScale;
        /// <summary>
        /// Index-aligned with chartData after each refresh; an entry that is not valid leaves a
        /// null slot.
        /// </summary>
        BoxPlotItem[] plotObjects;
        protected ToolStripMenuItem useLogScaleItem = new ToolStripMenuItem("Use Log Scale");
        private List<ToolStripItem> customMenuItems = new List<ToolStripItem>();
        protected double opacity = 1;
        /// <summary>
        /// Longest x label handed to Util.TrimLabel when labels are built.
        /// </summary>
        private int maxXAxisLabelLength = 14;

        /// <summary>
        /// init is called here directly, and the log-scale item becomes the default custom menu
        /// entry.
        /// </summary>
        public BoxPlotPanel(double opacity = 1, bool allowComments  = true)
        {
            this.allowComments = allowComments;
            init();
            this.opacity = opacity;
            customMenuItems.Add(useLogScaleItem);
        }

        protected override void init()
        {
            base.init();
            graphPane.XAxis.Type = AxisType.Text;
            graphPane.Title.Text = "";

            // Removing each handler before adding it keeps one subscription if init runs more than
            // once.
            graphControl.MouseMove -= graphControl_MouseMove;
            graphControl.MouseMove += graphControl_MouseMove;
            graphPane.Legend.IsVisible = false;
            setFontSize(12);

            useLogScaleItem.Click -= useLogScaleItem_Click;
            useLogScaleItem.Click += useLogScaleItem_Click;

            // Short delay and no animation or fading so the tooltip follows the pointer from box
            // to box.
            toolTip.InitialDelay = 100;
            setAllowScrollZooming(true);

            this.toolTip.ShowAlways = true;
            this.toolTip.UseAnimation = false;
            this.toolTip.UseFading = false;



        }

        ToolTip toolTip = new ToolTip();

        private void graphControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (allowComments)
            {
                try
                {
                    double dx, dy;
                    dx = dy = 0;
                  
                    if (chartData.Count > 0)
                    {
                        graphPane.ReverseTransform(e.Location, out dx, out dy);
                        // Boxes are centered on whole numbers from 1, so rounding x minus 1 gives
                        // the zero-based entry; for example x = 2.3 rounds 1.3 to 1, the second
                        // entry.
                        int index = (int)Math.Round(dx - 1);
                        if (plotObjects != null)
                        {
                            if (index >= 0 && index < plotObjects.Length)
                            {
                                toolTip.ToolTipTitle = plotObjects[index].Label;
                                string toolTipText = getToolTipForIndex(index);
                                // The tooltip is shown again only when none is showing or the
                                // pointer has moved to a different box, so it does not restart on
                                // every small movement.
                                if (string.IsNullOrEmpty(
                                  toolTip.GetToolTip(graphControl)) || index != lastIndex)
                                {
                                    if (!string.IsNullOrEmpty(plotObjects[index].Comment))
                                    {
                                        toolTipText += "\n" + plotObjects[index].Comment + " ";
                                    }
                                    // Shown 10 pixels below and right of the pointer for 2000
                                    // milliseconds.
                                    toolTip.Show(
                                       toolTipText,
                                      graphControl,
                                      e.X + 10,
                                      e.Y + 10,
                                      2000);
                                }
                            }
                        }
                        // Updated even for positions outside any box, so returning to a box counts
                        // as a change.
                        lastIndex = index;
                    }
                }
                catch { }
            }
        }

        
        /// <summary>
        /// Requires a prior refreshChart, since plotObjects is filled there; an index out of range
        /// yields an empty string.
        /// </summary>
        public string getToolTipForIndex(int index)
        {
            if (index >= 0 && index < plotObjects.Length)
            {
                return plotObjects[index].Annotation;
            }
            return "";
        }
        /// <summary>
        /// Index under the pointer at the last mouse move; -1 until the first move over data.
        /// </summary>
        int lastIndex = -1;

        public int MaxXAxisLabelLength { get => maxXAxisLabelLength; set => maxXAxisLabelLength = value; }

        private void useLogScaleItem_Click(object sender, EventArgs e)
        {
            useLogScaleItem.Checked = !useLogScaleItem.Checked;
            useLogScale = useLogScaleItem.Checked;
            refreshChart();
        }

        /// <summary>
        /// Replaces the current list; the log-scale item is appended after the given items only
        /// when items is not null, so a null argument leaves the menu without it.
        /// </summary>
        public void setCustomMenuStripItems(IEnumerable<ToolStripItem> items)
        {
            customMenuItems.Clear();
            if (items != null)
            {
                customMenuItems.AddRange(items);
                customMenuItems.Add(useLogScaleItem);
            }
        }

        protected override List<ToolStripItem> getDerivedPlotSpecificMenuItems()
        {
            return customMenuItems;
        }

        bool showOutliers = true;
        private bool allowComments = true;

        public bool ShowOutliers
        {
            get { return showOutliers;  }
            // Setting this redraws at once, and so does ShowMean below.
            set { showOutliers = value; refreshChart(); }
        }

        bool showMean = true;
        public bool ShowMean
        {
            get { return showMean; }
            set { showMean = value; refreshChart();  }
        }

        /// <summary>
        /// Neither adding nor clearing redraws; refreshChart must be called afterwards.
        /// </summary>
        public void addChartData(BoxPlotDataEntry entry)
        {
            chartData.Add(entry);
        }

        public void clear()
        {
            chartData.Clear();
        }

        /// <summary>
        /// Data bounds reset at each refresh and widened by processDataSet; they feed the default
        /// zoom.
        /// </summary>
        double maxX = double.MinValue; double maxY = double.MinValue;
        double minX = double.MaxValue; double minY = double.MaxValue;
        
        public virtual void refreshChart()
        {
            graphPane.CurveList.Clear();
            graphPane.GraphObjList.Clear();
            maxX =  double.MinValue;  maxY =  double.MinValue ;
            minX =  double.MaxValue;  minY =  double.MaxValue ;
            int index = 0;
            Color[] colors = new ColorGenerator().getColors(chartData.Count, 255);
            plotObjects = new BoxPlotItem[chartData.Count] ;

            List<string> labels = new List<string>();
            foreach (BoxPlotDataEntry d in chartData)
            {
                string label = Util.TrimLabel(d.Label, false, maxXAxisLabelLength);
                labels.Add(label);
            }

            double[] xValues = new double[chartData.Count];
            double[] yValues = new double[chartData.Count];
            // The mean markers appear only if every entry has a numeric mean; a single NaN hides
            // all of them.
            bool showMean2 = showMean;
            foreach (BoxPlotDataEntry d in chartData)
            {
                 // Positions start at 1, matching the text axis categories and the mouse lookup.
                 plotObjects[index] = processDataSet(d, index + 1);
                xValues[index] = (index + 1);
                yValues[index] = d.Mean(useLogScale);
                showMean2 = showMean2 && !double.IsNaN(yValues[index]);
                index++;
            }
            if(showMean2)
            {
                LineItem nextCurve = graphPane.AddCurve("", xValues, yValues, TemplateColors.TELVOTRO_RED, SymbolType.Diamond);
                nextCurve.Symbol.Size = 7.2f;
                nextCurve.Line.IsVisible = false;
            }
            // Pads the y range by 10% on each side and keeps zero visible; for example minY 2 and
            // maxY 12 give a range of 10, padding to 1 and 13, so the zoom is 0 to 13.
            double yRange = maxY - minY;
            double minY2 = minY - yRange * 0.1;
            double maxY2 =  maxY + yRange * 0.1;
            DefaultZoomLevel = new ZoomSetting(minX, maxX, Math.Min(0, minY2), maxY2);

            // In log mode the axis title is wrapped as "Log10 (...)"; with no label set, the title
            // is left as it is.
            if (useLogScale && !string.IsNullOrEmpty( yAxisLabel))
            {
                graphPane.YAxis.Title.Text = "Log10 (" + yAxisLabel + ")";
            }
            else if (!string.IsNullOrEmpty(yAxisLabel))
            {
                graphPane.YAxis.Title.Text = yAxisLabel;
            }
            graphPane.XAxis.Scale.FontSpec.Angle = 45.0f;
            graphPane.XAxis.Scale.TextLabels = labels.ToArray();
            resetAxis();
        }
        

        public ZedGraphControl getGraphControl()
        {
            return graphControl;
        }

        /// <summary>
        /// Keeps the menu check in step with the value, but the chart is redrawn only by the next
        /// refreshChart.
        /// </summary>
        public bool UseLogScale
        {
            set { useLogScale = value;
                useLogScaleItem.Checked = value; }
            get { return useLogScale; }
        }

        public bool ShowTrendLine { get; set; }
        /// <summary>
        /// An entry that is not valid draws nothing, leaves the bounds alone and returns null. For
        /// index 1 the box spans x 0.6 to 1.4 (width 0.8), and the x bounds grow to include 0.4 to
        /// 1.6.
        /// </summary>
        internal BoxPlotItem processDataSet(
            BoxPlotDataEntry entry, int index)
        {
            if(!entry.IsValid)
            {
                return null; 
            }
            double offset = 0.4;
            double xPos = index - offset;
            minX = Math.Min(minX, index - 0.6);
            maxX = Math.Max(maxX, xPos + 1);
            double maxW = entry.getUpperWhiskers(UseLogScale);
            double minW = entry.getLowerWhiskers(UseLogScale);
            // Non-finite whiskers, such as those a log transform can produce, are left out of the
            // y bounds.
            maxY = !double.IsNaN(maxW) && !double.IsInfinity(maxW) ?  Math.Max(maxY, maxW): maxY;
            minY = !double.IsNaN(minW) && !double.IsInfinity(minW) ? Math.Min(minY, minW): minY;

            // Median line spans the full box width, with a thicker line so it stands out from the
            // box border.
            LineObj medianLine = new LineObj(entry.BoxBorderColor, xPos, entry.Median(
                UseLogScale), xPos + 0.8,
                entry.Median(UseLogScale));
            medianLine.Line.Width = 2;
            medianLine.IsClippedToChartRect = true;
            medianLine.ZOrder = ZOrder.E_BehindCurves;
            graphPane.GraphObjList.Add(medianLine);
            // The box is placed by its top edge, so it starts at Q3 and extends down by Q3 minus
            // Q1 to reach Q1.
            BoxObj box = new BoxObj(xPos, entry.Q3(UseLogScale), 0.8,
                  entry.Q3(UseLogScale) - entry.Q1(UseLogScale), entry.BoxBorderColor, entry.BoxFillColor);
            box.IsClippedToChartRect = true;
            box.ZOrder = ZOrder.E_BehindCurves;
            graphPane.GraphObjList.Add(box);

            // Dashed vertical line through the box center, from the lower whisker value to the
            // upper one.
            LineObj iqrLine = new LineObj(xPos + offset, entry.getLowerWhiskers(UseLogScale), xPos + offset, entry.getUpperWhiskers(UseLogScale));
            iqrLine.Line.Style = DashStyle.Dash;

            iqrLine.IsClippedToChartRect = true;
            iqrLine.ZOrder = ZOrder.E_BehindCurves;
            graphPane.GraphObjList.Add(iqrLine);

            // Whisker caps run from 0.2 to 0.6 past the box's left edge, half the box width
            // centered on it.
            LineObj lowerWhiskers = new LineObj(xPos + offset/2, entry.getLowerWhiskers(UseLogScale), xPos + 3 *offset/2 ,
                entry.getLowerWhiskers(UseLogScale));
            lowerWhiskers.IsClippedToChartRect = true;
            lowerWhiskers.ZOrder = ZOrder.E_BehindCurves;
            graphPane.GraphObjList.Add(lowerWhiskers);

            LineObj upperWhiskers = new LineObj(xPos + offset / 2, entry.getUpperWhiskers(UseLogScale), xPos + 3 * offset / 2,
            entry.getUpperWhiskers(UseLogScale));
            upperWhiskers.IsClippedToChartRect = true;
            upperWhiskers.ZOrder = ZOrder.E_BehindCurves;
            graphPane.GraphObjList.Add(upperWhiskers);

            // Outlier marks are drawn at the box center for values above and below the whiskers
            // alike.
            if (showOutliers)
            {
                addExtremeValues(entry.getMaxValues(UseLogScale), xPos);
                addExtremeValues(entry.getMinValues(UseLogScale), xPos);
            }

            BoxPlotItem item = new BoxPlotItem(box, medianLine, iqrLine, 
                lowerWhiskers, upperWhiskers, entry.Label, entry.Comment);
            // The annotation lines become the tooltip body; the comment is added at hover time.
            item.Annotation = item.Annotation + "Q1: \t" + Util.autoDoubleToString(entry.Q1(UseLogScale));
            item.Annotation = item.Annotation + "\nMedian:\t" + Util.autoDoubleToString(entry.Median(UseLogScale));
            item.Annotation = item.Annotation + "\nQ3: \t" + Util.autoDoubleToString(entry.Q3(UseLogScale));
            item.Annotation = item.Annotation + "\nMean: \t" + Util.autoDoubleToString(entry.Mean(UseLogScale));
            return item;
        }

        /// <summary>
        /// Draws an "o" text mark per value at x + 0.4, the box center; a null or empty array draws
        /// nothing.
        /// </summary>
        private void addExtremeValues(double[] values, double x)
        {
            if (values != null && values.Length > 0)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    TextObj text = new TextObj("o", x + 0.4, values[i]);
                    text.IsClippedToChartRect = true;
                    text.FontSpec.Family = "Courier New";

                    // hide the text box and the frame
                    text.FontSpec.Border.IsVisible = false;
                    text.FontSpec.Fill.IsVisible = false;
                    // add the TextObj to the list
                    graphPane.GraphObjList.Add(text);
                }
            }
        }

        public string Title
        {
            get
            {
                return graphPane.Title.Text;
            }

            set
            {
                graphPane.Title.Text = value;
            }
        }
    }

    /// <summary>
    /// Bundles a box's drawing objects with the label, comment and annotation that the tooltip
    /// shows; X, Y, Width and Height read back the box's location.
    /// </summary>
    class BoxPlotItem
    {
        BoxObj box;
        LineObj median;
        LineObj IQRLine;
        LineObj lowerWhiskers;
        LineObj upperWhiskers;

        public readonly string Label = "";
        public readonly string Comment = "";
        public string Annotation = "";

        public BoxPlotItem(BoxObj box, LineObj median, LineObj IQRLine, 
            LineObj lowerWhiskers, LineObj upperWhiskers,
            string label, string comment)
        {
            this.box = box;
            this.median = median;
            this.IQRLine = IQRLine;
            this.lowerWhiskers = lowerWhiskers;
            this.upperWhiskers =  upperWhiskers;
            Label = label; Comment = comment;
        }

        public double X
        {
            get
            {
                return box.Location.X;
            }
        }
        public double Y
        {
            get
            {
                return box.Location.Y;
            }
        }
        public double Width
        {
            get
            {
                return box.Location.Width;
            }
        }

        public double Height
        {
            get
            {
                return box.Location.Height;
            }
        }
    }
}
