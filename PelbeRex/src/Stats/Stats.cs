using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Accord.Statistics;
using TELVOTROExceptions;

namespace PelbeRex.Stats
{
    /// <summary>
    /// The list-based quantile overloads sort the caller's list in place, so its order changes
    /// after the call.
    /// </summary>
    public class Stats
    {
        public static double zScore(double X, double mu, double sigma)
        {
            if(sigma > 0)
            {
                return (X - mu) / sigma;
            }
            return double.NaN;
        }

        /// <summary>
        /// Returns the sorted element at index floor(p * count), with no interpolation. For
        /// example, 10 items with p = 0.25 give index 2. It throws on an empty list or when p is
        /// outside [0, 1].
        /// </summary>
        public static T quantile<T>(List<T> d, double p)
        {
            int count = d.Count();

            if (count < 1)
            {
                throw new ArgumentException("List too short");
            }
            else if (p < 0 || p > 1)
            {
                throw new ArgumentException("Probability out of range");
            }
            else if (double.IsNaN(p))
            {
                throw new ArgumentException("Unknown error");
            }
            else
            {
                // List.Sort throws when T has no default comparer, and that failure is rethrown as
                // NotSortableException.
                try { d.Sort(); }
                catch (Exception) { throw new NotSortableException("Datatype " + typeof(T) + " is not sortable"); }

                double q = p * count;
                int i = (int)Math.Floor(q);
                // p = 1 gives index count, which is clamped here to the last element.
                if (i > count - 1) { i = count - 1; } //Security
                return d[(int)i];
            }
        }

        /// <summary>
        /// Interpolates between the two neighbouring sorted values, weighted by the fractional part
        /// of p * count. For {1,2,3,4} with p = 0.6: q = 2.4, so 3 * 0.6 + 4 * 0.4 = 3.4. With p =
        /// 0.5 the result is d[2] = 3.
        /// </summary>
        public static double quantile(List<double> d, double p)
        {
            double retValue;
            int count = d.Count();

            if (count < 1)
            {
                throw new ArgumentException("List too short");
            }
            else if (p < 0 || p > 1)
            {
                throw new ArgumentException("Probability out of range");
            }
            else if (double.IsNaN(p))
            {
                throw new ArgumentException("Unknown error");
            }
            else
            {
                d.Sort();
                double q = p * count;
                int i = (int)Math.Floor(q);
                double rest = q - i;
                if (i > count - 1) { i = count - 1; } //Security
                retValue = 0;
                if (i >= 0 && i < count) retValue += d[i] * (1 - rest);
                // At the last index there is no upper neighbour, so only the weighted lower value
                // counts. With p = 1, rest is 0, so the result is the last element.
                if (i + 1 >= 0 && i + 1 < count) retValue += d[i + 1] * rest;

                return retValue;
            }
        }
        
        /// <summary>
        /// Calculates the average of the given values
        /// </summary>
        /// <param name="values">values to calculate from</param>
        /// <param name="ignoreNAs">if true and one of the elements is NaN, NaN will be returned. The process will directly return.</param>
        /// <returns>the average of the input values or NaN</returns>
        public static double average(IEnumerable<double> values, bool ignoreNAs = false)
        {
            double sum = 0;
            int count = 0;
            foreach (double v in values)
            {
                var d = (double)v;
                if ((!Double.IsNaN(d)) || (!ignoreNAs))
                {
                    sum += d;
                    count++;
                }
                else
                {
                    return Double.NaN;
                }
            }
            sum = sum / count;
            return sum;
        }

        public static float average(IEnumerable<float> values, bool ignoreNAs = false)
        {
            float sum = 0;
            int count = 0;
            foreach (float v in values)
            {
                var d = (float)v;
                if ((!float.IsNaN(d)) || (!ignoreNAs))
                {
                    sum += d;
                    count++;
                }
                else
                {
                    return float.NaN;
                }
            }
            sum = sum / count;
            return sum;
        }

        public static double sum(IEnumerable<double> values)
        {
            double sum = 0;
            foreach (double v in values)
            {
                var d = (double)v;
                sum += d;
            }
            return sum;
        }

