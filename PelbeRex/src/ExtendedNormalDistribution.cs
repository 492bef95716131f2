/*
 * Replaces the base estimate with a two-pass weighted calculation that also yields skewness and
 * kurtosis. Because the base constructors call the virtual initialize, each sample constructor
 * here runs this override instead. The mu and sigma constructor computes no moments.
 */
using System;

namespace PelbeRex
{
    public class ExtendedNormalDistribution : BasicNormalDistribution
    {
        public ExtendedNormalDistribution(double mu, double sigma) : base(mu, sigma)
        {
        }

        public ExtendedNormalDistribution(double[,] values) : base(values)
        {
        }

        public ExtendedNormalDistribution(double[] values) : base(values)
        {
        }

        public ExtendedNormalDistribution(float[,] values) : base(values)
        {
        }

        public ExtendedNormalDistribution(float[] values) : base(values)
        {
        }

        /// <summary>
        /// calculates mean and standard deviation for the array plus skewness and kurtosis
        /// </summary>
        /// <param name="values"></param>
        protected override void initialize(float[,] values)
        {
            if (values != null)
            {
                this.mu = 0;
                this.n = 0;

                for (int i = 0; i < values.GetLength(1); i++)
                {
                    // First pass: mu is the weighted sum of values over the total weight. There is
                    // no floor on weights, so a total weight of 0 makes mu NaN or infinite.
                    this.mu += values[1, i] * values[0, i];
                    this.n += values[1, i];
                }

                this.mu = this.mu / this.n;

                double moment_4 = 0, moment_2 = 0;
                this.sigma = 0;
                for (int i = 0; i < values.GetLength(1); i++)
                {
                    // Second pass collects weighted fourth and second central moments around the
                    // final mean.
                    moment_4 += Math.Pow(values[0, i] - this.mu, 4) * values[1, i];
                    moment_2 += Math.Pow(values[0, i] - this.mu, 2) * values[1, i];
                }

                this.squareSum = moment_2;
                // Divides by n, not n - 1, so this is the population standard deviation and is not
                // rounded to float.
                this.sigma = Math.Sqrt(moment_2 / this.n);
                moment_2 = moment_2 / this.n;
                moment_4 = moment_4 / this.n;

                this.skewness = 0;
                for (int i = 0; i < values.GetLength(1); i++)
                {
                    // Each cubed deviation is divided by sigma cubed, giving the standardized
                    // third moment.
                    this.skewness += (Math.Pow(values[0, i] - this.mu, 3) / Math.Pow(this.sigma, 3)) * values[1, i];
                }

                // Dividing by total weight makes skewness the weighted mean of standardized cubed
                // deviations. The kurtosis that follows is m4 / m2² and not excess kurtosis, so
                // normal data gives about 3.
                this.skewness /= this.n;

                //normal kurtosis is 3, excess kurtosis needs to be minus 3
                this.kurtosis = moment_4 / (Math.Pow(moment_2, 2));
            }
        }
    }
}
