/*
 * Fits a robust line: parse takes the slope between every pair of points, keeps the middle sorted
 * slope, then keeps the middle sorted intercept y minus slope times x, storing slope and intercept
 * in factors.
 */
using System;

namespace PelbeRex.Stats
{
    public class TheilSenRegression : LinearRegression
    {
        /// <summary>
        /// Create a TheilSenRegression
        /// </summary>
        /// <param name="xValues">x values</param>
        /// <param name="yValues">y values</param>
        public TheilSenRegression(double[] xValues, double[] yValues) : base(xValues, yValues)
        {
        }

        /// <summary>
        /// Create a TheilSen regression
        /// </summary>
        /// <param name="k">Slope</param>
        /// <param name="d">Intercept</param>
        public TheilSenRegression(double k, double d) : base(k, d)
        {
        }
        protected override void parse(double[] xValues, double[] yValues)
        {
            var num = xValues.Length;
            // n points give n(n-1)/2 pairs, e.g. 3 points give 3 slopes.
            double[] slopes = new double[(num * (num - 1)) / 2];

            int sIdx = 0;
            for (int i = 0; i < xValues.Length; i += 1)
            {
                for (int j = i + 1; j < xValues.Length; j += 1)
                {
                    slopes[sIdx] = ((yValues[j] - yValues[i]) / (xValues[j] - xValues[i]));
                    sIdx++;
                }
            }

            Array.Sort(slopes);

            // With fewer than two points no slope exists and factors is left unchanged.
            if (slopes.Length > 0)
            {
                // For an even count this takes the upper middle value, not an average. With (0,0),
                // (1,2), (2,3) the sorted slopes are 1, 1.5, 2, giving 1.5; intercepts 0, 0.5, 0
                // sort to 0, 0, 0.5, giving 0.
                double slope = slopes[slopes.Length / 2];
                double[] intercepts = new double[num];

                for (int i = 0; i < num; ++i)
                {
                    intercepts[i] = yValues[i] - slope * xValues[i];
                }
                Array.Sort(intercepts);
                var intercept = intercepts[intercepts.Length / 2];

                factors[0] = slope;
                factors[1] = intercept;
            }
        }
    }
}
