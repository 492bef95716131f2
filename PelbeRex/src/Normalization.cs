using PelbeRex.Stats;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelbeRex
{
    public class Normalization
    {
        /// <summary>
        /// median centering each row
        /// </summary>
        /// <param name="data"></param>
        /// <param name="rescale"></param>
        /// <returns></returns>
        public static double[,] medianCentering(double[,] data, bool rescale)
        {
            /// median center each row
            int width = data.GetUpperBound(0);
            int height = data.GetUpperBound(1);

            // Tracks the smallest centered value over the whole table so rescaling shifts
            // everything to start at zero.
            double minValue = double.MaxValue; /// for rescaling

            for (int r = 0; r <= width; r++)
            {
                /// for medianing 
                List<double> cd = new List<double>();
                for (int c = 0; c <= height; c++)
                {
                    cd.Add(data[r, c]);
                }

                /// median center
                double median = Stats.Stats.quantile(cd, 0.5);
                for (int c = 0; c <= height; c++)
                {
                    // The input array is changed in place and also returned.
                    data[r, c] = data[r, c] - median;
                    if (data[r, c] < minValue)
                    {
                        minValue = data[r, c];
                    }
                }
            }

            /// rescale
            if (rescale)
            {
                for (int i = 0; i <= width; i++)
                {
                    for (int k = 0; k <= height; k++)
                    {
                        // Adding the absolute value of the minimum lifts the smallest entry to
                        // zero only when that minimum is negative.
                        data[i, k] = data[i, k] + System.Math.Abs(minValue);
                    }
                }
            }
            /// retrun the result
            return data;
        }

        /// <summary>
        /// standardizing the values (mean, standard devision) to (0, 1)
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static Double[] standardizing(IEnumerable<double> values)
        {
            // All values equal give a standard deviation of zero, so every result becomes NaN.
            double count = values.Average();  /// mean of the values
            double sum = Stats.Stats.StandardDeviation(values); /// standard devision of the values
            double[] result = values.ToArray<double>();
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (result[i] - count) / sum; /// reduce each value to fit the normalization
            }
            return result;
        }
    }
}
