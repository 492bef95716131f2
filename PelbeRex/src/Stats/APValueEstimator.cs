/*
 * Fits a model to a sample of null scores and uses it to give each target score an upper-tail
 * p-value, or to evaluate densities at given points. The abstract base fixes that interface. One
 * subclass fits a normal distribution from the sample mean and standard deviation; the other two
 * fit kernel density estimators whose bandwidth comes from GaussianApproximation scaled by a
 * correction factor. In each subclass getDistribution builds the model, and calculatePValues and
 * getDensity both go through it, so every call fits a new model.
 */
using PelbeRex.Stats.KernelEstimator;
using PelbeRex.Stats.KernelEstimator.BandwithEstimation;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;

namespace PelbeRex.Stats
{
    /// <summary>
    /// ToString returns getName, so an estimator prints by its name.
    /// </summary>
    public abstract class APvalueEstimator
    {
        public abstract string getName();
        /// <summary>
        /// Returns one p-value per target, in the same order as targets.
        /// </summary>
        public abstract List<double> calculatePValues(List<double> nulls, List<double> targets);
        public abstract double[] getDensity(double[] x);

        public override string ToString()
        {
            return getName();
        }

        /// <summary>
        /// Evaluates the density at each point of x using a model fitted on trainingX; in the
        /// single-argument overrides, x is also the training sample.
        /// </summary>
        public abstract double[] getDensity(double[] x, double[] trainingX);
    }

    public class NormalDistributionPValueEstimator : APvalueEstimator
    {
        public override List<double> calculatePValues(List<double> nulls, List<double> targets)
        {
            Accord.Statistics.Distributions.Univariate.NormalDistribution nd = getDistribution(nulls.ToArray());

            List<double> pvals = new List<double>(targets.Count);
            targets.ForEach(targetCScore =>
            {
                // Upper-tail probability of the fitted normal, so target scores further above the
                // null scores get smaller p-values.
                pvals.Add(nd.ComplementaryDistributionFunction(targetCScore));
            });
            return pvals;
        }

        public override double[] getDensity(double[] x, double[] trainingX)
        {
            var dist = getDistribution(trainingX);
            double[] density = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                density[i] = dist.ProbabilityDensityFunction(x[i]);
            }
            return density;
        }

        public override double[] getDensity(double[] x)
        {
            return getDensity(x, x);
        }

        public Accord.Statistics.Distributions.Univariate.NormalDistribution getDistribution(double[] x)
        {
            // The sample mean and standard deviation fix the normal; MathNet's StandardDeviation
            // uses the n minus one divisor.
            double mean = MathNet.Numerics.Statistics.Statistics.Mean(x);
            double stdDev = MathNet.Numerics.Statistics.Statistics.StandardDeviation(x);

            // If the constructor throws, the exception is printed and null is returned.
            Accord.Statistics.Distributions.Univariate.NormalDistribution nd = null;
            try
            {
                nd = new Accord.Statistics.Distributions.Univariate.NormalDistribution(mean, stdDev);

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return nd;
        }

        public override string getName()
        {
            return "Normal distribution estimator";
        }
    }

    public class KernelPValueEstimator : APvalueEstimator
    {
        /// <summary>
        /// Leaves bandwidthCorrection at its field default of 1.0; a call with no arguments binds
        /// here rather than to the optional-parameter overload.
        /// </summary>
        public KernelPValueEstimator()
        {
        }

        public KernelPValueEstimator(double bandwidthCorrection = 1)
        {
            this.bandwidthCorrection = bandwidthCorrection;
        }

        private double bandwidthCorrection = 1.0;

        public override List<double> calculatePValues(List<double> nulls, List<double> targets)
        {
            double[] buffer = new double[nulls.Count];
            // Copies the null scores into a fresh array byte by byte, 8 bytes per double, so the
            // estimator gets its own buffer.
            Buffer.BlockCopy(nulls.ToArray(), 0, buffer, 0, buffer.Length * 8);
            var kD = getDistribution(buffer);
            List<double> pvals = new List<double>(targets.Count);
            targets.ForEach(targetCScore =>
            {
                pvals.Add(kD.ComplementaryDistributionFunction(targetCScore));
            });
            return pvals;
        }

        public override double[] getDensity(double[] x, double[] trainingX)
        {
            var dist = getDistribution(trainingX);
            double[] density = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                density[i] = dist.density(x[i]);
            }
            return density;
        }

        public override double[] getDensity(double[] x)
        {
            return getDensity(x, x);
        }

        public DensityEstimator_Composite getDistribution(double[] x)
        {
            var estimator = new GaussianApproximation();
            // The approximated bandwidth is widened fourfold before the correction factor is
            // applied; e.g. an estimate of 0.5 with correction 1 gives 2.0.
            double bandwidth = estimator.estimate(x) * 4 * bandwidthCorrection;
            DensityEstimator_Composite kD = new DensityEstimator_Composite(x, bandwidth);
            return kD;
        }

        public override string getName()
        {
            return "Kernel density estimator";
        }
    }

    public class KernelPValueEstimator_Old : APvalueEstimator
    {
        public KernelPValueEstimator_Old()
        {
        }

        public KernelPValueEstimator_Old(double bandwidthCorrection = 1)
        {
            this.bandwidthCorrection = bandwidthCorrection;
        }

        private double bandwidthCorrection = 1.0;

        public override List<double> calculatePValues(List<double> nulls, List<double> targets)
        {
            double[] buffer = new double[nulls.Count];
            Buffer.BlockCopy(nulls.ToArray(), 0, buffer, 0, buffer.Length * 8);
            var kD = getDistribution(buffer);
            List<double> pvals = new List<double>(targets.Count);
            targets.ForEach(targetCScore =>
            {
                // The p-value is one minus getF at the score.
                pvals.Add(1.0 - kD.getF(targetCScore));
            });
            return pvals;
        }

        public override double[] getDensity(double[] x, double[] trainingX)
        {
            var dist = getDistribution(trainingX);
            double[] density = new double[x.Length];
            for(int i = 0; i < x.Length; i++)
            {
                density[i] = dist.density(x[i]);
            }
            return density;
        }

        public override double[] getDensity(double[] x)
        {
            return getDensity(x, x);
        }

        public DensityEstimator_MKII getDistribution(double[] x)
        {
            var estimator = new GaussianApproximation();
            // Unlike KernelPValueEstimator, there is no fourfold widening here; an estimate of 0.5
            // with correction 1 stays 0.5.
            double bandwidth = estimator.estimate(x) * bandwidthCorrection;
            DensityEstimator_MKII kD = new DensityEstimator_MKII(x, bandwidth);
            return kD;
        }

        public override string getName()
        {
            return "Kernel density estimator";
        }
    }
}
