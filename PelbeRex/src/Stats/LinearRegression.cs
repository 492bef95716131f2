/*
 * Holds a straight line y = K * x + D, fitted through the base class from x and y samples or given
 * as slope and intercept. predict clamps its results to optional bounds set by setMin and setMax,
 * while revert inverts the unclamped line. normalConfidenceIntervals gives a half-width for each
 * stored x.
 */
using System;
using System.Linq;

namespace PelbeRex.Stats
{
    [Serializable]
    public class LinearRegression : PolinomialRegression
    {
        /// <summary>
        /// minValue and maxValue apply only after their Set flag is raised, and a bound set to NaN
        /// is skipped.
        /// </summary>
        private double minValue;
        private double maxValue;
        private bool minValueSet = false;
        private bool maxValueSet = false;

        public LinearRegression()
        {
        }

        public LinearRegression(double[] xValues, double[] yValues) : base(xValues, yValues, 1)
        {
        }

        public LinearRegression(double k, double d) : base(new double[] { k, d })
        {
            this.degree = 1;
        }

        /// <summary>
        /// limits the result to the set minimum and maximum
        /// </summary>
        /// <param name="x">skewed peak</param>
        /// <returns>Predicts unskewed peak</returns>
        public override double predict(double x)
        {
            // factors[0] is the slope and factors[1] the intercept.
            double val = x * factors[0] + factors[1];

            // With factors 2 and 1, setMin(0) and setMax(10), predict(-3) gives -5, clamped to 0,
            // and predict(7) gives 15, clamped to 10.
            if (this.minValueSet && !double.IsNaN(this.minValue))
            {
                val = Math.Max(val, this.minValue);
            }

            if (this.maxValueSet && !double.IsNaN(this.maxValue))
            {
                val = Math.Min(val, this.maxValue);
            }

            return val;
        }

        public override double revert(double y)
        {
            // Ignores the bounds; a slope of 0 gives infinity or NaN.
            double val = (y - factors[1]) / factors[0];
            return val;
        }

        public double[] normalConfidenceIntervals(double z)
        {
            // Each half-width is z * sqrt(s² * (1/N + (x_i - mean x)² / Sxx)), where s² is the
            // residual sum of squares over N - 2.
            double[] confidence = new double[xValues.Length], differences = new double[xValues.Length];
            double avgX = xValues.Average(), yDiff = 0;
            int N = xValues.Length;

            for (int i = 0; i < N; i++)
            {
                differences[i] = Math.Pow(xValues[i] - avgX, 2);
                // Residuals come from predict, so any bounds set by setMin or setMax shape them.
                yDiff += Math.Pow(yValues[i] - predict(xValues[i]), 2);
            }

            // With N of 2 or fewer, or with all x equal, the divisions give infinity or NaN.
            double variance = yDiff / (N - 2);
            double diffSum = differences.Sum();

            for (int i = 0; i < N; i++)
            {
                confidence[i] = z * Math.Sqrt(variance * (1.0 / N + differences[i] / diffSum));
            }

            return confidence;
        }

        public void doNothing()
        {
            // does nothing
        }

        public double K
        {
            get
            {
                return factors[0];
            }
        }

        public double D
        {
            get
            {
                return factors[1];
            }
        }

        public void setMin(double y)
        {
            minValueSet = true;
            minValue = y;
        }

        public void setMax(double y)
        {
            maxValueSet = true;
            maxValue = y;
        }

        public double getMin()
        {
            // NaN signals that no bound was set.
            if (!minValueSet)
            {
                return double.NaN;
            }

            return minValue;
        }

        public double getMax()
        {
            if (!maxValueSet)
            {
                return double.NaN;
            }

            return maxValue;
        }

        public override string ToString()
        {
            // Prints three decimals; slope 2 and intercept 0.5 print as "2.000 * x + 0.500".
            return string.Format("{0:0.000}", factors[0]) + " * x + " + string.Format("{0:0.000}", factors[1]);
        }
    }
}
