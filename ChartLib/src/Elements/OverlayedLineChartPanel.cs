using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using ChartLib.Coloring;
using ChartLib.Lib.Enums;
using GuiTemplates;
using ZedGraph;

namespace ChartLib.Elements {
    /// <summary>
    /// This is a line chart with support for an extra line displayed on the Y2 axis
    /// </summary>
    public class OverlayedLineChartPanel : LineChartPanel {
        /// <summary>
        /// A list that matches chartData in content, except the data sets are added to the Y2 axis.
        /// </summary>
        protected List<DataSet> overlayedChartData = new List<DataSet>();

        /// <summary>
        /// Initializes a new instance of the <see cref="OverlayedLineChartPanel"/> class.
        /// </summary>
        public OverlayedLineChartPanel() : base( OneDataPointBehavior.ShowPoint ) {
            // Setup Y2 axis
            graphPane.Y2Axis.IsVisible = true;
            graphPane.Y2Axis.Scale.MaxAuto = true;
            graphPane.Y2Axis.Scale.MinAuto = true;
        }

        /// <summary>
        /// Removes all data from the chart.
        /// </summary>
        public new void clear() {
            base.clear();
            overlayedChartData.Clear();
        }

        /// <summary>
        /// Generates ZedGraph LineItems from the given DataSets.
        /// </summary>
        /// <param name="datasets">The DataSets to visualize.</param>
        /// <param name="defaultColors">The colors used for DataSets without a user color.</param>
        /// <param name="colorIndex">The index of the next default color to use.</param>
        /// <param name="isY2Axis">Whether the lines are added to the Y2 axis.</param>
        /// <returns>List<CurveItem>.</returns>
        private List<CurveItem> createLineItemsFromDataSet(List<DataSet> datasets, Color[] defaultColors, ref int colorIndex, bool isY2Axis) {
            // i counts only data sets that produced a curve, so point-label indices skip sets that
            // threw; colorIndex is shared by ref so the Y2 pass continues where the Y1 pass
            // stopped.
            int i = 0;
            List<CurveItem> result = new List<CurveItem>();

            foreach (DataSet d in datasets) {
                Color c;

                if (d.userColor != null) {
                    c = (Color) d.userColor;
                } else {
                    // A default color is consumed before processDataSet runs, so a set that fails
                    // or returns null still uses up one slot; refreshChart sizes the color array
                    // to match this count.
                    c = defaultColors[colorIndex++];
                }

                // Any exception from one data set drops only that set; the remaining sets are
                // still turned into curves.
                try {
                    var item = processDataSet(d, c, d.dashStyle, d.symbolType, alphaChannel);

                    // This dereferences item before the null check below, so a null result on the
                    // Y2 pass throws and is swallowed by the catch instead of being skipped.
                    if (isY2Axis) {
                        item.IsY2Axis = true;
                    }

                    if (item != null) {
                        result.Add(item);

                        processDataPointLabels(i, c, d.pointLabels, item);
                    }

                    i++;
                } catch (Exception) {
                }
            }

            return result;
        }

