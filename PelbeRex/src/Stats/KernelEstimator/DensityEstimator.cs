/*
 * Offers three density estimators over a sample. DensityEstimator is a kernel estimator on sorted
 * data that stores a cumulative integral at each sample and interpolates it in getF;
 * DensityEstimator_MKII delegates to Accord's EmpiricalDistribution; DensityEstimator_Composite
 * fits normal distributions to overlapping windows and mixes them by point count.
 */
using PelbeRex.Stats.KernelEstimator.KernelFunctions;
using System;
using System.Collections.Generic;
using System.Linq;
using PelbeRex.Stats.KernelEstimator.BandwithEstimation;
using Accord.Statistics.Distributions;
using Accord.Statistics.Distributions.Univariate;

namespace PelbeRex.Stats.KernelEstimator
{
    public class DensityEstimator
    {
        IKernel kernel;
        double h;
        double[] data;
        /// <summary>
        /// F[i] is the trapezoid-rule integral of density from data[0] to data[i], so F[0] is 0 and
        /// mass below the smallest sample is not counted.
        /// </summary>
        double[] F;

        IBandwidthEstimation bandWidthEstimator = new GaussianApproximation();

        public DensityEstimator(IKernel kernel, double[] data, IBandwidthEstimation estimator = null)
        {
            try
            {
                this.kernel = kernel;
                this.data = data;
                // Sorts the caller's array in place, since this.data is the same reference; the
                // bandwidth is estimated after sorting.
                Array.Sort(this.data);
                if (estimator != null)
                {
                    this.bandWidthEstimator = estimator;
                }
                h = bandWidthEstimator.estimate(data);

                init();
            }
            catch (Exception e)
            {
                // Any failure is printed and swallowed, which can leave h or F unset.
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Same setup with a fixed bandwidth and no exception handling.
        /// </summary>
        public DensityEstimator(IKernel kernel, double[] data, double bandwidth)
        {
            this.kernel = kernel;
            this.data = data;
            this.h = bandwidth;
            Array.Sort(this.data);
            init();
        }

        public double density(double x)
        {
            // Only points within h of x contribute, since w is 0 beyond that; the scan starts one
            // index before the search result, stops once data[i] exceeds x + h, and the sum is
            // scaled by 1 / (n h).
            int lowerdataindex = Math.Max(binarySearch(x - h) - 1, 0);
            double datalength = data.Length;
            double den = 0;
            for (int i = lowerdataindex; i < data.Length && data[i] <= x + h; i++)
            {
                den += w(x - data[i], h);
            }
            den = ((1 / (datalength * h)) * den);

            return den;
        }

        private void init()
        {
            F = new double[data.Length];
            for (int i = 0; i < data.Length - 1; i++)
            {
                // Each step adds the trapezoid between neighbouring samples, so equal samples
                // share the same F.
                F[i + 1] = (F[i]) + (data[i + 1] - data[i]) * ((density(data[i + 1]) + density(data[i])) / 2);
            }
        }

        public double getF(double x)
        {
            // E.g. data {1, 2, 2, 4} and x = 3: the search gives index 3 (value 4), index steps
            // back past equal values to 2 (value 2), and F is interpolated between (2, F[2]) and
            // (4, F[3]).
            int index = binarySearch(x);
            if (data[index].Equals(x))
            {
                return F[index];
            }
            int endindex = index;
            while (endindex < data.Length - 1 && data[endindex] < x)
            {
                endindex++;
            }
            // Above the last sample index is clamped to the last one and steps back to the
            // previous distinct value, so the result is extrapolated and then clamped to [0, 1].
            if (endindex == index && index > 0)
            {
                while (index > 0 && data[index].Equals(data[endindex]))
                {
                    index--;
                }
            }
            else if (endindex == index && index == 0)
            {
                // Below the first sample, endindex moves to the first value larger than data[0] so
                // the two interpolation points differ.
                while (endindex < data.Length - 1 && data[index].Equals(data[endindex]))
                {
                    endindex++;
                }
            }



            double fx = Stats.newtonInterpolation(x, data[index], F[index], data[endindex], F[endindex]);
            return Math.Max(0, Math.Min(1, fx));
        }

        private double w(double t, double h)
        {
            // Truncates kernels with unbounded support, such as the Gaussian, at |t| = h.
            if (Math.Abs(t) <= h)
            {
                return kernel.calc(t / h);
            }
            return 0;
        }



        private int binarySearch(double value)
        {
            // Gives the matching index or the insertion point, clamped to the last index; with
            // duplicates Array.BinarySearch may return any equal position.
            int exactsearchResult = Array.BinarySearch(data, value);
            if (exactsearchResult < 0)
            {
                exactsearchResult = ~exactsearchResult;
            }
            return Math.Min(exactsearchResult, data.Length - 1);
        }
    }

    public class DensityEstimator_MKII
    {
        private IUnivariateDistribution dist;

        public DensityEstimator_MKII(double[] data, double bandwidth)
        {
            dist = new EmpiricalDistribution(data, bandwidth);
        }

        public DensityEstimator_MKII(double[] data)
        {
            dist = new EmpiricalDistribution(data);
        }

        public double density(double x)
        {
            return dist.ProbabilityFunction(x);
        }

        public double getF(double x)
        {
            return dist.DistributionFunction(x);
        }
    }

    public class DensityEstimator_Composite
    {
        NormalDistribution[] dists;
        double[] Ns;

        public DensityEstimator_Composite(double[] data, double bandwith)
        {
            train(data, bandwith);
        }

        public double density(double x)
        {
            // Mixes each window's normal density weighted by the number of points it was fitted
            // on, divided by the total so weights sum to 1; with no windows this is 0 / 0, NaN.
            double density = 0;
            double totalCount = 0;
            for (int i = 0; i < dists.Length; i++)
            {
                density += (dists[i].ProbabilityDensityFunction(x) * Ns[i]);
                totalCount += Ns[i];
            }
            density /= totalCount;
            return density;
        }

        public double DistributionFunction(double x)
        {
            double densF = 0;
            double totalCount = 0;
            for (int i = 0; i < dists.Length; i++)
            {
                densF += (dists[i].DistributionFunction(x) * Ns[i]);
                totalCount += Ns[i];
            }
            densF /= totalCount;
            return densF;
        }

        public double ComplementaryDistributionFunction(double x)
        {
            double densF = 0;
            double totalCount = 0;
            for (int i = 0; i < dists.Length; i++)
            {
                densF += (dists[i].ComplementaryDistributionFunction(x) * Ns[i]);
                totalCount += Ns[i];
            }
            densF /= totalCount;
            return densF;
        }

        private void train(double[] data, double bandwith)
        {
            //generate overlapping bands
            double steps = bandwith / 2;
            double[] sortedD = new double[data.Length];
            // BlockCopy counts bytes, hence sizeof(double); the caller's array stays unsorted.
            System.Buffer.BlockCopy(data, 0, sortedD, 0, sortedD.Length * sizeof(double));
            Array.Sort(sortedD);
            List<NormalDistribution> tmpN = new List<NormalDistribution>();
            List<double> Ns = new List<double>();
            double lb = sortedD[0];
            double up = lb + bandwith;
            bool finished = false;
            // Windows [lb, up) of width bandwith advance by half a width; sorted {0, 1, 2, 3} with
            // bandwith 2 gives {0, 1}, {1, 2}, {2, 3}, the last ending the loop because up passes
            // every value.
            do
            {
                int fromI = Array.BinarySearch(sortedD, lb);
                int toI = Array.BinarySearch(sortedD, up);
                if (fromI < 0)
                {
                    fromI = ~fromI;
                }
                if (toI < 0)
                {
                    toI = ~toI;
                }
                // Set before fitting, so a final window with fewer than two points is dropped.
                finished = toI >= sortedD.Length;
                int length = toI - fromI;
                try
                {
                    // A window with fewer than two points is not fitted; the catch keeps lb and
                    // widens up by steps, or to infinity when steps is not positive so the next
                    // search reaches the end.
                    if (length <= 1)
                    {
                        throw new System.DivideByZeroException();
                    }
                    double[] sd2 = new double[length];
                    System.Buffer.BlockCopy(sortedD, fromI * sizeof(double), sd2, 0, length * sizeof(double));
                    BasicNormalDistribution d = new BasicNormalDistribution(sd2);
                    tmpN.Add(new NormalDistribution(d.getMu(), d.getSigma()));
                    Ns.Add(sd2.Length);
                    lb += steps;
                    up = lb + bandwith;
                }
                catch (Exception)
                {
                    Console.Write("");
                    up = steps > 0 ? up + steps : double.PositiveInfinity;
                }
            } while (!finished);
            this.dists = tmpN.ToArray();
            this.Ns = Ns.ToArray();
        }
    }
}
