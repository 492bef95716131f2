/*
 * Supplies kernels for DensityEstimator, evaluated at the scaled offset t = (x - sample) / h.
 */
using System;

namespace PelbeRex.Stats.KernelEstimator.KernelFunctions
{
    public class EpanechnikovKernel : IKernel
    {
        private static double c = Math.Sqrt(5);

        public double calc(double t)
        {
            if (-1 < t && t < 1)
            {
                // Integrates to 1 over (-1, 1) and is 0 outside.
                return .75 * (1 - t * t);
            }
            return 0;
        }
    }

    public class GaussianKernel : IKernel
    {
        private static double c = 1 / Math.Sqrt(2 * Math.PI);
        public double calc(double t)
        {
            return c * Math.Exp(t * t * (-.5));
        }
    }


    public class UniformKernel : IKernel
    {
        public double calc(double t)
        {
            // Constant in t; DensityEstimator's window limits t to [-1, 1], where this integrates
            // to 1.
            return 0.5;
        }
    }
}
