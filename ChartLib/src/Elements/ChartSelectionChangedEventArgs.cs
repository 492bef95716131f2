using System;

namespace ChartLib.Elements
{
    /// <summary>
    /// The selected x range of a chart, in x axis units.
    /// </summary>
    public class ChartSelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The x value where the selection starts
        /// </summary>
        public readonly double Start;

        /// <summary>
        /// The x value where the selection ends
        /// </summary>
        public readonly double End;

        public ChartSelectionChangedEventArgs(double start, double end)
        {
            Start = start;
            End = end;
        }
    }
}
