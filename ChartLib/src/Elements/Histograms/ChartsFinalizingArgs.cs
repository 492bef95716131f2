using System;

namespace ChartLib.Elements.Histograms {
    /// <summary>
    /// the event parameters of the ChartsFinalizing event
    /// the event is called when all charts are finalized, but might not all be completely painted.
    /// </summary>
    [Serializable]
    public class ChartsFinalizingArgs : EventArgs {

        /// <summary>
        /// The data that was used to generate the charts
        /// </summary>
        public readonly object Data;

        /// <summary>
        /// constructor of the args
        /// </summary>
        /// <param name="data">The data that was used to generate the charts</param>
        public ChartsFinalizingArgs(object data) {
            // Data is typed as object, so handlers must cast it to the type the charts were built
            // from.
            Data = data;
        }
    
    }
}
