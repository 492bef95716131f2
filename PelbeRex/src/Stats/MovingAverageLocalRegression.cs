/*
 * Builds a piecewise-linear curve from noisy points, predicts from it, and inverts it when
 * declines are disallowed. Training sorts copies of the points by x, slides a bucket across them,
 * and reduces each bucket to one point. That point is the mean x with either the median y or, in
 * robust mode, a TheilSenRegression prediction at that mean. Consecutive points are then joined by
 * two-point LinearRegression segments held as RegressionEntry items. predict and revert find a
 * segment by binary search over cached starts, which initializeIndices must rebuild whenever
 * localRegressions changes. Serialize and Parse round-trip the segments as delimited text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvironmentVariables;

namespace  PelbeRex.Stats
{
    public class MovingAverageLocalRegression: ARegression
    {
        /// <summary>
        /// Orders a value against an entry's range: 1 when the value is below it, -1 when above it,
        /// 0 when inside. findIndicesOld steers its binary search by this result.
        /// </summary>
        internal interface IRegressionCompare 
        {
            int Compare(RegressionEntry entry, double value);
        }

        /// <summary>
        /// Compares against the x range start–end.
        /// </summary>
        internal class NormalRegressionCompare: IRegressionCompare
        {
            public int Compare(RegressionEntry entry, double value)
            {
                if (value < entry.start)
                {
                    return 1;
                }
                else if (value > entry.end)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Compares against startI–endI, the line's values at the segment's ends, for lookups by y.
        /// </summary>
        internal class InvertedRegressionCompare: IRegressionCompare
        {
            public int Compare(RegressionEntry entry, double value)
            {
                if (value < entry.startI)
                {
                    return 1;
                }
                else if (value > entry.endI)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// One linear segment between two x positions. The line's values at both ends and at the
        /// midpoint are precomputed for inverted lookups and clamping.
        /// </summary>
        public class RegressionEntry
        {
            public readonly LinearRegression regression;
            private readonly double center;
            private readonly double centerI;

            internal readonly double startI;
            internal readonly double endI;
            internal readonly double start;
            internal readonly double end;

            /// <summary>
            /// Field separator inside one entry. It differs from the model-level separator, so a
            /// model string splits first into entries and then into fields.
            /// </summary>
            private static char seperator = '\x17';

            public RegressionEntry(double start, double end, LinearRegression regression)
            {
                this.regression = regression;
                this.center = (end + start) / 2;
                // centerI, startI and endI evaluate K·x + D at the midpoint and at both ends. For
                // example, start 2, end 4, K 3 and D 1 give center 3, centerI 10, startI 7 and
                // endI 13.
                this.centerI = this.center * this.regression.K + this.regression.D;

                this.startI = start * this.regression.K + this.regression.D;
                this.endI = end * this.regression.K + this.regression.D;
                this.start = start;
                this.end = end;
            }

            /// <summary>
            /// Reads fields in the order Serialize writes them. A missing field throws, which Parse
            /// turns into null.
            /// </summary>
            private RegressionEntry(string parsableString)
            {
                string[] values = parsableString.Split(seperator);
                this.regression = new LinearRegression(EnvironmentVariables.Util.SafeParse(values[0]), EnvironmentVariables.Util.SafeParse(values[1]));
                this.center = EnvironmentVariables.Util.SafeParse(values[2]);
                this.centerI = EnvironmentVariables.Util.SafeParse(values[3]);
                this.start = EnvironmentVariables.Util.SafeParse(values[4]);
                this.end = EnvironmentVariables.Util.SafeParse(values[5]);
                this.startI = EnvironmentVariables.Util.SafeParse(values[6]);
                this.endI = EnvironmentVariables.Util.SafeParse(values[7]);
            }

            /// <summary>
            /// Returns null instead of throwing for any input the constructor cannot read.
            /// </summary>
            public static RegressionEntry Parse(string parsableString)
            {
                try
                {
                    return new RegressionEntry(parsableString);
                }
                catch
                {
                    return null;
                }
            }

            public string Serialize()
            {
                // Writes K, D, center, centerI, start, end, startI and endI. The empty string
                // makes this string concatenation; otherwise the double and the char would be
                // added as numbers.
                string serialized = this.regression.K + "" + seperator + this.regression.D;
                serialized = serialized + seperator + this.center;
                serialized = serialized + seperator + this.centerI;
                serialized = serialized + seperator + this.start;
                serialized = serialized + seperator + this.end;
                serialized = serialized + seperator + this.startI;
                serialized = serialized + seperator + this.endI;
                return serialized;
            }

            public double getCenter(bool inverted)
            {
                if (inverted)
                {
                    return this.centerI;
                }
                else
                {
                    return this.center;
                }
            }

            public override string ToString()
            {
                return this.start + " - " + this.end;
            }

            /// <summary>
            /// Same ordering as the IRegressionCompare classes, with inverted choosing the y range:
            /// 1 when v lies below the range, -1 above it, 0 inside.
            /// </summary>
            public int CompareTo(double v, bool inverted)
            {
                if (!inverted)
                {
                    if (v < this.start)
                    {
                        return 1;
                    }
                    else if (v > this.end)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else {
                    if (v < this.startI)
                    {
                        return 1;
                    }
                    else if (v > this.endI)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Stateless comparers shared by every findIndicesOld call.
        /// </summary>
        private static readonly IRegressionCompare NORMALCOMPARE = new NormalRegressionCompare();
        private static readonly IRegressionCompare INVERTEDCOMPARE = new InvertedRegressionCompare();

        /// <summary>
        /// Separates the leading flag and the serialized entries at model level.
        /// </summary>
        private static char seperator = '\x18';

        /// <summary>
        /// Segments in order of start. For trained models they are contiguous in x, because each
        /// segment begins at the point where the previous kept segment ended.
        /// </summary>
        protected RegressionEntry[] localRegressions;

        protected bool allowDecline;
        protected Int32? bucketSize = null;
        protected Int32? stepSize = null;
        protected bool robust;

        /// <summary>
        /// When set, predict and revert return the chosen segment's end value for inputs outside
        /// its range, instead of extending the line.
        /// </summary>
        public bool useGlobalExtrapolationOfValues = false;

        /// <summary>
        /// The start and startI of each segment, parallel to localRegressions, for
        /// Array.BinarySearch in findIndicesNew.
        /// </summary>
        private double[] localRegressionStartValues;
        private double[] localRegressionInvertedStartValues;

        /// <summary>
        /// Passes the raw arrays to the base class, then trains on sorted copies in init.
        /// </summary>
        public MovingAverageLocalRegression(double[] xValues, double[] yValues, bool allowDecline = true, bool robust = false, Int32? bucketSize = null, Int32? stepSize = null, bool useGlobalExtrapolationOfValues = false): base(xValues, yValues)
        {
            this.allowDecline = allowDecline;
            this.bucketSize = bucketSize;
            this.stepSize = stepSize;
            this.robust = robust;
            this.useGlobalExtrapolationOfValues = useGlobalExtrapolationOfValues;
            this.init(xValues, yValues);
        }

        private void init(double[] xValues, double[] yValues)
        {
            // Only an empty x array is rejected. A single point trains but yields no segments.
            if (xValues.Length == 0)
            {
                throw new ArgumentException("Not enough datapoints to train local regression");
            }
            double[] xV = new double[xValues.Length];
            double[] yV = new double[yValues.Length];

            // Copies the inputs so sorting leaves the caller's arrays intact; Array.Sort(xV, yV)
            // reorders y together with x.
            Buffer.BlockCopy(xValues, 0, xV, 0, sizeof(double) *xValues.Length);
            Buffer.BlockCopy(yValues, 0, yV, 0, sizeof(double) * yValues.Length);

            Array.Sort(xV, yV);
            this.localRegressions = this.trainLocalRegressions(xV, yV);
            // The index arrays must be built after localRegressions is assigned and before any
            // predict or revert call.
            this.initializeIndices();
            this.calcRSquared(xV, yV);
        }

        private MovingAverageLocalRegression()
        {

        }

        protected virtual RegressionEntry[] trainLocalRegressions(double[] xValues, double[] yValues)
        {
            try
            {
                // The default bucket is a tenth of the points, at least 1. A stepSize larger than
                // the bucket is ignored in favour of half the bucket.
                int bktSize = this.bucketSize.HasValue ? this.bucketSize.Value : Math.Max(1, xValues.Length / 10);
                int step = ((this.stepSize.HasValue) && (this.stepSize.Value <= bktSize)) ? (int)this.stepSize : bktSize / 2;

                // the step size is at least 1
                step = Math.Max(step, 1);

                List<Tuple<double, double>> values = new List<Tuple<double, double>>();

                double middleY = double.NaN, middleX = double.NaN;
                // Starting at −bktSize/2 makes the first buckets partial at the left edge. The
                // increment becomes xValues.Length once the next window would reach the last
                // point, so the final bucket ends at the array's end. With 100 points, bucket 10
                // and step 5, i runs −5, 0, 5, …, 90, and i = 90 covers points 90–99.
                for (int i = -(bktSize / 2); i < xValues.Length; i += Math.Max(1, ((i + step + bktSize / 2) < xValues.Length - 1) ? step:xValues.Length))
                {
                    int from = Math.Max(0, i);

                    // Number of points in this window, clipped to the points that remain after
                    // from and, for negative i, to the part right of index 0. For example, i = −5
                    // with bucket 10 copies 5 points from index 0.
                    int to = Math.Min(xValues.Length - i, bktSize);
                    to = Math.Min(i + bktSize - from, to);

                    double[] xLocal = new double[to];
                    double[] yLocal = new double[to];

                    Buffer.BlockCopy(xValues, from * sizeof(double), xLocal, 0, to * sizeof(double));
                    Buffer.BlockCopy(yValues, from * sizeof(double), yLocal, 0, to * sizeof(double));

                    // Mean skips NaN, so an all-NaN bucket yields NaN and is dropped by the check
                    // below.
                    if (this.robust)
                    {
                        middleX = Mean(xLocal);

                        TheilSenRegression robustRegression = new TheilSenRegression(xLocal, yLocal);
                        middleY = robustRegression.predict(middleX);
                    }
                    else
                    {
                        int idxy = this.getMedianIndex(yLocal);
                        middleY = yLocal[idxy];
                        middleX = Mean(xLocal);
                    }

                    if ((!double.IsNaN(middleX)) &&
                        (!double.IsNaN(middleY)))
                    {
                        values.Add(new Tuple<double, double>(middleX, middleY));
                    }
                }

                return this.fromTupleList(values);
            }
            catch (Exception e)
            {
                // Any exception is printed to the console and null is returned.
                Console.WriteLine(e.ToString());
            }
            return null;
        }

        public override bool IsValid
        {
            get
            {
                // True only with at least one segment. For example, a single training point gives
                // one bucket point and so no segment.
                if ((this.localRegressions != null) && (this.localRegressions.Length > 0))
                {
                    return true;
                }

                return false;
            }
        }

        protected void initializeIndices()
        {
            this.localRegressionStartValues = (from x in this.localRegressions select x.start).ToArray();
            this.localRegressionInvertedStartValues = (from x in this.localRegressions select x.startI).ToArray();
        }

        /// <summary>
        /// Joins each point to the last kept point. A segment is kept only when x increases and, if
        /// allowDecline is false, when K &gt; 0. A rejected point is skipped, and the next point is
        /// tried from the same start, so kept segments stay contiguous.
        /// </summary>
        protected RegressionEntry[] fromTupleList(List<Tuple<double, double>> values)
        {
            List<RegressionEntry> regressions = new List<RegressionEntry>();
            int prevIdx = 0;

            for (int i = 0; i < values.Count - 1; i++)
            {
                int nextIdx = i + 1;

                if (values[prevIdx].Item1 < values[nextIdx].Item1)
                {
                    double[] x = new double[2] { values[prevIdx].Item1, values[nextIdx].Item1 };

                    LinearRegression calculatedRegression = new LinearRegression(x, new double[2] { values[prevIdx].Item2, values[nextIdx].Item2 });

                    if ((calculatedRegression.K > 0) || this.allowDecline)
                    {
                        regressions.Add(new RegressionEntry(values[prevIdx].Item1, values[nextIdx].Item1, calculatedRegression));
                        prevIdx = nextIdx;
                    }
                }
            }
            return regressions.ToArray();
        }

        /// <summary>
        /// Averages the non-NaN entries; with none it returns 0/0, which is NaN.
        /// </summary>
        public static double Mean(double[] values)
        {
            double runningSum = 0;
            int count = 0;
            for (int i = 0; i < values.Length; i++)
            {
                if(!Double.IsNaN(values[i]))
                { 
                    runningSum = runningSum + values[i];
                    count++;
                }
            }
            return runningSum / count;
        }

        /// <summary>
        /// Index of the element at sorted position Length/2, the upper median for even lengths. For
        /// example, values 4, 1, 3, 2 give index 2, whose value is 3.
        /// </summary>
        private int getMedianIndex(double[] values)
        {
            int[] indices = (from v in Enumerable.Select(values, (v, i) => new KeyValuePair<double, int>(v, i)).OrderBy(v => v.Key) select v.Value).ToArray();

            int idx = indices[indices.Length / 2];

            return idx;
        }

        private RegressionEntry findMatchingRegression(double value, RegressionEntry[] regressions, bool inverted = false)
        {
            int idx = this.findIndicesNew(value, regressions, inverted);
            return regressions[idx];
        }

        /// <summary>
        /// Binary search over segments using the comparer for the chosen axis. It stops at a
        /// segment containing the value; otherwise it returns the last probed index, clamped to the
        /// array bounds.
        /// </summary>
        private int findIndicesOld(double value, RegressionEntry[] regressions, bool inverted = false)
        {
            int start = 0, end = regressions.Length - 1;

            int bktIdx = 0;
            IRegressionCompare c = null;
            if(inverted)
            {
                c = INVERTEDCOMPARE;
            }
            else
            {
                c = NORMALCOMPARE;
            }

            while (start <= end)
            {
                bktIdx = (start + end) >> 1;
                int comp = c.Compare(regressions[bktIdx], value);

                if (comp == 1)
                {
                    end = bktIdx - 1;
                }
                else if (comp == -1)
                {
                    start = bktIdx + 1;
                }
                else {
                    break;
                }
            }
            bktIdx = Math.Max(0, bktIdx);
            bktIdx = Math.Min(regressions.Length - 1, bktIdx);
            return bktIdx;
        }

        /// <summary>
        /// Picks the segment with the greatest start below the value, or the first segment for
        /// values below every start. Array.BinarySearch requires the cached starts to be ascending.
        /// An exact hit on segment k's start returns k − 1, the segment ending there. With starts
        /// 1, 3, 5: value 4 gives 1, value 0 gives 0, value 10 gives 2, and value 3 gives 0.
        /// </summary>
        private int findIndicesNew(double value, RegressionEntry[] regressions, bool inverted = false)
        {
            int idx = -1;
            if (inverted)
            {
                idx = Array.BinarySearch(this.localRegressionInvertedStartValues, value);
            }
            else
            {
                idx = Array.BinarySearch(this.localRegressionStartValues, value);
            }

            if (idx < 0)
            {                
                idx = ~idx; //BinarySearch returns the bitwise complement of the index of the next larger element
            }

            return Math.Max(0, idx - 1);
        }

        /// <summary>
        /// Throws ArithmeticException when there are no segments. Outside the covered range, the
        /// chosen first or last segment's line is extended, unless useGlobalExtrapolationOfValues
        /// makes it return startI below the segment or endI above it.
        /// </summary>
        public override double predict(double x)
        {
            if (this.localRegressions == null)
            {
                throw new ArithmeticException();
            }

            RegressionEntry relevantRegression = this.findMatchingRegression(x, this.localRegressions);

            if (this.useGlobalExtrapolationOfValues)
            {
                int compVal = relevantRegression.CompareTo(x, false);
                if (compVal == 1)
                {
                    return relevantRegression.startI;
                }
                else if(compVal == -1)
                {
                    return relevantRegression.endI;
                }
            }

            double calculatedValue = relevantRegression.regression.K * x + relevantRegression.regression.D;

            return calculatedValue;
        }

        /// <summary>
        /// A lookup by y is done only when allowDecline is false, since only then is the inverted
        /// search used. It solves y = K·x + D for x, and with clamping it returns start or end
        /// instead. Otherwise it defers to the base class.
        /// </summary>
        public override double revert(double y)
        {
            if (!this.allowDecline)
            {
                if(this.localRegressions == null)
                {
                    throw new ArithmeticException();
                }
                RegressionEntry rl = this.findMatchingRegression(y, this.localRegressions, inverted: true);

                if (this.useGlobalExtrapolationOfValues)
                {
                    int compVal = rl.CompareTo(y, true);
                    if (compVal == 1)
                    {
                        return (rl.start);
                    }
                    else if (compVal == -1)
                    {
                        return (rl.end);
                    }
                }

                double calcVal = (y - rl.regression.D) / rl.regression.K;

                return calcVal;
            }   

            return base.revert(y);
        }

        /// <summary>
        /// Returns the LinearRegression of the segment found by x, or by y when allowDecline is
        /// false. A lookup by y with allowDecline set throws ArithmeticException.
        /// </summary>
        public LinearRegression getSubRegression(double value, bool inverted = false)
        {
            if (!inverted || (inverted && !this.allowDecline))
            {

                RegressionEntry rl = this.findMatchingRegression(value, this.localRegressions, inverted: inverted);

                return rl.regression;
            }
            else
            {
                throw new ArithmeticException(this.GetType().Name + " is not revertable!");
            }

        }

        /// <summary>
        /// The leading field is the extrapolation flag, e.g. "True", followed by one serialized
        /// entry per segment, all joined by the model-level separator.
        /// </summary>
        public string Serialize()
        {
            string resVal = this.useGlobalExtrapolationOfValues.ToString();

            string sep = seperator.ToString();

            for (int i = 0; i < this.localRegressions.Length; i++)
            {
                resVal = resVal + sep + this.localRegressions[i].Serialize();
            }

            return resVal;
        }

        protected override string serializeRegressionParameter()
        {
            return this.Serialize();
        }
        
        public override string ToString()
        {
            return "Non-linear regression";
        }

        /// <summary>
        /// A first field that parses as a bool sets the extrapolation flag; otherwise every field
        /// is read as an entry. Any unreadable entry or other exception yields null. The instance
        /// comes from the private constructor, so allowDecline stays false and revert uses the
        /// inverted search. initializeIndices rebuilds the lookup arrays.
        /// </summary>
        public static MovingAverageLocalRegression Parse(string s)
        {
            try
            {
                string[] vals = s.Split(seperator);

                bool globalSwitch = false;
                int start = 0;
                if (bool.TryParse(vals[0], out globalSwitch))
                {
                    start = 1;
                }
                RegressionEntry[] rle = new RegressionEntry [vals.Length -(start)];
                for (int i = start; i < vals.Length; i++)
                {
                    var res = RegressionEntry.Parse(vals[i]);
                    if (res != null)
                    {
                        rle[i - (start)] = res;
                    }
                    else
                    {
                        throw new Exception();
                    }

                }
                MovingAverageLocalRegression mlr = new MovingAverageLocalRegression();

                mlr.localRegressions = rle;
                mlr.useGlobalExtrapolationOfValues = globalSwitch;
                mlr.initializeIndices();

                return mlr;

            }
            catch
            {
            }
            return null;
        }
    }
}
