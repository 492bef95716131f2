// Stand-in for Accord.NET's Accord.Statistics (not served by any registry): the normal
// distribution that PelbeRex's p-value and density estimators call, computed by
// MathNet.Numerics.Distributions.Normal.
using System;
using MathNet.Numerics.Distributions;

namespace Accord.Statistics.Distributions.Univariate
{
    public class NormalDistribution : IUnivariateDistribution
    {
        private readonly Normal normal;

        public NormalDistribution(double mean, double stdDev)
        {
            if (!(stdDev > 0) || double.IsInfinity(stdDev) || double.IsNaN(mean))
            {
                throw new ArgumentOutOfRangeException("stdDev", "Standard deviation must be positive.");
            }
            normal = new Normal(mean, stdDev);
        }

        public double ProbabilityDensityFunction(double x)
        {
            return normal.Density(x);
        }

        public double ProbabilityFunction(double x)
        {
            return ProbabilityDensityFunction(x);
        }

        public double DistributionFunction(double x)
        {
            return normal.CumulativeDistribution(x);
        }

        public double ComplementaryDistributionFunction(double x)
        {
            return 1.0 - normal.CumulativeDistribution(x);
        }
    }
}
