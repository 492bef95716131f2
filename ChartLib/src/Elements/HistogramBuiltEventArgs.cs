/*
 * Carries a histogram's pane, its data sets and whether they are normalized to
 * HistogramBuiltHandler listeners, each fixed once by the constructor.
 */
using System;
using System.Collections.Generic;
using ZedGraph;

namespace ChartLib.Elements
{
    [Serializable]
    public class HistogramBuiltEventArgs : EventArgs
    {
        public readonly GraphPane GraphPane;

        public readonly List<DataSet1D> Data;

        public readonly bool Normalized;

        public HistogramBuiltEventArgs(GraphPane graphPane, List<DataSet1D> data, bool normalized)
        {
            GraphPane = graphPane;
            // The list is kept by reference, so later changes to it by the caller show through
            // here.
            Data = data;
            Normalized = normalized;
        }
    }
}
