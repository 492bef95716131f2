/*
 * Models a normal distribution by its mean and standard deviation, given directly or estimated
 * from samples. Each sample constructor packs its input into a float[2, n] table, with row 0
 * holding values and row 1 holding weights. It passes that table to the virtual initialize, which
 * a subclass may replace. P, f, getDensity and getZ then read only mu and sigma.
 */
using System;
using System.Linq;

namespace PelbeRex
{
    public class BasicNormalDistribution
    {
        //
        // y_pred = mu + sigma * x_z
        //

        private static float[] onesF = new float[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
        protected double mu;    //mean
        protected double sigma; //standard deviation
        protected double n;     //number of samples
        protected double skewness, kurtosis;    //skewness and kurtosis of the distribution
        protected double squareSum; //square sum of the distribution given mean

        /// <summary>
        /// Standard normal quantiles for one-sided cumulative probabilities of 95%, 97.5% and 99%.
        /// </summary>
        public static readonly double CONF95 = 1.65;
        public static readonly double CONF97_5 = 1.96;
        public static readonly double CONF99 = 2.33;

        /// <summary>
        /// n, squareSum, skewness and kurtosis stay 0 here because initialize is never called.
        /// </summary>
        public BasicNormalDistribution(double mu, double sigma)
        {
            this.mu = mu;
            this.sigma = sigma;
        }

        /// <summary>
        /// Row 0 of values is read as samples and row 1 as their weights; both are narrowed to
        /// float.
        /// </summary>
        public BasicNormalDistribution(double[,] values)
        {
            float[,] T = new float[2, values.GetLength(1)]; //copy values to float array and initialize
            for (int i = 0; i < values.GetLength(1); i++)
            {
                T[0, i] = (float)values[0, i];
                T[1, i] = (float)values[1, i];
            }

            this.initialize(T);
        }

        public BasicNormalDistribution(double[] values)
        {
            int n = values.Length;  //initialize
            float[,] T = new float[2, n];
            for (int i = 0; i < n; i++)
            {
                // Each sample gets weight 1, so the result is the plain mean and sample standard
                // deviation.
                T[1, i] = 1;
                T[0, i] = (float)values[i];
            }

            this.initialize(T);
        }

        // Used for percentile populations
        public BasicNormalDistribution(float[,] values)
        {
            this.initialize(values);
        }

        /// <summary>
        /// Initializes with a single array data piont by converting it into a single column array
        /// </summary>
        /// <param name="values"></param>
        public BasicNormalDistribution(float[] values)
        {
            int n = values.Length;  //initialize
            float[,] T = new float[2, n];
            int b1 = n;
            int b2 = Math.Min(b1, onesF.Length);
            int i1 = 0;
            int i2 = 0;

            while (i1 < b1)
            {
                // BlockCopy counts bytes over the row-major layout, so byte offset n*4 is T[1,0],
                // the start of the weight row. For n = 50 the chunks are 22, 22 and 6 ones,
                // written at i1 = 0, 22 and 44.
                Buffer.BlockCopy(onesF, 0, T, n * 4 + i1 * 4, b2 * sizeof(float));

                i1 += b2;
                b2 = Math.Min(b2, b1 - i1);
                i2++;
            }

            Buffer.BlockCopy(values, 0, T, 0, n * 4);

            this.initialize(T);
        }

        /// <summary>
        /// Takes an array and calculate it's mean and standard deviation
        /// </summary>
        /// <param name="values"></param>
        protected virtual void initialize(float[,] values)
        {
            // A null table leaves every field at its default.
            if (values != null)
            {
                double n = 0, mu = 0, squareSum1 = 0;
                for (int i = 0; i < values.GetLength(1); i++)
                {
                    // Each weight is floored at 0.000001 in the running total, so the division
                    // below never divides by zero; a zero-weight entry still moves mu by nothing.
                    n += Math.Max(0.000001f, values[1, i]);
                    // Weighted one-pass update: mu moves by the deviation times this entry's share
                    // of the total weight, and squareSum adds the product of the deviations before
                    // and after the move. For samples 2 and 4 with weight 1, mu goes 2 then 3 and
                    // squareSum 0 then 2, so sigma = sqrt(2 / 1) ≈ 1.414.
                    double d = values[0, i] - mu;
                    mu += d * values[1, i] / n;
                    squareSum1 += d * (values[0, i] - mu) * values[1, i];
                }

                this.mu = mu;
                this.n = n;
                this.squareSum = squareSum1;
                // Divides by n - 1 for the sample standard deviation, and the cast keeps sigma at
                // float precision.
                this.sigma = (float)Math.Sqrt(squareSum1 / (this.n - 1));
            }
        }

        /// <summary>
        /// Cumulative distribution function (cdf)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double P(double x)
        {
            double z = getZ(x);
            return normal_cdf(z);
        }

        /// <summary>
        /// Probability density function (pdf)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double f(double x)
        {
            return ((1 / (this.sigma * Math.Sqrt(2 * Math.PI))) * Math.Exp(-0.5 * (Math.Pow((x - this.mu) / this.sigma, 2))));
        }

        public double getDensity(double left, double right)
        {
            // Probability mass between left and right; negative when right < left.
            return P(right) - P(left);
        }

        public double getZ(double x)
        {
            // A sigma of 0 gives an infinite or NaN z.
            return (x - this.mu) / this.sigma;
        }

        private double normal_cdf(double z)
        {
            // Evaluates a polynomial approximation in |z| and mirrors it for negative z. At z = 0
            // the power term is 1, ret is 0.5 and the result is 1 - 0.5 = 0.5.
            double w = z > 0 ? z : -z;
            double ret = 1 - Math.Pow(1 + w * (0.0498673470 + w * (0.0211410061 + w * (0.0032776263 + w * (0.0000380036 + w * (0.0000488906 + w * 0.0000053830))))), -16) / 2;
            w = z > 0 ? ret : 1 - ret;
            return w;
        }

        public double getMu()
        {
            return this.mu;
        }

        public double getSigma()
        {
            return this.sigma;
        }

        public double getSkewness()
        {
            return this.skewness;
        }

        public double getKurtosis()
        {
            return this.kurtosis;
        }

        public double[] getMoments()
        {
            return new double[] { this.mu, this.sigma, this.skewness, this.kurtosis };
        }

        public double getSquareSum()
        {
            return this.squareSum;
        }

        public double getN()
        {
            return this.n;
        }
    }
}
