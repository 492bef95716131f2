/*
 * Holds a single list of values together with display settings. Both constructors copy the input
 * and sort the copy ascending, so the caller's array keeps its order while dataPoints is always
 * sorted.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ChartLib
{
    public class DataSet1D
    {
        public double[] dataPoints { get; set; }
        public bool lineVisible { get; set; }
        public bool fillArea { get; set; }
        public String label { get; set; }
        public Color? userColor { get; set; }
        public bool visible { get; set; }
        public DashStyle dashStyle { get; set; }
        public DataSet1D(double[] points, String label, bool lineVisible, bool fillArea, Color? userColor = null, DashStyle style = DashStyle.Solid)
        {

            // Copies 8 bytes per double into a fresh array before sorting, so sorting never
            // touches the caller's array.
            dataPoints = new double[points.Length];
            System.Buffer.BlockCopy(points, 0, dataPoints,0, points.Length*8);
            Array.Sort(dataPoints);
            this.lineVisible = lineVisible;
            this.fillArea = fillArea;
            this.userColor = userColor;
            this.label = label;

            this.dashStyle = style;
            // An empty input array leaves the series hidden.
            if (points != null && points.Length > 0)
            {
                visible = true;
            }
            else
            {
                visible = false;
            }
        }
        public DataSet1D(float[] points, String label, bool lineVisible, bool fillArea, Color? userColor = null, DashStyle style = DashStyle.Solid)
        {
            // Each float is widened to double. This constructor sets visible to true even for an
            // empty array.
            double[] p = new double[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                p[i] = points[i];
                p[i] = points[i];
            }
            dataPoints = p;
            Array.Sort(dataPoints);
            this.lineVisible = lineVisible;
            this.fillArea = fillArea;
            this.userColor = userColor;
            this.label = label;
            visible = true;

            this.dashStyle = style;
        }
    }
}
