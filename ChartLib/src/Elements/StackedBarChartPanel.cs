using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ChartLib.Coloring;
using GuiTemplates;
using ZedGraph;

namespace ChartLib.Elements {
    /// <summary>
    /// Stacked bar charts have a range of abservations plottet on top of eachother.
    /// Note that obseravations are synched for all x values.
    /// </summary>
    public class StackedBarChartPanel : BarChartPanel {
        /// <summary>
        /// Initializes a new instance of the <see cref="StackedBarChartPanel" /> class.
        /// </summary>
        public StackedBarChartPanel( double opacity = 1.0 ) : base( opacity, BarType.Stack ) {
            // Stacked bars are told apart only by color, so the legend is always shown.
            showLegend( true );
        }

        /// <summary>
        /// Refreshes the chart data (needs to be called after any changes to chart properties).
        /// </summary>
        protected override void refreshChart() {
            graphPane.CurveList.Clear();
            graphPane.GraphObjList.Clear();

            var i = 0;

            foreach ( var d in chartData ) {
                // The fill color passed here is ignored; processDataSet picks its own colors per
                // series.
                processDataSet( d, System.Drawing.Color.Red );

                i++;
            }

            Invalidate();
        }

        /// <summary>
        /// Actually draws a dataset to the current zedgraph component
        /// </summary>
        /// <param name="d">the dataset to be drawn.</param>
        /// <param name="barFillColor">the bar fill color.</param>
        /// <param name="lineStyle">the style of the line for the bars.</param>
        protected override void processDataSet( DataSet d, Color barFillColor,
                DashStyle lineStyle=DashStyle.Solid ) {
            var dp = d.dataPoints;
            var series = new List<double[]>();
            // dataPoints is read as [label row, series column], so each column becomes one stacked
            // series and each row one bar position.
            var labels = new string[dp.GetLength( 0 )];

            // Parse arrays from the dataset into ZedGraph-friendly representicions
            for ( var i = 0; i < dp.GetLength( 1 ); i++ ) {
                var value = new double[dp.GetLength( 0 )];

                for ( var j = 0; j < dp.GetLength( 0 ); j++ ) {
                    value[j] = dp[j, i];
                }

                series.Add( value );
            }

            // Generate colors for all the sub-bars
            var colors = new ColorGenerator().getColors( series.Count, 255 );

            var count = 0;

            foreach ( var values in series ) {
                var bar = graphPane.AddBar( d.label != null ? d.label : "", null, values, colors[count] );

                // Opacity is scaled to 0-255 and clamped, e.g. 0.5 gives alpha 127 and values
                // above 1 give 255.
                int c = Math.Max( Math.Min( ( int ) ( 255 * opacity ), 255 ), 0 );
                var fill = new Fill( Color.FromArgb( c, bar.Color ) );
                bar.Bar.Fill = fill;

                count++;
            }

            graphPane.XAxis.MajorTic.IsBetweenLabels = true;
            // The labels array is sized but never filled, so every text label on the X axis is
            // null.
            graphPane.XAxis.Scale.TextLabels = labels;
            graphPane.XAxis.Type = AxisType.Text;
            graphPane.BarSettings.Type = BarType.Stack;
        }
    }
};
