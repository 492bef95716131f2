/*
 * Estimates a kernel bandwidth from the mean gap between successive values, scaled by count / 100.
 */
namespace PelbeRex.Stats.KernelEstimator.BandwithEstimation
{
    public class SimpleBandWidthEstimator : IBandwidthEstimation
    {
        public double estimate(double[] data)
        {
            double avgDelta = 0;
            for (int i = 0; i < data.Length - 1; i++)
            {
                avgDelta += data[i + 1] - data[i];
            }
            // The differences telescope, giving (last - first) / (n - 1).
            avgDelta /= data.Length - 1;
            return avgDelta * ((double)data.Length / 100);
        }
    }

}
