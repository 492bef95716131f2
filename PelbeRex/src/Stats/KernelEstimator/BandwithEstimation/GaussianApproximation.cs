using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.Statistics;
using System;

namespace PelbeRex.Stats.KernelEstimator.BandwithEstimation
{
    public class GaussianApproximation : IBandwidthEstimation
    {
        public double estimate(double[] data)
        {
            //adaptive:   mopt? = argmin sum_{i=1}^n (w_mi/w_m - hat(p)_i)^2 
            //nonadaptive: mopt = argmin sum^{k-1}_k=0 (((w_mi/w_m) - p(x_k))^2

            //Silverman-Bandbreite
            // m = (4 * sigma?5 )(3M)
            int M = data.Length;
            double sigma = Statistics.StandardDeviation(data);
            // Silverman rule of thumb: (4*sigma^5 / (3n))^(1/5). Fewer than two values gives NaN,
            // and constant data give a zero bandwidth.
            double m = Math.Pow((4 * Math.Pow(sigma, 5)) / (3 * M), (1.0 / 5.0));
            return m;
        }
    }
}
