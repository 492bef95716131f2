using System;
using System.Drawing;
using System.Windows.Forms;

namespace ChartLib.Elements {
    /// <summary>
    /// Class SelectionChangedEventArgs.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs {
        /// <summary>
        /// The selection
        /// </summary>
        public Rectangle selection { get; set; }

        /// <summary>
        /// The adjustment mode
        /// </summary>
        public AdjustmentMode adjustmentMode { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionChangedEventArgs" /> class.
        /// </summary>
        /// <param name="selection">The selection.</param>
        /// <param name="adjustmentMode">The adjustment mode.</param>
        public SelectionChangedEventArgs( Rectangle selection, AdjustmentMode adjustmentMode ) {
            // Both values are stored as given; selection is the pixel rectangle from
            // SelectionPanel.getSelection.
            this.selection = selection;
            this.adjustmentMode = adjustmentMode;
        }
    }
}