        /// <summary>
        /// Enumerates the input several times. Empty input throws from ElementAt.
        /// </summary>
        public static double median(IEnumerable<double> numbers)
        {
            var count = numbers.Count();
            var midpoint = numbers.Count() / 2;
            var sortedList = numbers.OrderBy(n => n);
            double median;

            //If the number is even, we must average the midpoint and the midpoint - 1 element to calculate the median iwth even numbers
            if (count % 2 == 0)
                median = (sortedList.ElementAt(midpoint) + sortedList.ElementAt((midpoint - 1))) / 2;
            else
                //odd
                median = sortedList.ElementAt(midpoint);

            return median;
        }

        public static float median(IEnumerable<float> numbers)
        {
            var count = numbers.Count();
            var midpoint = numbers.Count() / 2;
            var sortedList = numbers.OrderBy(n => n);
            float median;

            //If the number is even, we must average the midpoint and the midpoint - 1 element to calculate the median iwth even numbers
            if (count % 2 == 0)
                median = (sortedList.ElementAt(midpoint) + sortedList.ElementAt((midpoint - 1))) / 2;
            else
                //odd
                median = sortedList.ElementAt(midpoint);

            return median;
        }

        /// <summary>
        /// The centre comes from the interpolating quantile at p = 0.5. For an even count this is
        /// the upper middle value, not the mean of both middles: {1,2,3,4} gives 3. Each result is
        /// the relative deviation from that centre.
        /// </summary>
        public static double[] medianNormalize(double[] v)
        {
            var normalizationFactor = Stats.quantile(v.ToList(), 0.5);
            double[] normalizedIntensities = new double[v.Length];
            for(int i = 0; i < v.Length; i++)
            {
                normalizedIntensities[i] = (v[i] - normalizationFactor) / (normalizationFactor);
            }
            return normalizedIntensities;
        }

        public static double[] standardNormalize(double[] v)
        {
            var d = new BasicNormalDistribution(v.Where(x => !double.IsNaN(x)).ToArray());
            double[] normalizedIntensities = new double[v.Length];
            for (int i = 0; i < v.Length; i++)
            {
                normalizedIntensities[i] = (v[i] - d.getMu()) / (d.getSigma());
            }
            return normalizedIntensities;
        }

        /// <summary>
        /// standard normalization
        /// </summary>
        /// <param name="byMaximum">if true, divide by the maximum instead of the sum</param>
        public static double[] normalize(double[] v, bool byMaximum = false)
        {
            if (v != null && v.Length > 0)
            {
                double sum = 0;
                double max = 0;
                for (int i = 0; i < v.Length; i++)
                {
                    sum += v[i];
                    max = Math.Max(max, v[i]);
                }
                var d = (byMaximum) ? max : sum;
                return normalize(v, d);
            }
            return v;
        }

        /// <summary>
        /// subtracts the mean from every value (in place)
        /// </summary>
        public static double[] subtractMean(double[] v)
        {
            // Works in place and returns the same array instance. Null or empty input comes back
            // unchanged.
            if (v != null && v.Length > 0)
            {
                double d = Stats.average(v, true);
                for (int i = 0; i < v.Length; i++)
                {
                    v[i] = v[i] - d;
                }
                return v;
            }
            return v;
        }

        /// <summary>
        /// standard normalization
        /// </summary>
        /// <param name="byMaximum">if true, divide by the maximum instead of the sum</param>
        public static float[] normalize(float[] v, bool byMaximum = false)
        {
            if (v != null && v.Length > 0)
            {
                float sum = 0;
                float max = 0;
                for (int i = 0; i < v.Length; i++)
                {
                    sum += v[i];
                    max = Math.Max(max, v[i]);
                }
                var d = (byMaximum) ? max : sum;
                return normalize(v, d);
            }
            return v;
        }

        /// <summary>
        /// Returns a new array and leaves the input untouched.
        /// </summary>
        public static double[] normalize(double[] v, double byValue)
        {
            double[] normalizedIntensities = new double[v.Length];
            for (int i = 0; i < v.Length; i++)
            {
                normalizedIntensities[i] = v[i] / (byValue);
            }
            return normalizedIntensities;
        }

        public static float[] normalize(float[] v, float byValue)
        {
            float[] normalizedIntensities = new float[v.Length];
            for (int i = 0; i < v.Length; i++)
            {
                normalizedIntensities[i] = v[i] / (byValue);
            }
            return normalizedIntensities;
        }

