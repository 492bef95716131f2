namespace ProcessLayer.SpectraSearch
{
    using PelbeRex.Stats;
    using ProteomicsTools.MSAlgorithms;

    /// <summary>
    /// Used to convert centroided data, which is represented as individual datapoint into binned data according to the given binning strategy
    /// </summary>
    public abstract class ABinningStrategy
    {
        /// <summary>
        /// Converts the original outcoms data points into bins 
        /// </summary>
        /// <param name="data">An array of datapoints, with m/z values on position 0, intensities on position 1, and the index on position 2</param>
        public abstract double[,] createBins(double[,] data);
    }
}
