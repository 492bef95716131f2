/*
 * Fits a gamma distribution to positive samples with a closed-form approximation of the
 * maximum-likelihood shape, takes scale as mean / shape and returns a MathNet Gamma.
 */
using MathNet.Numerics.Distributions;
using System;

namespace PelbeRex.Stats {
    public class GammaDistribution {

        public static Gamma Estimate(double[] x) {
            // S = ln(mean) - mean(ln x) is at least 0; e.g. {1, 4} gives S of about 0.223, shape
            // about 2.39 and scale about 1.05. Zero or negative samples make the logs infinite or
            // NaN.
            double S = getS(x);
            double shape = getShape(S);
            double scale = getScale(x, shape);
            // MathNet's Gamma takes shape and rate, hence 1 / scale.
            return new MathNet.Numerics.Distributions.Gamma(shape, 1.0 / scale);
        }

        private static double getS(double[] x) {
            double sum = 0.0;
            double sumLog = 0.0;
            for (int i = 0; i < x.Length; i++) {
                sum = sum + x[i];
                sumLog = sumLog + Math.Log(x[i]);
            }
            double logMean = Math.Log(sum / x.Length);
            double meanLog = sumLog / x.Length;
            double S = logMean - meanLog;
            return S;
        }

        private static double getShape(double s) {
            return (3 - s + Math.Sqrt(Math.Pow(s - 3, 2) + 24 * s)) / (12 * s);
        }

        private static double getScale(double[] x, double k) {
            double sum = 0.0;
            for (int i = 0; i < x.Length; i++) {
                sum = sum + x[i];
            }
            return sum * (1.0 / (k * x.Length));
        }
    }
}
