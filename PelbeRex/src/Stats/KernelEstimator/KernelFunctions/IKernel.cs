namespace PelbeRex.Stats.KernelEstimator.KernelFunctions
{
    /// <summary>
    /// Statistical Kernel methods to estimate variance at certain points.
    /// IKernel functions depend on the data distribution in the neighborhood area
    /// </summary>
    public interface IKernel
    {
        /// <summary>
        /// Kernel weight at the scaled distance t.
        /// </summary>
        double calc(double t);
    }
}
