using System;
using ZedGraph;

namespace ChartLib.Elements
{
    /// <summary>
    /// The axes of a chart after their scale has changed.
    /// </summary>
    public class AxisChangedEventArgs : EventArgs
    {
        public readonly XAxis XAxis;

        public readonly YAxis YAxis;

        public AxisChangedEventArgs(XAxis xAxis, YAxis yAxis)
        {
            XAxis = xAxis;
            YAxis = yAxis;
        }
    }
}
