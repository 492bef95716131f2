using System;

namespace ChartLib.Elements.Histograms {
    /// <summary>
    /// event args of the HistogramChart Post Process Event
    /// The event is invoked after the histogram.Finalize() is invoked
    /// </summary>
    [Serializable]
    public class HistogramChartPostProcessEventArgs : EventArgs {
        /// <summary>
        /// Histogram object that raised the event
        /// </summary>
        public readonly HistogramPanel Histogram;
        /// <summary>
        /// Data that the histogram was created from
        /// </summary>
        public readonly HistogramData Data;

        /// <summary>
        /// Constructor to create the event args
        /// </summary>
        /// <param name="histogram">histogram object that sent the event</param>
        /// <param name="data">the data that the histogram was based on</param>
        public HistogramChartPostProcessEventArgs(HistogramPanel histogram, HistogramData data) {
            // Both references are stored as given. Handlers see the live panel and data after
            // Finalize, not snapshots.
            Histogram = histogram;
            Data = data;
        }
    }
}
