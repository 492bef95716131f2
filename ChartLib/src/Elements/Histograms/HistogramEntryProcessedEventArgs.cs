using System;

namespace ChartLib.Elements.Histograms {
    /// <summary>
    /// event args of the histogram entry processed event
	/// event is invoked if the histogram handling code encounters a field/method with the <see cref="HistogramValue"/> attribute.
    /// </summary>
    [Serializable]
    public class HistogramEntryProcessedEventArgs : EventArgs {
        /// <summary>
        /// The object that contains the histogram content
        /// </summary>
        public readonly object ProcessedObject;

        /// <summary>
        /// Constructor to create the event args
        /// </summary>
        /// <param name="processedObject">object that contains the histogram content</param>
        public HistogramEntryProcessedEventArgs(object processedObject) {
            // The object is stored as given, with no null check or copy.
            ProcessedObject = processedObject;

        }
    }
}