        /// <summary>
        /// Refreshes the chart data (needs to be called after any changes to chart properties).
        /// </summary>
        protected override void refreshChart() {
            // ZedGraph and the control must be touched on the UI thread, so calls from other
            // threads are marshalled and the current call returns.
            if (InvokeRequired) {
                Invoke(new Action(refreshChart));
                return;
            }

            // With no primary data nothing is redrawn, even if overlayed data exists, so Y2-only
            // data never appears until chartData has at least one set.
            if (chartData.Count > 0) {
                // Hiding the control while curves are rebuilt avoids painting a half-built pane;
                // it is shown again at the end.
                Visible = false;

                graphPane.CurveList.Clear();
                graphPane.GraphObjList.Clear();

                graphPane.GraphObjList.AddRange(graphElements);

                // Need to determine how many colors will be required. Depends on
                // whether or not a user instance color is present in the dataset.
                int requiredColors = 0;

                // Counts one default color per set without a user color across both lists, e.g. 3
                // primary sets with one user color plus 2 overlay sets gives 4 colors.
                foreach (var d in chartData) {
                    requiredColors += (d.userColor != null) ? 0 : 1;
                }

                foreach (var d in overlayedChartData) {
                    requiredColors += (d.userColor != null) ? 0 : 1; ;
                }

                Color[] colors = colorGenerator.getColors( requiredColors, 255 );

                // A grace of 0.1 pads each auto-scaled Y and Y2 axis by 10% of its range above and
                // below the data.
                graphPane.YAxis.Scale.MaxGrace = 0.1;
                graphPane.YAxis.Scale.MinGrace = 0.1;

                graphPane.Y2Axis.Scale.MaxGrace = 0.1;
                graphPane.Y2Axis.Scale.MinGrace = 0.1;

                int colorIndex = 0;

                var lineList = createLineItemsFromDataSet( chartData, colors,
                    ref colorIndex, false );

                var overlayedLineList = createLineItemsFromDataSet( overlayedChartData,
                    colors, ref colorIndex, true );

                // Y2 curves are added after Y1 curves, so they come later in the CurveList.
                lineList.AddRange( overlayedLineList );

                graphPane.CurveList.AddRange( lineList );

                graphControl.IsEnableVPan = false;

                if ( ShowSelection ) {
                    // Row 1 of the selection points holds the Y values of a closed five-point
                    // outline: min, max, max, min, then back to the first point.
                    selection.dataPoints[1, 0] = ( float ) graphPane.YAxis.Scale.Min;
                    selection.dataPoints[1, 1] = ( float ) graphPane.YAxis.Scale.Max;
                    selection.dataPoints[1, 2] = ( float ) graphPane.YAxis.Scale.Max;
                    selection.dataPoints[1, 3] = ( float ) graphPane.YAxis.Scale.Min;
                    selection.dataPoints[1, 4] = selection.dataPoints[1, 0];

                    // Once a selection is shown the Y and Y2 scales stop auto-scaling, so later
                    // refreshes keep the current range.
                    graphPane.YAxis.Scale.MaxAuto = false;
                    graphPane.YAxis.Scale.MinAuto = false;

                    graphPane.Y2Axis.Scale.MaxAuto = false;
                    graphPane.Y2Axis.Scale.MinAuto = false;


                    // The box spans the selected X range in scale units but 0 to 1 in chart
                    // fraction on Y, so it always covers the full height of the plot.
                    var boxObj = new BoxObj( selection.dataPoints[0, 0], 0,
                        selection.dataPoints[0, 2] - selection.dataPoints[0, 0], 1,
                        TemplateColors.TELVOTRO_GREEN, Color.FromArgb( 13, TemplateColors.TELVOTRO_GREEN ) );

                    boxObj.Border.Style = DashStyle.Dash;
                    boxObj.Location.CoordinateFrame = CoordType.XScaleYChartFraction;
                    boxObj.IsClippedToChartRect = true;
                    boxObj.ZOrder = ZOrder.E_BehindCurves;

                    graphPane.GraphObjList.Add( boxObj );
                }

                graphControl.AxisChange();
                Invalidate();
                Refresh();
                Visible = true;
            }
        }

        /// <summary>
        /// Sets the Y2 axis.
        /// </summary>
        /// <param name="axis">The axis.</param>
        public void setY2Axis( Y2Axis axis ) {
            // The selection height is set before refreshChart so the redraw uses the new maximum;
            // the Y2 scale values below are applied after the redraw and are only visible on the
            // next repaint.
            selection.dataPoints[1, 1] = ( float ) axis.Scale.Max;
            selection.dataPoints[1, 2] = ( float ) axis.Scale.Max;
            refreshChart();

            graphPane.Y2Axis.Scale.Min = axis.Scale.Min;
            graphPane.Y2Axis.Scale.Max = axis.Scale.Max;
            graphPane.Y2Axis.Scale.MinorStep = axis.Scale.MinorStep;
            graphPane.Y2Axis.Scale.MajorStep = axis.Scale.MajorStep;
            graphPane.Y2Axis.Scale.Mag = axis.Scale.Mag;
            graphPane.Y2Axis.Scale.BaseTic = axis.Scale.BaseTic;
            graphPane.Y2Axis.Scale.LabelGap = axis.Scale.LabelGap;
        }

        /// <summary>
        /// Sets the Y2-axis label.
        /// </summary>
        /// <param name="label">The label.</param>
        public void setY2Label( string label ) {
            graphPane.Y2Axis.Title.Text = label;
        }

        /// <summary>
        /// Adds data to the Y2 axis.
        /// </summary>
        /// <param name="data">The DataSet that will be added to the Y2 axis.</param>
        public void addOverlayedData( DataSet data ) {
            overlayedChartData.Add( data );
            refreshChart();
        }

        /// <summary>
        /// Adds data to the Y2 axis.
        /// </summary>
        /// <param name="data">The DataSet array that will be added to the Y2 axis.</param>
        public void addOverlayedData( DataSet[] data ) {
            overlayedChartData.AddRange( data );
            refreshChart();
        }
    }
};
