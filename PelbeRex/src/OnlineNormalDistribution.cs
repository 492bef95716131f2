/*
 * Accumulates running statistics over a stream of values without storing them, using Welford's
 * single-pass update for the mean and squared deviations, alongside min, max and a running total.
 * Each AddValue call updates every field together, and the getters only read them, so results can
 * be read at any point.
 */
using System;

namespace PelbeRex
{

    public class OnlineNormalDistribution
    {


        private long count;
        /// <summary>
        /// mean is the running average; m2 is the running sum of squared deviations from it, which
        /// Sigma divides by count minus one.
        /// </summary>
        private double mean, m2;
        private ulong sum;
        /// <summary>
        /// These start at the opposite extremes so the first value replaces both; before any value
        /// is added, Max and Min return these sentinels.
        /// </summary>
        private double max = Double.MinValue;
        private double min = Double.MaxValue;

        public void AddValue(double value)
        {
            count++;

            var delta = value - mean;

            mean += delta / count;
            // This uses the already updated mean, so the product is the exact growth in squared
            // deviations; e.g. adding 2 then 4 gives mean 3 and m2 0 + 2*1 = 2, so Sigma is
            // sqrt(2/1) ≈ 1.414.
            m2 += delta * (value - mean);

            max = Math.Max(max, value);
            min = Math.Min(min, value);
            // Each value is cast to ulong before it is added, so fractional parts are dropped from
            // Total.
            sum = sum + (ulong)value;
        }

        public double Mean
        {
            get
            {
                if (count == 0)
                    return Double.NaN;
                else
                    return mean;
            }
        }

        public int N
        {
            get
            {
                return (int)count;
            }
        }

        public double Max
        {
            get
            {
                return max;
            }
        }

        public double Min
        {
            get
            {
                return min;
            }
        }

        public ulong Total
        {
            get
            {
                return sum;
            }
        }

        public double SquareSum
        {
            get
            {
                return m2;
            }
        }

        public double Sigma
        {
            get
            {
                // Sample standard deviation, with the n minus one divisor.
                return Math.Sqrt(m2 / (count - 1));
            }
        }

        public long Count
        {
            get
            {
                return count;
            }
        }

        public double getSigma()
        {
            return Sigma;
        }

        public double getMu()
        {
            return Mean;
        }
    }
}
