/*
 * Smooths y values against x with locally weighted linear regression. It can repeat the fit with
 * robustness weights that shrink the influence of points with large residuals. smooth sorts the
 * points by x while remembering their original positions. It then fits one weighted line per point
 * inside a window of nearest neighbours and writes each fitted value back to the point's original
 * slot. updateBandwidthInterval slides that window, tricube supplies the distance weights, and the
 * bandwidth is a fraction of the point count.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace PelbeRex.Stats
{
    public class LoessRegression
    {
        /// <summary>
        /// Fraction of all points in each local window. The parameterless constructor copies these
        /// statics, so changing them affects later instances.
        /// </summary>
        public static double DEFAULT_BANDWIDTH = 0.3;
        /// <summary>
        /// Zero extra passes means a single fit without robustness weighting.
        /// </summary>
        public static int DEFAULT_ROBUSTNESS_ITERS = 0;

        private double bandwidth;
        private int robustnessIters;

        public LoessRegression()
        {
            this.bandwidth = DEFAULT_BANDWIDTH;
            this.robustnessIters = DEFAULT_ROBUSTNESS_ITERS;
        }

        /// <summary>
        /// Throws ApplicationException for a bandwidth outside [0, 1] or a negative iteration
        /// count. A bandwidth too small for the data is only rejected later in smooth, once n is
        /// known.
        /// </summary>
        public LoessRegression(double bandwidth, int robustnessIters)
        {
            if (bandwidth < 0d || bandwidth > 1d)
            {
                throw new ApplicationException(string.Format("bandwidth must be in the interval [0,1], but got {0}", bandwidth));
            }

            this.bandwidth = bandwidth;

            if (robustnessIters < 0)
            {
                throw new ApplicationException(string.Format("the number of robustness iterations must be non-negative, but got {0}", robustnessIters));
            }

            this.robustnessIters = robustnessIters;
        }

        public double[] smooth(double[] xValues, double[] yValues)
        {
            if (xValues.Length != yValues.Length)
            {
                throw new ApplicationException(String.Format("Loess expects the abscissa and ordinate arrays to be of the same size, but got {0} abscisssae and {1} ordinatae", xValues.Length, yValues.Length));
            }

            int n = xValues.Length;
            if (n == 0)
            {
                throw new ApplicationException("Loess expects at least 1 point");
            }
            
            // Each tuple carries x, y and the original index so that results can be returned in
            // input order after sorting. OrderBy is stable, but equal x values are then rejected
            // by checkStrictlyIncreasing.
            List<Tuple<double, double, int>> xValData = new List<Tuple<double, double, int>>();
            for (int i = 0; i < xValues.Length; i++)
            {
                xValData.Add(new Tuple<double, double, int>(xValues[i], yValues[i], i));
            }
            xValData = xValData.OrderBy((entry) => { return entry.Item1; }).ToList();

            double[] sortedXValues = new double[xValues.Length];
            double[] sortedYValues = new double[yValues.Length];
            int[] xOriginalOrderValues = new int[xValues.Length];

            int index = 0;
            foreach (var xval in xValData)
            {
                sortedXValues[index] = xval.Item1;
                sortedYValues[index] = xval.Item2;
                xOriginalOrderValues[index] = xval.Item3;
                index++;
            }

            // Duplicate or out-of-order x values throw ApplicationException here.
            checkStrictlyIncreasing(sortedXValues);

            // A single point is returned unchanged. Two points are returned as given, without
            // fitting.
            if (n == 1)
            {
                return new double[]{ sortedYValues[0] };
            }

            if (n == 2)
            {
                return new double[]{ yValues[0], yValues[1] };
            }

            // The window size is truncated toward zero. With the default 0.3, n = 20 gives 6
            // points, while n = 6 gives 1 and throws.
            int bandwidthInPoints = (int)(bandwidth * n);
            if (bandwidthInPoints < 2)
            {
                throw new ApplicationException(String.Format("the bandwidth must be large enough to accomodate at least 2 points. There are {0}  data points, and bandwidth must be at least {1} but it is only {2}", n, 2 / (double)n, bandwidth));
            }

            double[] additionalYValues = new double[n];
            double[] residuals = new double[n];
            double[] residualsCopy = new double[n];
            double[] robustnessWeights = new double[n];

            // initialize the robustness weights and set them all to 1.
            for (int i = 0; i < robustnessWeights.Length; i++)
            {
                robustnessWeights[i] = 1d;
            }

            // Runs robustnessIters + 1 passes; every pass after the first uses the
            // robustnessWeights computed at the end of the previous pass.
            for (int iter = 0; iter <= robustnessIters; ++iter)
            {
                // The window starts as the first bandwidthInPoints sorted points and is reset on
                // every pass.
                int[] bandwidthInterval = new int[] { 0, bandwidthInPoints - 1 };

                for (int i = 0; i < n; i++)
                {
                    double x = sortedXValues[i];

                    if (i > 0)
                    {
                        // Moves the window at most one position per point, which keeps up because
                        // i also advances by one.
                        updateBandwidthInterval(sortedXValues, i, bandwidthInterval);
                    }

                    int ileft = bandwidthInterval[0], iright = bandwidthInterval[1];

                    // determine if the left or the right end of the interval is closer to the x value being approximated.
                    // observations should be weighted by proximity to this point
                    int edge;
                    // The farther end of the window sets the distance scale. Because the window
                    // holds at least two strictly increasing x values, that distance is never
                    // zero.
                    if (sortedXValues[i] - sortedXValues[ileft] > sortedXValues[iright] - sortedXValues[i])
                    {
                        edge = ileft;
                    }
                    else
                    {
                        edge = iright;
                    }

                    double sumWeights = 0d,
                        sumX = 0d,
                        sumXSquared = 0d,
                        sumY = 0d,
                        sumXY = 0d;
                    // Scaling by the farthest distance keeps tricube arguments in [0, 1], so the
                    // farthest point gets weight 0.
                    double denom = Math.Abs(1d / (sortedXValues[edge] - x));

                    for (int k = ileft; k <= iright; ++k)
                    {
                        double xk = sortedXValues[k], yk = sortedYValues[k];
                        double dist;
                        if (k < i)
                        {
                            dist = x - xk;
                        }
                        else
                        {
                            dist = xk - x;
                        }

                        double w = tricube(dist * denom) * robustnessWeights[k];
                        double xkw = xk * w;
                        sumWeights += w;
                        sumX += xkw;
                        sumXSquared += xk * xkw;
                        sumY += yk * w;
                        sumXY += yk * xkw;
                    }

                    double meanX = sumX / sumWeights;
                    double meanY = sumY / sumWeights;
                    double meanXY = sumXY / sumWeights;
                    double meanXSquared = sumXSquared / sumWeights;

                    double beta;
                    // Weighted least squares: beta is the weighted covariance of x and y over the
                    // weighted variance of x. When that variance is zero, the fit falls back to a
                    // flat line at the weighted mean of y.
                    if (meanXSquared == meanX * meanX)
                    {
                        beta = 0d;
                    }
                    else
                    {
                        beta = (meanXY - meanX * meanY) / (meanXSquared - meanX * meanX);
                    }

                    double alpha = meanY - beta * meanX;

                    additionalYValues[i] = beta * x + alpha;
                    // These absolute residuals drive the robustness weights for the next pass.
                    residuals[i] = Math.Abs(sortedYValues[i] - additionalYValues[i]);
                }

                // The last pass stops before reweighting, so its fitted values are the result.
                if (iter == robustnessIters)
                {
                    break;
                }

                Array.Copy(residuals, residualsCopy, n);
                Array.Sort(residualsCopy);
                // Takes the upper median for even n. A zero median stops early with the current
                // fit, because the weights below divide by it.
                double medianResidual = residualsCopy[n / 2];

                if (medianResidual == 0)
                {
                    break;
                }

                for (int i = 0; i < robustnessWeights.Length; ++i)
                {
                    // Bisquare weights: a residual of six median residuals or more gets weight 0.
                    // For example, median 0.5 and residual 1.5 give arg 0.5 and weight 0.5625.
                    double arg = residuals[i] / (6.0 * medianResidual);
                    robustnessWeights[i] = (arg >= 1d) ? 0d : Math.Pow(1 - arg * arg, 2);
                }
            }

            double[] result = new double[additionalYValues.Length];
            // xOriginalOrderValues[i] is the input position of the i-th sorted point, so this
            // scatter restores input order.
            for (int i = 0; i < xOriginalOrderValues.Length; i++)
            {
                result[xOriginalOrderValues[i]] = additionalYValues[i];
            }
            return result;
        }

        /// <summary>
        /// Shifts both window ends right by one when the point just past the right end is closer to
        /// x[i] than the current left end. This keeps the window size fixed; at the end of the
        /// array the window stays put.
        /// </summary>
        private static void updateBandwidthInterval(double[] xval, int i, int[] bandwidthInterval)
        {
            int left = bandwidthInterval[0];
            int right = bandwidthInterval[1];

            if (right < xval.Length - 1
                && xval[right + 1] - xval[i] < xval[i] - xval[left])
            {
                bandwidthInterval[0]++;
                bandwidthInterval[1]++;
            }
        }

        /// <summary>
        /// Returns (1 − x³)³, which is 1 at 0 and 0 at 1 for the [0, 1] arguments that smooth
        /// passes.
        /// </summary>
        private static double tricube(double x)
        {
            double tmp = 1 - x * x * x;
            return tmp * tmp * tmp;
        }

        /// <summary>
        /// Throws ApplicationException naming the index of the first infinite or NaN value;
        /// isAbscissae only picks the message.
        /// </summary>
        private static void checkAllFiniteReal(double[] values, bool isAbscissae)
        {
            for (int i = 0; i < values.Length; ++i)
            {
                double x = values[i];
                if (Double.IsInfinity(x) || Double.IsNaN(x))
                {
                    String msg = isAbscissae ? "all abscissae must be finite real numbers, but {0}-th is {1}" : "all ordinatae must be finite real numbers, but {0}-th is {1}";
                    
                    throw new ApplicationException(String.Format(msg, i, x));
                }
            }
        }

        /// <summary>
        /// Throws on the first value that is not greater than its predecessor; empty and
        /// single-element arrays pass.
        /// </summary>
        private static void checkStrictlyIncreasing(double[] xval)
        {
            for (int i = 0; i < xval.Length; ++i)
            {
                if (i >= 1 && xval[i - 1] >= xval[i])
                {
                    throw new ApplicationException(String.Format("the abscissae array must be sorted in a strictly increasing order, but the {0}-th element is {1} whereas {2}-th is {3}", i - 1, xval[i - 1], i, xval[i]));
                }
            }
        }
    }
}