        /// <summary>
        /// Population standard deviation (divides by n). Enumerable.Average throws on empty input.
        /// </summary>
        public static double StandardDeviation(IEnumerable<double> values)
        {
            double avg = values.Average();
            return Math.Sqrt(values.Average(v => Math.Pow((double)v - avg, 2)));
        }

        /// <summary>
        /// Raw median absolute deviation, with no consistency scale factor applied.
        /// </summary>
        public static double MedianAbsoluteDeviation(IEnumerable<double> values)
        {
            var med = Stats.median(values);
            return Stats.median(values.Select(x => Math.Abs(x - med)));
        }

        /// <summary>
        /// With log scale, zero gives -Infinity and negative values give NaN. The divisor is
        /// sqrt(n) of the values used.
        /// </summary>
        public static double StandardError(IEnumerable<double> values, bool useLogScale)
        {

            IEnumerable<double> data;

            if (useLogScale)
            {
                //Logscale the intensities if the error should be correctly estmated
                data = values.Select(i => Math.Log10(i));
            }
            else
            {
                data = values;
            }

            var standardDeviation = StandardDeviation(data);

            return standardDeviation / Math.Sqrt(data.Count());
        }

        public static double numericIntegral(double[,] data)
        {
            return numericIntegral(data, 0, data.GetLength(1));
        }

        /// <summary>
        /// Trapezoid rule over columns a to b - 1, with b exclusive. Row 0 holds x and row 1 holds
        /// y. For x {0,1,3} and y {2,4,4}: 0.5 * 6 + 1 * 8 = 11.
        /// </summary>
        public static double numericIntegral(double[,] data, int a, int b)
        {
            //The Classical Trapezoid_Rule
            double curArea = 0;
            //start at the left side and go through each full trapezoid
            for (var l = a; l < (b - 1); l++)
            {
                curArea += ((data[0, (l + 1)] - (data[0, l])) / 2) * /*Seperation*/
                    (data[1, l] + data[1, (l + 1)]);                 /*Height*/
            }

            return (curArea);
        }

        public static float numericIntegral(float[,] data)
        {
            return numericIntegral(data, 0, data.GetLength(1));
        }

        public static float numericIntegral(float[,] data, int a, int b)
        {
            //The Classical Trapezoid_Rule
            float curArea = 0;
            //start at the left side and go through each full trapezoid
            for (var l = a; l < (b - 1); l++)
            {
                curArea += ((data[0, (l + 1)] - (data[0, l])) / 2) * /*Seperation*/
                    (data[1, l] + data[1, (l + 1)]);                 /*Height*/
            }

            return (curArea);
        }
        /// <summary>
        /// robust selects the Theil-Sen fit (median of pairwise slopes) instead of the ordinary
        /// fit.
        /// </summary>
        public static LinearRegression linearModel(double[] xData, double[] yData, bool robust)
        {
            if (robust)
            {
                return new TheilSenRegression(xData, yData);
            }
            else
            {
                return new LinearRegression(xData, yData);
            }
        }

        /// <summary>
        /// Equal x0 and x1 divide by zero.
        /// </summary>
        public static double newtonInterpolation(double x, double x0, double y0, double x1, double y1)
        {
            //  Newton's Forward Difference Interpolation (linear):
            //f(x) = f(a) + ((x-a)/h) * delta(f(a))
            //h: step size (spacing between the x-values)
            //a: initial x-value
            //x: interpolation point
            //delta(f(a)): first forward difference of f(a)

            //However, the given data may not have a uniform spacing between x-values and the next interpolation point may be anywhere within this given range. 
            //Thus, we can re-write this formula for linear interpolation like so - otherwise, this formula may result in extrapolated values:

            //f(x) = f(x_0) + (f(x_1) - f(x_0)) / (x_1 - x_0) * (x - x_0)

            //x: interpolation point
            //x_0, x_1, x_2, ..., x_n: interpolation points
            //y_0, y_1, y_2, ..., y_n: values of the interpolation points

            return y0 + (y1 - y0) / (x1 - x0) * (x - x0);
        }

