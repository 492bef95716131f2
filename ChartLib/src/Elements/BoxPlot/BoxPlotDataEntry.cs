/*
 * Holds the summary figures of one box plot (quartiles, median, min, max, mean, whisker ends and
 * outliers), either given directly or computed from raw samples, plus its box colours. The array
 * constructors set label and colours through the private constructor, then call init, which sorts
 * a copy, picks quartiles by index, collects values beyond the 1.5·IQR fences and hands the
 * whisker search to initWhiskers. Most accessors take a logScale flag and then return base-10
 * logarithms of the stored linear figures, so one entry serves both scales.
 */
using PelbeRex.Stats;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ChartLib.Elements.BoxPlot {
    public class BoxPlotDataEntry {
        private double median;
        private double q1;
        private double q3;
        private double max;
        private double min;
        /// <summary>
        /// Stays NaN when the entry is built from given figures, since only init computes it.
        /// </summary>
        private double mean=double.NaN;
        /// <summary>
        /// False after a null float array or fewer than two values; the figures then keep their
        /// default of 0 and the outlier arrays stay null.
        /// </summary>
        private bool isValid=true;
        /// <summary>
        /// Sorted linear-scale values above the upper fence and below the lower fence; null unless
        /// init computed them.
        /// </summary>
        private double[] maxValues;
        private double[] minValues;
        /// <summary>
        /// Whisker ends start at q1 and q3, so with no value inside a fence they coincide with the
        /// box edge.
        /// </summary>
        private double lowerWhiskers;
        private double upperWhiskers;
        public readonly string Label;
        public readonly string Comment;

        public bool IsValid {
            get {
                return isValid;
            }
        }

        /// <summary>
        /// In log scale this is log10(q3) minus log10(q1), the log of the ratio q3/q1.
        /// </summary>
        public double IQR(bool useLogScale) {
            double IQR = Q3(useLogScale) - Q1(useLogScale);
            return IQR;
        }


        /// <summary>
        /// Used by every public constructor; a null border colour becomes black and a null fill
        /// colour white.
        /// </summary>
        private BoxPlotDataEntry(string label,string comment,Color? boxBorderColor,Color? boxFillColor=null) {
            Label = label;
            Comment = comment;
            BoxBorderColor = boxBorderColor ?? Color.Black;
            BoxFillColor = boxFillColor ?? Color.White;
        }

        /// <summary>
        /// Takes the figures as given: whisker ends stay 0, mean stays NaN and the outlier arrays
        /// stay null.
        /// </summary>
        public BoxPlotDataEntry(double median, double q1, double q3, string label,double min,double max,string comment="", Color? boxColor=null,Color? boxFillColor=null) :this(label,comment,boxColor,boxFillColor) {
            this.median = median;
            this.q1 = q1;
            this.q3 = q3;
            this.Label = label;
            this.min = min;
            this.max = max;
        }

        public BoxPlotDataEntry(float[] values, string label, string comment = "", Color? boxBorderColor=null, Color? boxFillColor = null) :
            this(label,comment,boxBorderColor,boxFillColor) {
            if (values != null) {
                double[] dvalues=new double[values.Length];
                for (int i = 0; i < values.Length; i++) {
                    dvalues[i] = values[i];
                }
                init(dvalues);
            }
            else isValid = false;
        }

        public BoxPlotDataEntry(double[] values, string label, string comment = "",Color? boxBorderColor = null, Color? boxFillColor = null) : 
            this(label,comment,boxBorderColor,boxFillColor) {
            init(values);
        }

        private void init(double[] values) {
            // An empty or single-value array leaves the entry invalid and all figures unset.
            isValid = values.Length > 1;

            if (isValid) {
                double[] allvalues = new double[values.Length];
                // BlockCopy counts bytes, hence the multiplication by sizeof(double); sorting the
                // copy leaves the caller's array in its order.
                Buffer.BlockCopy(values, 0, allvalues, 0, allvalues.Length * sizeof(double));
                Array.Sort(allvalues);
                this.min = allvalues[0];
                this.max = allvalues[allvalues.Length - 1];
                // Quartiles are the elements at the truncated indices n·0.25, n·0.75 and n·0.5,
                // without interpolation. Example: sorted 1,2,3,4,100 gives q1=2, median=3, q3=4,
                // so IQR=2 and the fences are -1 and 7.
                q1 = allvalues[(int) (allvalues.Length * 0.25)];
                q3 = allvalues[(int) (allvalues.Length * 0.75)];
                median = allvalues[(int) (allvalues.Length * 0.5)];
                mean = PelbeRex.Stats.Stats.average(values);

                List<double> max = new List<double>();
                List<double> min = new List<double>();
                double upperBound = q3 + IQR(false) * 1.5;
                double lowerBound = q1 - IQR(false) * 1.5;
                lowerWhiskers = q1;
                upperWhiskers = q3;
                // In the example, 100 exceeds 7 and is the only outlier; a value exactly on a
                // fence counts as neither outlier nor whisker candidate.
                for (int i = 0; i < allvalues.Length; i++) {
                    if (allvalues[i] > upperBound) {
                        max.Add(allvalues[i]);
                    }
                    else if (allvalues[i] < lowerBound) {
                        min.Add(allvalues[i]);
                    }
                }
                initWhiskers(allvalues,lowerBound,upperBound,q1,q3);
                maxValues = max.ToArray();
                minValues = min.ToArray();
            }
        }
        /// <summary>
        /// Finds the smallest value strictly between the lower fence and q1 and the largest
        /// strictly between q3 and the upper fence. In the example, 1 becomes the lower whisker
        /// end, while nothing lies between 4 and 7, so the upper end stays 4.
        /// </summary>
        private void initWhiskers(double[] data,double lowerBound,double upperBound,double q1,double q3) {
            for (int i = 0; i < data.Length; i++) {
                if (data[i] > lowerBound && data[i] < q1) {
                    lowerWhiskers = Math.Min(data[i], lowerWhiskers);
                }
                if (data[i] < upperBound && data[i] > q3) {
                    upperWhiskers = Math.Max(data[i], upperWhiskers);

                }
            }
        }

        public double[] getMaxValues(bool logScale=false) {
            // Linear scale returns the stored array itself. For log scale the fence is rebuilt
            // from log10 quartiles and only stored outliers also beyond it are kept, as log10
            // values, so log outliers are a subset of the linear ones.
            if (!logScale||maxValues==null) return maxValues;
            double upperBound = Q3(logScale) + IQR(logScale) * 1.5;
            List<double> max = new List<double>();
            for (int i = 0; i < maxValues.Length; i++) {
                if (Math.Log10(maxValues[i]) > upperBound) {
                    max.Add(Math.Log10(maxValues[i]));
                }
            }
            return max.ToArray();
        }
        public double[] getMinValues(bool logScale = false) {
            // Mirrors getMaxValues, using the lower fence in log10 space.
            if (!logScale || minValues==null) return minValues;
            double lowerBound = Q1(logScale) - IQR(logScale) * 1.5;
            List<double> min = new List<double>();
            for (int i = 0; i < minValues.Length; i++) {
                if (Math.Log10(minValues[i]) < lowerBound) {
                    min.Add(Math.Log10(minValues[i]));
                }
            }
            return min.ToArray();
        }

        /// <summary>
        /// Log-scale results come from Math.Log10, which gives negative infinity for 0 and NaN for
        /// negative values.
        /// </summary>
        public double getLowerWhiskers(bool logScale=false) {
            if (logScale) return Math.Log10(lowerWhiskers);
            return lowerWhiskers;
        }
        public double getUpperWhiskers(bool logScale = false) {
            if (logScale) return Math.Log10(upperWhiskers);
            return upperWhiskers;
        }

        public double Median(bool logScale = false) {
            if (logScale) return Math.Log10(median);
            return median;
        }
        public double Mean(bool logScale = false) {
            if (logScale) return Math.Log10(mean);
            return mean;
        }

        public double Q1(bool logScale = false) {
            if (logScale) return Math.Log10(q1);
            return q1;
        }

        public double Q3(bool logScale = false) {
            if (logScale) return Math.Log10(q3);
            return q3;
        }

        public double Min(bool logScale = false) {
            if (logScale) return Math.Log10(min);
            return min;
        }

        public double Max(bool logScale = false) {
            if (logScale) return Math.Log10(max);
            return max;
        }

        public Color BoxBorderColor { get; set; }
        public Color BoxFillColor { get; set; }
    }
}
