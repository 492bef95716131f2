using PelbeRex;
using PelbeRex.Stats;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChartLib.Elements.Histograms {
    /// <summary>
    /// a calculation strategy for the optimal bins of a histogram
    /// </summary>
    public abstract class AHistogramBinStrategy {

        /// <summary>
        /// returns a display name of the rule used
        /// </summary>
        protected abstract String getName();
        
        /// <summary>
        /// calculates the recommended number of bins
        /// </summary>
        /// <param name="allData">array of all values</param>
        /// <returns>number of recommended bins</returns>
        public abstract int getAppropriateBinNr(double[] allData);

        /// <summary>
        /// returns the name of the rule
        /// </summary>
        public override string ToString() {
            return getName();
        }
    }

    /// <summary>
    /// calculates the recommended number of bins using the Doane rule
    /// </summary>
    public class DoanesBinStrategy:AHistogramBinStrategy {
        /// <summary>
        /// calculates the recommended number of bins
        /// </summary>
        /// <param name="allData">array of all values</param>
        /// <returns>number of recommended bins</returns>
        public override int getAppropriateBinNr(double[] allData) {
            // The skewness comes from ExtendedNormalDistribution. The array is copied before it is
            // handed over.
            BasicNormalDistribution bnd = new ExtendedNormalDistribution(allData.ToArray());
            double SG1 = bnd.getSkewness();
            double n = allData.Length;
            double sigmaG1 = getSG1(n);
            // 3.322 approximates 1/log10(2). With n=100 and zero skewness this gives 3.322*2+1
            // ≈ 7.64, which rounds to 8.
            double classNumber = 3.322 * Math.Log10(n) + 1 + Math.Log(1 + Math.Abs(SG1) / sigmaG1, 2);
            return (int)Math.Round(classNumber);
        }
        /// <summary>
        /// utility method to calculate part of the rule
        /// </summary>
        /// <param name="n">total number of values</param>
        private double getSG1(double n) {
            // This is the standard error of skewness. For n ≤ 2 it is 0 or the square root of a
            // negative number, so the skewness term becomes Infinity or NaN.
            return (Math.Sqrt((6 * (n - 2) / ((n + 1) * (n + 3)))));
        }

        /// <summary>
        /// returns the display name of the rule
        /// </summary>
        protected override string getName() {
            return "Doane's Rule";
        }
    }

    /// <summary>
    /// calculates the recommended number of bins using the Sturges rule
    /// </summary>
    public class SturgesBinStrategy:AHistogramBinStrategy {
        /// <summary>
        /// calculates the recommended number of bins
        /// </summary>
        /// <param name="allData">array of all values</param>
        /// <returns>number of recommended bins</returns>
        public override int getAppropriateBinNr(double[] allData) {
            double n = allData.Length;
            // Rounds up, unlike Doane, which rounds to nearest. Example: n=100 gives ceil(7.64) =
            // 8.
            return (int) (Math.Ceiling(3.322 * Math.Log10(n) + 1));
        }

        /// <summary>
        /// returns the display name of the rule
        /// </summary>
        protected override string getName() {
            return "Sturges' Rule";
        }
    }

    /// <summary>
    /// calculates the recommended number of bins using the Freedman-Diaconis rule
    /// </summary>
    public class FreedmanDiaconisBinStrategy:AHistogramBinStrategy {
        /// <summary>
        /// calculates the recommended number of bins using the Freedman-Diaconis rule
        /// </summary>
        /// <param name="allData">array of all values</param>
        /// <returns>number of recommended bins</returns>
        public override int getAppropriateBinNr(double[] allData) {
            List<double> variables = new List<double>(allData);
            variables.Sort();
            // Sorting first lets min and max be read from the ends. An empty array throws here.
            double min = variables[0];
            double max = variables[variables.Count - 1];
            double range = max - min;
            double quantil1 = Stats.quantile(variables, 0.25);
            double quantil3 = Stats.quantile(variables, 0.75);
            double IQR = quantil3 - quantil1;
            // Bin width is 2·IQR·n^(-1/3). Example: IQR=10 and n=1000 gives a width of 2. When IQR
            // is 0, as when more than half the values are equal, the width is 0 and the data get
            // one bin.
            double binWidth = 2 * IQR * Math.Pow(variables.Count, -1d / 3);
            if (binWidth == 0) {
                return 1;
            }
            return (int) Math.Ceiling(range / binWidth);
        }

        /// <summary>
        /// returns the display name of the rule
        /// </summary>
        protected override string getName() {
            return "Freedman-Diaconis Rule";
        }
    }

    /// <summary>
    /// calculates the recommended number of bins using the quantile rule
    /// </summary>
    public class OMBQuantileHistogramBinStrategy:AHistogramBinStrategy {
        /// <summary>
        /// calculates the recommended number of bins using the quantile rule
        /// </summary>
        /// <param name="allData">array of all values</param>
        /// <returns>number of recommended bins</returns>
        public override int getAppropriateBinNr(double[] allData) {
            List<double> variables = new List<double>(allData);
            variables.Sort();
            double q1 = Stats.quantile(variables, 0.25);
            double q3 = Stats.quantile(variables, 0.75);
            double IQR = q3 - q1;
            // Same Tukey fences and whisker search as the box plot. The range is taken between the
            // whiskers, so outliers do not widen the bins.
            double upperBound = q3 + IQR * 1.5;
            double lowerBound = q1 - IQR * 1.5;
            double lowerWhiskers = q1;
            double upperWhiskers = q3;
            for (int i = 0; i < allData.Length; i++) {
                if (allData[i] > lowerBound && allData[i] < q1) {
                    lowerWhiskers = Math.Min(allData[i], lowerWhiskers);
                }
                if (allData[i] < upperBound && allData[i] > q3) {
                    upperWhiskers = Math.Max(allData[i], upperWhiskers);
                }
            }
            double range = upperWhiskers - lowerWhiskers;
            // Uses half the Freedman-Diaconis width, that is IQR·n^(-1/3) without the factor 2. As
            // there, a width of 0 gives one bin.
            double binWidth = IQR * Math.Pow(variables.Count, -1d / 3);
            if (binWidth == 0) {
                return 1;
            }
            return (int) Math.Ceiling(range / binWidth);
        }

        /// <summary>
        /// returns the display name of the rule
        /// </summary>
        protected override string getName() {
            return "OMB Quantile Rule";
        }
    }
}
