// Stand-in for Accord.NET's Accord.Statistics (not served by any registry): a Gaussian kernel
// estimate over the samples, as PelbeRex's DensityEstimator_MKII calls it. The kernel sums are
// computed with MathNet.Numerics.
using System;
using MathNet.Numerics.Distributions;

namespace Accord.Statistics.Distributions.Univariate
{
    public class EmpiricalDistribution : IUnivariateDistribution
    {
        private readonly double[] samples;
        private readonly double bandwidth;

        /// <summary>Uses Silverman's rule of thumb for the bandwidth.</summary>
        public EmpiricalDistribution(double[] samples)
            : this(samples, 1.06 * MathNet.Numerics.Statistics.Statistics.StandardDeviation(samples) * Math.Pow(samples.Length, -0.2))
        {
        }

        public EmpiricalDistribution(double[] samples, double bandwidth)
        {
            this.samples = samples;
            this.bandwidth = bandwidth;
        }

        public double ProbabilityFunction(double x)
        {
            return MathNet.Numerics.Statistics.KernelDensity.EstimateGaussian(x, bandwidth, samples);
        }

        public double DistributionFunction(double x)
        {
            double sum = 0;
            foreach (double s in samples)
            {
                sum += Normal.CDF(s, bandwidth, x);
            }
            return sum / samples.Length;
        }
    }
}
