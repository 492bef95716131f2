using ChartLib.Coloring;
using ChartLib.Lib.Enums;
using GuiTemplates;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZedGraph;

namespace ChartLib.Elements {
    /// <summary>
    /// This class displays line charts that only declines and increases by one every step.
    /// It's used for things like event. log stats.
    /// </summary>
    public class StepChartPanel : LineChartPanel {
        /// <summary>
        /// Initializes a new instance of the <see cref="StepChartPanel"/> class.
        /// </summary>
        public StepChartPanel() : base(OneDataPointBehavior.ShowPoint) {
            // Manual selection is always off for step charts; the override below ignores its
            // argument.
            allowManualSelection = false;
        }

        /// <summary>
        /// Allow the user to select data points by clicking with the mouse.
        /// </summary>
        /// <param name="enable"></param>
        public override void AllowManualSelection(bool enable) {
            allowManualSelection = false;
        }

        /// <summary>
        /// Actually draws a dataset to the current zedgraph component
        /// </summary>
        /// <param name="d">the dataset to be drawn.</param>
        /// <param name="lineColor">Color of the line.</param>
        /// <param name="lineStyle">the style of the line connecting the points
        ///     in this dataset.</param>
        /// <param name="symbolType">the shape of the datapoints in this
        ///     dataset.</param>
        /// <returns></returns>
        protected override CurveItem processDataSet( DataSet d, Color lineColor,
                DashStyle lineStyle = DashStyle.Solid, SymbolType symbolType = SymbolType.None, int alpha = 25 ) {
            LineItem line = null;

            if ( d.visible ) {
                PointPairList points = new PointPairList();

                for ( int i = 0; i < d.dataPoints.GetLength( 1 ); i++ ) {
                    // Each step adds a point at the new X with the previous Y before the point
                    // with the new Y, giving vertical risers instead of sloped lines; the first
                    // point starts from 0.
                    if (i > 0) {
                        points.Add(d.dataPoints[0, i], d.dataPoints[1, i - 1]);
                    } else {
                        points.Add(d.dataPoints[0, i], 0);
                    }

                    points.Add( d.dataPoints[0, i], d.dataPoints[1, i] );
                }

                // A closing point at Y 0 on the last X drops the line back to the axis, so a
                // filled area is closed off. An empty data set has no last X, so it gets none.
                if ( d.dataPoints.GetLength( 1 ) > 0 ) {
                    points.Add( d.dataPoints[0, d.dataPoints.GetLength( 1 ) - 1], 0 );
                }

                // When the line is hidden the points are forced to diamonds so the data stays
                // visible.
                line = new LineItem( d.label, points, Color.Black, d.lineVisible ? symbolType : SymbolType.Diamond);
				line.Line.IsAntiAlias = false;
				line.Line.Style = lineStyle;
                line.Line.IsVisible = d.lineVisible;
				line.Color = lineColor;

                line.Symbol.Fill = new Fill(lineColor);

				// Fill the area under the line if needed
				if ( d.fillArea ) {
					line.Line.Fill = new Fill( Color.FromArgb( alpha, lineColor ) );
				}
            }

            return line;
        }

        /// <summary>
        /// Shows where you are "zoomed" into this component.
        /// Normally used when embedding one chart into another to show where your active
        /// selection or view is.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="width"></param>
        public override void setSelection( float x, float width ) {
        }
    }
}