        public static float newtonInterpolation(float x, float x0, float y0, float x1, float y1)
        {
            //  Newton's Forward Difference Interpolation (linear):
            //f(x) = f(a) + ((x-a)/h) * delta(f(a))
            //h: step size (spacing between the x-values)
            //a: initial x-value
            //x: interpolation point
            //delta(f(a)): first forward difference of f(a)

            //However, the given data may not have a uniform spacing between x-values and the next interpolation point may be anywhere within this given range. 
            //Thus, we can re-write this formula for linear interpolation like so - otherwise, this formula may result in extrapolated values:

            //f(x) = f(x_0) + (f(x_1) - f(x_0)) / (x_1 - x_0) * (x - x_0)

            //x: interpolation point
            //x_0, x_1, x_2, ..., x_n: interpolation points
            //y_0, y_1, y_2, ..., y_n: values of the interpolation points

            return y0 + (y1 - y0) / (x1 - x0) * (x - x0);
        }
        /// <summary>
        /// Row 0 of data holds retention times, which must be ascending for BinarySearch. Row 1
        /// holds intensities.
        /// </summary>
        public static double calculateArea(float startRT, float endRT, float[,] data)
        {
            var retValue = 0.0;

            //Perform linear interpolation for the transitions to find their respective values at our exact cutoff point
            //but first, copy the data to a new data structure for further processing (this will be interpolated and integated)
            var rts = new float[data.GetLength(1)];
            // Multidimensional arrays are row-major, so copying the first GetLength(1) floats
            // yields exactly row 0.
            Buffer.BlockCopy(data, 0, rts, 0, rts.Length * sizeof(float));
            var idxStart = Array.BinarySearch(rts, startRT);
            // idxStart becomes the first index with rt >= startRT, and idxEnd becomes the last
            // index with rt <= endRT.
            idxStart = (idxStart < 0) ? ~idxStart : idxStart; //  (0 1 2 3 4 5 6 7 8 9)
            var idxEnd = Array.BinarySearch(rts, endRT);      //        a         b  
            idxEnd = (idxEnd < 0) ? (~idxEnd) - 1 : idxEnd;   //         s       e

            //calculate the integral
            float integral = 0;
            //calculate all intermediate area bundles - based on data points and calculate the area

            //if the left (startRTs) and right backround (endRTs) are not within the actual RTs within the data matrix, set them according to the next border
            //this is ok, if the chromatogram defines the borders
            startRT = Math.Min(Math.Max(startRT, data[0, 0]), data[0, data.GetLength(1) - 1]);
            endRT = Math.Min(Math.Max(endRT, data[0, 0]), data[0, data.GetLength(1) - 1]);
            // Widens the window by one sample on each side, within the array bounds, so the
            // borders can be interpolated.
            var idxStart_left = Math.Max(0, idxStart - 1);
            var idxEnd_right = Math.Min(rts.Length - 1, idxEnd + 1);
            // When no sample lies inside the window the area is 0.
            var containsArea = idxEnd >= idxStart;
            if (containsArea)
            {
                float[,] peakData = new float[2, (idxEnd_right - idxStart_left) + 1];
                // first interpolate, then cpy
                // 1) left side interpolation
                Buffer.BlockCopy(data, idxStart_left * sizeof(float), peakData, 0, peakData.GetLength(1) * sizeof(float)); //cpy rt
                // The source offset of GetLength(1) floats skips row 0 and starts the copy at row
                // 1.
                Buffer.BlockCopy(data, (data.GetLength(1) + idxStart_left) * sizeof(float), peakData, peakData.GetLength(1) * sizeof(float), peakData.GetLength(1) * sizeof(float)); //cpy i
                //if startRT is not within the chromatogram, use the previous value to calculate the interpolated value, after copyprocess: peakdata[0] = startRT
                if (idxStart_left < idxStart)
                {
                    // Replaces the outer neighbour with the interpolated point at startRT so the
                    // area begins exactly at the border.
                    peakData[0, 0] = startRT;
                    peakData[1, 0] = Stats.newtonInterpolation(startRT, data[0, idxStart_left], data[1, idxStart_left], data[0, idxStart], data[1, idxStart]);
                }

                // 2) right side interpolation
                // 2.1 endRT is not within the chromatogram
                if (idxEnd_right > idxEnd)
                {
                    peakData[0, peakData.GetLength(1) - 1] = endRT;
                    peakData[1, peakData.GetLength(1) - 1] = Stats.newtonInterpolation(endRT, data[0, idxEnd], data[1, idxEnd], data[0, idxEnd_right], data[1, idxEnd_right]);
                }

                // integrate the data
                integral = Stats.numericIntegral(peakData, 0, peakData.GetLength(1));
                return integral;
            }
            else
            {
                return retValue;
            }
        }

