/*
 * Holds one chart series and its display settings. Its constructors accept a 2×N double array, a
 * 2×N float array, separate x and y arrays, or bar heights with category labels. The first three
 * store points in dataPoints, with row 0 holding x and row 1 holding y, while the bar form keeps
 * its own arrays and leaves dataPoints null. Unset widths fall back to DEFAULT_LINESTRENGHT, and
 * symbols default to SymbolType.None with size 7.2.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ZedGraph;

namespace ChartLib
{
    /// <summary>
    /// This is a wappper for the ZedGraph DataSet 
    /// </summary>
    public class DataSet
    {
        /// <summary>
        /// Shared default width, read when a constructor gets a null lineWidth. Changing it affects
        /// only datasets built afterwards.
        /// </summary>
        public static float DEFAULT_LINESTRENGHT = 1;
        /// <summary>
        /// Indexed as [0,i] for x and [1,i] for y. The double[,] constructor stores the caller's
        /// array reference rather than a copy.
        /// </summary>
        public double[,] dataPoints { get; set; }
        public bool lineVisible { get; set; }
        public bool fillArea { get; set; }
        public String label { get; set; }
        public Color? userColor { get; set; }
        public bool visible { get; set; }
        public DashStyle dashStyle { get; set; }
        public SymbolType symbolType { get; set; }
        public float lineWidth { get; set; }
        public float symbolSize { get; set; }
        public List<double> hiLowBaseValues = new List<double>();


        public DataSet(double[,] points, String label, bool lineVisible, bool fillArea, Color? userColor = null, DashStyle style = DashStyle.Solid, float? lineWidth = null, float symbolSize = 7.2f)
        {
            dataPoints = points;
            this.lineVisible = lineVisible;
            this.fillArea = fillArea;
            this.userColor = userColor;
            this.label = label;
            this.dashStyle = style;
            this.lineWidth = lineWidth == null ? DEFAULT_LINESTRENGHT : lineWidth.Value;
            this.symbolSize = symbolSize;
            this.symbolType = SymbolType.None;
            // A 2-D array's Length counts all elements, so a null or empty array leaves the series
            // hidden.
            if (points != null && points.Length > 0)
            {
                visible = true;
            }
            else
            {
                visible = false;
            }
        }
        public DataSet(float[,] points, String label, bool lineVisible, bool fillArea, Color? userColor = null, DashStyle style = DashStyle.Solid, float? lineWidth = null)
        {
            // Only the first two rows are copied and widened to double. The float constructors set
            // visible to true even when there are no points.
            double[,] p = new double[2, points.GetLength(1)];
            for (int i = 0; i < points.GetLength(1); i++)
            {
                p[0, i] = points[0, i];
                p[1, i] = points[1, i];
            }
            dataPoints = p;
            this.lineVisible = lineVisible;
            this.fillArea = fillArea;
            this.userColor = userColor;
            this.label = label;
            visible = true;

            this.dashStyle = style;
            this.lineWidth = lineWidth == null ? DEFAULT_LINESTRENGHT : lineWidth.Value;
            this.symbolSize = 7.2f;
            this.symbolType = SymbolType.None;
        }

        /// <summary>
        /// Optional per-point text, set by the labelled float and double constructors and used for
        /// bar labels.
        /// </summary>
        public string[] pointLabels;
        public DataSet(float[,] points, String label, string[] pointLabels, bool lineVisible, bool fillArea, Color? userColor = null, DashStyle style = DashStyle.Solid, float? lineWidth = null):this(points, label,  lineVisible, fillArea, userColor,  style, lineWidth)
        {
            this.pointLabels = pointLabels;
        }

        public DataSet(double[] xValues, double[] yValues, String label, bool lineVisible, bool fillArea, Color? userColor = null, DashStyle style = DashStyle.Solid, float? lineWidth = null, float symbolSize = 7.2f, SymbolType symbolType = SymbolType.None)
        {
            double[,] p = new double[2, xValues.Length];
            // BlockCopy works in bytes, 8 per double. A double[2,n] is stored row after row, so x
            // fills bytes 0 to 8n−1 and y starts at byte 8n; for n = 3 that is byte 24. yValues
            // must hold at least as many values as xValues, or BlockCopy throws.
            System.Buffer.BlockCopy(xValues, 0, p, 0, xValues.Length * 8);
            System.Buffer.BlockCopy(yValues, 0, p, xValues.Length * 8, xValues.Length * 8);
            dataPoints = p;
            this.lineVisible = lineVisible;
            this.fillArea = fillArea;
            this.userColor = userColor;
            this.label = label;
            visible = true;

            this.dashStyle = style;
            this.lineWidth = lineWidth == null ? DEFAULT_LINESTRENGHT : lineWidth.Value;

            this.symbolSize = symbolSize;
            this.symbolType = symbolType;
        }

        public DataSet(double[] xValues, double[] yValues,
            string[] pointLabels, String label, bool lineVisible, 
            bool fillArea, Color? userColor = null, DashStyle style = DashStyle.Solid, 
            float? lineWidth = null)
        {
            double[,] p = new double[2, xValues.Length];
            System.Buffer.BlockCopy(xValues, 0, p, 0, xValues.Length * 8);
            System.Buffer.BlockCopy(yValues, 0, p, xValues.Length * 8, xValues.Length * 8);
            dataPoints = p;
            this.pointLabels = pointLabels;
            this.lineVisible = lineVisible;
            this.fillArea = fillArea;
            this.userColor = userColor;
            this.label = label;
            visible = true;
            this.dashStyle = style;
            this.lineWidth = lineWidth == null ? DEFAULT_LINESTRENGHT : lineWidth.Value;
            this.symbolSize = 7.2f;
            this.symbolType = SymbolType.None;
        }
        public double[] barPlotYValues;
        public string[] barPlotXValues;
        /// <summary>
        /// Bar form: y holds bar heights and xLabels names the categories. dataPoints stays null
        /// and lineVisible stays false.
        /// </summary>
        public DataSet(double[] yValues,string[] xLabels, String label, bool fillArea, Color? userColor = null, float? lineWidth = null, string[] barLabels = null, DashStyle style = DashStyle.Solid)
        {
            this.barPlotXValues = xLabels;
            this.barPlotYValues = yValues;
            pointLabels = barLabels;
            this.fillArea = fillArea;
            this.userColor = userColor;
            this.label = label;
            visible = true;
            this.lineWidth = lineWidth == null ? DEFAULT_LINESTRENGHT : lineWidth.Value;
            this.symbolSize = 7.2f;
            this.symbolType = SymbolType.None;
            this.dashStyle = style;
        }
    }
}
