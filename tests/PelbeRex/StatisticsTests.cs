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
            Assert.Equal(3, parsed.revert(2 * System.Math.Exp(1.5)), 9);
        }
    }
}
