namespace PelbeRex.Stats.KernelEstimator.BandwithEstimation
{
    /// <summary>
    /// A different way to estemate the data's distribution around a point
    /// </summary>
    public interface IBandwidthEstimation
    {
        /// <summary>
        /// Returns a bandwidth derived from the sample.
        /// </summary>
        double estimate(double[] data);
    }
}
