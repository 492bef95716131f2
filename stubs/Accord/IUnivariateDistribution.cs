// Stand-in for Accord.NET's Accord.Statistics (not served by any registry): the univariate
// distribution interface that PelbeRex's DensityEstimator_MKII calls. The computation is handed to
// MathNet.Numerics.
namespace Accord.Statistics.Distributions
{
    public interface IUnivariateDistribution
    {
        double ProbabilityFunction(double x);

        double DistributionFunction(double x);
    }
}