        public static double calculateArea_OLD(int startIndex, int endIndex, float startRT, float endRT, float[,] data)
        {
            float integral = 0.0f;

            //adapt the start and end index according to the RT of the feature and the start/end index of the peak
            //for a perfect integration, we need to incluse indices before and after the current startIndex / endIndex
            //to do so, we offset the start and end index by -1/+1. If either of the start/end index is already out of bounds of the chromatogram, 
            //the current start/end index can be used safely.
            startIndex = (startIndex > 0 && (startRT < data[0, startIndex])) ? startIndex - 1 : startIndex;
            endIndex = (endIndex < data.GetLength(1) - 1 && (endRT > data[0, endIndex])) ? endIndex + 1 : endIndex;

            //if any of the since since RTs (of the feature) is not within the actual RTs within the data matrix, set them according to the next border
            //this is ok, if the chromatogram defines the borders, and no rt can be defined that is outside of the range provided by the rt vector
            startRT = Math.Min(Math.Max(startRT, data[0, 0]), data[0, data.GetLength(1) - 1]);
            endRT = Math.Min(Math.Max(endRT, data[0, 0]), data[0, data.GetLength(1) - 1]);

            //copy the data to a new area
            if (endIndex > startIndex)
            {
                float[,] rawData = new float[2, endIndex - startIndex + 1];
                // The first and last columns are left for the interpolated border points written
                // below.
                Buffer.BlockCopy(data, (startIndex + 1) * sizeof(float), rawData, sizeof(float), (rawData.GetLength(1) - 2) * sizeof(float));
                Buffer.BlockCopy(data, (data.GetLength(1) + (startIndex + 1)) * sizeof(float), rawData, (rawData.GetLength(1) + 1) * sizeof(float), (rawData.GetLength(1) - 2) * sizeof(float));


                //perform the interpolation for peak integration
                rawData[0, 0] = startRT;
                rawData[0, rawData.GetLength(1) - 1] = endRT;
                rawData[1, 0] = Stats.newtonInterpolation(startRT, data[0, startIndex], data[1, startIndex], data[0, (startIndex + 1)], data[1, (startIndex + 1)]);
                rawData[1, rawData.GetLength(1) - 1] = Stats.newtonInterpolation(endRT, data[0, (endIndex - 1)], data[1, (endIndex - 1)], data[0, endIndex], data[1, endIndex]);

                integral = Stats.numericIntegral(rawData, 0, rawData.GetLength(1));
                return integral;
            }
            else
            {
                return 0.0;
            }


        }

        /// <summary>
        /// only suited for 2 - 3 dimension. Consider for higher dimension (use normalization / scaling)
        /// </summary>
        public static float euclidianDistance(float[] a, float[] b)
        {
            // Missing entries of b count as 0, and extra entries of b are ignored.
            float d = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float bi = (i < b.Length) ? b[i] : 0;
                d += ((float)Math.Pow((a[i] - bi), 2));
            }
            return (float)Math.Sqrt(d);
        }

        public static bool between<T>(T value, T left, T right) where T : IComparable
        {
            return (left.CompareTo(value) == value.CompareTo(right));
        }

        /// <summary>
        /// Calculate the pearson correlation
        /// </summary>
        public static double pearsonCorrelation(double[] a, double[] b)
        {
            // Uses single-pass running updates of mean, squared deviations and covariance. Arrays
            // of unequal length give NaN, and a constant series gives NaN through 0/0.
            if (a.Length == b.Length)
            {
                double meanA = 0, meanB = 0;
                double sigmaA = 0, sigmaB = 0, covAB = 0;
                double num = 0;
                for (int i = 0; i < a.Length; i++)
                {
                    num++;
                    double oldmeanA = a[i] - meanA;
                    double oldmeanB = b[i] - meanB;
                    meanA += (oldmeanA) / num;
                    meanB += (oldmeanB) / num;
                    sigmaA += oldmeanA * (a[i] - meanA);
                    sigmaB += oldmeanB * (b[i] - meanB);
                    covAB += oldmeanB * (a[i] - meanA);
                }
                double retValue = (covAB) / (Math.Sqrt(sigmaA) * Math.Sqrt(sigmaB));
                return retValue;
            }
            return double.NaN;
        }

