using MathNet.Numerics.Distributions;
using System;

namespace PelbeRex.Stats.Testing.StudentT
{
    public class StudentTTest
    {
        private bool useOneSampleTwoTailedTest;

        /// <summary>
        /// Initialize a class to calculate the student's T test statistic
        /// </summary>
        /// <param name="useOneSampleTwoTailedTest">Which test to conduct if there are only two samples</param>
        public StudentTTest(bool useOneSampleTwoTailedTest = true)
        {
            this.useOneSampleTwoTailedTest = useOneSampleTwoTailedTest;
        }
        /// <summary>
        /// Performs a statistical test 
        /// </summary>
        /// <param name="a">For a 1 - Sample - test, the function expects log data</param>
        /// <param name="meanA">Mean update variable</param>
        /// <param name="sigmaA">Sigma update variable</param>
        /// <param name="tstatistic">Resulting t-statistic</param>
        /// <param name="pValue">p-value</param>
        public void processOneSampleTtest(double[] a, ref double meanA, ref double sigmaA, ref double tstatistic, ref double pValue)
        {
            double sumA = 0;
            int numA = 0;
            for (int x = 0; x < a.Length; x++)
            {
                numA++;
                var z = a[x] - meanA;
                meanA = meanA + (z) / numA;
                sumA = sumA + z * (a[x] - meanA);
            }
            sigmaA = (float)Math.Sqrt(sumA / (numA - 1)); //that is - sigma (not variation)

            pValue = double.NaN;
            if (!Double.IsNaN(sigmaA))
            {
                pValue = oneSampleTwoTailedTtest(meanA, sigmaA, a.Length, ref tstatistic);
            }
        }
        private double twoSampleTwoTailedTtest(double meanA, double meanB, double sigmaA2, double sigmaB2, int numA, int numB)
        {
            var tstatistic = (meanA - meanB) / (Math.Sqrt(sigmaA2 / numA + sigmaB2 / numB));
            var pvalue = getTwoTailedPvalue(tstatistic, numA + numB - 2);

            return pvalue;
        }

        /// <summary>
        /// Tests the sample mean against 0 with n - 1 degrees of freedom.
        /// </summary>
        private double oneSampleTwoTailedTtest(double meanA, double sigmaA, int numA, ref double t)
        {
            //y = mx + c in 1 dimension is the sample mean and x = value for which one likes to calculate corresponding y-value
            //->therefore, mean of the gaussian distribution in each case is zero
            //dimension can be ignored anyway

            t = (meanA - 0) / ((sigmaA) / Math.Sqrt(numA));
            var pvalue = getTwoTailedPvalue(t, numA - 1);

            return pvalue;
        }

        /*
        t = the t value
        df = degrees of freedom
        location = location (mean)
        scale = scale (standard deviation)
        */
        private double getTwoTailedPvalue(double t, double df, double location = 0, double scale = 1)
        {
            var d = new MathNet.Numerics.Distributions.StudentT(location, scale, df);

            //p-Value in one tail is the function value of the p-density function (t-dist)
            //Use ittegrated distribution (cumulative distribution)
            //=> instead of calculating the area under the curve, return 1 - A
            //abs: test is two tailed

            var tProb = -Math.Abs(t);

            var oneTail = d.CumulativeDistribution(tProb);

            var twoTail = 2 * oneTail;

            return twoTail;
        }
    }
}
