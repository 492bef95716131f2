/*
 * Checks two statistics types: an exponential regression must predict and invert the same after
 * its serialized text is parsed back, and a weighted distribution must count its fractional
 * weights by their sum.
 */
using PelbeRex;
using PelbeRex.Stats;
using Xunit;

namespace Tests.PelbeRex
{
    public class StatisticsTests
    {
        [Fact]
        public void ExponentialRegressionPredictsTheSameAfterSerializing()
        {
            // y = 2 * e^(0.5 * x)
            ARegression parsed = ARegression.ParseRegression(new ExponentialRegression(2, 0.5).Serialize());

            Assert.Equal(2 * System.Math.Exp(1.5), parsed.predict(3), 9);
            // revert is checked as the inverse of predict: the value predicted for x = 3 must give
            // back 3.
            Assert.Equal(3, parsed.revert(2 * System.Math.Exp(1.5)), 9);
        }

        [Fact]
        public void WeightedDistributionCountsFractionalWeightsAsTheirSum()
        {
            // Values 1 and 3 with weights 0.5 each: a total weight of one, mean 2, population
            // sigma 1.
            ExtendedNormalDistribution d = new ExtendedNormalDistribution(new float[,] { { 1, 3 }, { 0.5f, 0.5f } });

            Assert.Equal(1, d.getN(), 9);
            Assert.Equal(2, d.getMu(), 9);
            Assert.Equal(1, d.getSigma(), 9);
        }
    }
}