        public static double spearmanRankCorrelation(float[] a, float[] b) {
            return 0.0;
        }

        /// <summary>
        /// Calculate the pearson correlation
        /// </summary>
        public static double pearsonCorrelation(float[] a, float[] b)
        {
            if (a.Length == b.Length)
            {
                double meanA = 0, meanB = 0;
                double sigmaA = 0, sigmaB = 0, covAB = 0;
                double num = 0;
                for (int i = 0; i < a.Length; i++)
                {
                    num++;
                    double oldmeanA = a[i] - meanA;
                    double oldmeanB = b[i] - meanB;
                    meanA += (oldmeanA) / num;
                    meanB += (oldmeanB) / num;
                    sigmaA += oldmeanA * (a[i] - meanA);
                    sigmaB += oldmeanB * (b[i] - meanB);
                    covAB += oldmeanB * (a[i] - meanA);
                }
                double retValue = (covAB) / (Math.Sqrt(sigmaA) * Math.Sqrt(sigmaB));
                return retValue;
            }
            return double.NaN;
        }

        /// <summary>
        /// Calcuates the cosine similarity
        /// </summary>
        /// <param name="series1">series to compare</param>
        /// <param name="series2">series to compare</param>
        /// <returns>the cosine similarity as float</returns>
        public static float cosineSimilarity(float[] series1, float[] series2)
        {
            double sumSeries1Series2 = 0.0;
            double sumSeries1 = 0.0;
            double sumSeries2 = 0.0;

            // series2 must be at least as long as series1.
            for (int i = 0; i < series1.Length; i++)
            {
                sumSeries1Series2 += (series1[i] * series2[i]);
                sumSeries1 += (series1[i] * series1[i]);
                sumSeries2 += (series2[i] * series2[i]);
            }
            return (float)(sumSeries1Series2 / (Math.Sqrt(sumSeries1) * Math.Sqrt(sumSeries2)));
        }

        /// <summary>
        /// Calcuates the cosine similarity
        /// </summary>
        /// <param name="series1">series to compare</param>
        /// <param name="series2">series to compare</param>
        /// <returns>the cosine similarity as double</returns>
        public static double cosineSimilarity(double[] series1, double[] series2)
        {
            double sumSeries1Series2 = 0.0;
            double sumSeries1 = 0.0;
            double sumSeries2 = 0.0;
            // Only the common prefix of both series is used.
            int shorterDataBounds = Math.Min(series1.Length, series2.Length);
            for (int i = 0; i < shorterDataBounds; i++)
            {
                sumSeries1Series2 += (series1[i] * series2[i]);
                sumSeries1 += (series1[i] * series1[i]);
                sumSeries2 += (series2[i] * series2[i]);
            }
            return (double)(sumSeries1Series2 / (Math.Sqrt(sumSeries1) * Math.Sqrt(sumSeries2)));
        }

        /// <summary>
        /// Use xcorr to determin the correlation coefficient of two series
        /// </summary>
        public static float calcXCorr(float[] series1, float[] series2)
        {
            double covAB = 0.0f, n = 0.0f, avgSeries1 = 0.0f, avgSeries2 = 0.0f, SeriesAsquare = 0.0f, SeriesBsquare = 0.0f;
            // Same running update as pearsonCorrelation. series2 must be at least as long as
            // series1.
            for (int i = 0; i < series1.Length; i++)
            {
                n++;
                double xim = (series1[i] - avgSeries1);
                double fim = (series2[i] - avgSeries2);
                avgSeries1 = avgSeries1 + (xim / n);
                avgSeries2 = avgSeries2 + (fim / n);
                SeriesAsquare = SeriesAsquare + xim * (series1[i] - avgSeries1);
                SeriesBsquare = SeriesBsquare + fim * (series2[i] - avgSeries2);
                covAB = covAB + fim * (series1[i] - avgSeries1);
            }

            float ret = (float)covAB / (float)(Math.Sqrt(SeriesAsquare) * Math.Sqrt(SeriesBsquare));
            return ret;
        }

        /// <summary>
        /// calculate the cross correlation of two series
        /// </summary>
        /// <param name="series1">Series 1</param>
        /// <param name="series2">Series 2</param>
        /// <param name="maxdelay">Maximum shift in both directions</param>
        /// <param name="normalize">Set this to false if one or both lists are already normalized (follow dist N(0,1))</param>
        /// <param name="max">Maximum correlation factor</param>
        /// <returns>correlation coefficient array</returns>
        public static float[] calcXCorr(float[] series1, float[] series2, int maxdelay, bool normalize, ref double max)
        {
            double sum;

            //calculate the normalization value for normalziation
            double normalizationValue = 1;
            int shorterDataBounds = Math.Min(series1.Length, series2.Length);
            var x = series1; var y = series2;

            var tx = new BasicNormalDistribution(x);
            var ty = new BasicNormalDistribution(y);

            var xMean = tx.getMu();
            var yMean = ty.getMu();

            // Slot i + maxdelay holds lag i, pairing x[j] with y[j + i]. There are 2 * maxdelay +
            // 1 slots.
            float[] result = new float[2 * maxdelay + 1];

            double Ax = tx.getSquareSum();
            double Bx = ty.getSquareSum();

            if (normalize)
            {
                normalizationValue = Math.Sqrt(Ax) * Math.Sqrt(Bx);
            }

            for (int i = -maxdelay; i <= maxdelay; ++i)
            {
                sum = 0;
                for (int j = 0; j < shorterDataBounds; ++j)
                {
                    int k = j + i;
                    // Pairs outside the overlap are dropped rather than padded.
                    if (k >= 0 && k < shorterDataBounds)
                    {
                        if (normalize)
                            sum += (x[j] - xMean) * (y[k] - yMean);
                        else
                            sum += x[j] * y[k];
                    }
                }

                // A zero normaliser yields 0 instead of NaN or Infinity.
                if (normalizationValue > 0)
                {
                    result[i + maxdelay] = (float)(sum / (normalizationValue));
                }
                else
                {
                    result[i + maxdelay] = 0;
                }



                // max is only ever raised, so the caller must seed it before the call.
                max = Math.Max(result[i + maxdelay], max);
            }

            return result;
        }

        /// <summary>
        /// calculate the cross correlation of two series
        /// </summary>
        /// <param name="series1">Series 1</param>
        /// <param name="series2">Series 2</param>
        /// <param name="maxdelay">Maximum shift in both directions</param>
        /// <param name="normalize">Set this to false if one or both lists are already normalized (follow dist N(0,1))</param>
        /// <param name="max">Maximum correlation factor</param>
        /// <returns>correlation coefficient array</returns>
        public static double[] calcXCorr(double[] series1, double[] series2, int maxdelay, bool normalize, ref double max)
        {
            double sum;

            //calculate the normalization value for normalziation
            double normalizationValue = 1;
            int shorterDataBounds = Math.Min(series1.Length, series2.Length);
            var x = series1; var y = series2;

            var tx = new BasicNormalDistribution(x);
            var ty = new BasicNormalDistribution(y);

            var xMean = tx.getMu();
            var yMean = ty.getMu();

            double[] result = new double[2 * maxdelay + 1];

            double Ax = tx.getSquareSum();
            double Bx = ty.getSquareSum();

            if (normalize)
            {
                normalizationValue = Math.Sqrt(Ax) * Math.Sqrt(Bx);
            }

            for (int i = -maxdelay; i <= maxdelay; ++i)
            {
                sum = 0;
                for (int j = 0; j < shorterDataBounds; ++j)
                {
                    int k = j + i;
                    if (k >= 0 && k < shorterDataBounds)
                    {
                        if (normalize)
                            sum += (x[j] - xMean) * (y[k] - yMean);
                        else
                            sum += x[j] * y[k];
                    }
                }

                if (normalizationValue > 0)
                {
                    result[i + maxdelay] = (sum / (normalizationValue));
                }
                else
                {
                    result[i + maxdelay] = 0;
                }



                // max is only ever raised, so the caller must seed it before the call.
                max = Math.Max(result[i + maxdelay], max);
            }

            return result;
        }
    }
}
