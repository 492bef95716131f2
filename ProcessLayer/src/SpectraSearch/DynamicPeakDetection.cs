/*
 * Reduces a two-row spectrum, with row 0 values and row 1 intensities, to one point per local
 * intensity maximum. getWidth first measures the average number of points whose row 0 span comes
 * closest to peakWidth, and createBins uses that as a sliding window size. Each step nudges the
 * window right, then centerToPeak shifts it until the strongest point in the window sits in its
 * middle. That apex is kept only if it differs from the last one kept. The result is also stored
 * in binnedSpectra, and the width in windowSize.
 */
using System;
using System.Linq;
using ProteomicsTools.MSAlgorithms;

namespace ProcessLayer.SpectraSearch
{
    public class DynamicPeakDetection : ABinningStrategy
    {
        double peakWidth;
        double[,] binnedSpectra;
        int windowSize = -1;
        public DynamicPeakDetection(double peakWidth)
        {
            this.peakWidth = peakWidth;
        }
        public override double[,] createBins(double[,] data)
        {
            double[,] bins = new double[2, data.GetLength(1)];
            // The +1 makes the window hold the average span's points. With fewer than three points
            // getWidth returns -1, so the window is 0 and the loop never runs, giving an empty 2×0
            // result.
            int window = this.getWidth(data) + 1;
            // Example: an average width of 4 gives window 5 and half 2, so the window starts at
            // -2..2; findMax ignores the negative indices.
            int half = window / 2;

            int left = -1 * half;
            int right = half;
            int prevMax = 0;
            int x = 0;
            while (right < data.GetLength(1) && left < right)
            {
                moveWindow(data, ref left, ref right);
                int max = centerToPeak(data, ref left, ref right);
                // Only a change from the previously kept apex is recorded, so consecutive windows
                // that settle on the same peak yield one point. Because prevMax starts at 0, an
                // apex at index 0 is never kept, and a -1 from centerToPeak is dropped.
                if ((max >= 0) && (max != prevMax) && prevMax < data.GetLength(1))
                {
                    prevMax = max;
                    right = Math.Min(right, data.GetLength(1) - 1);
                    if (left < right)
                    {
                        bins[0, x] = data[0, max];
                        bins[1, x] = data[1, max];
                        x++;
                    }
                }

            }
            binnedSpectra = new double[2, x];
            // Rectangular arrays are stored row-major, so the first copy takes row 0's first x
            // values, and the second starts at row 1 in both arrays, whose rows have different
            // lengths.
            Buffer.BlockCopy(bins, 0, binnedSpectra, 0, x*sizeof(double));
            Buffer.BlockCopy(bins, bins.GetLength(1) * sizeof(double), binnedSpectra, binnedSpectra.GetLength(1) * sizeof(double), x *sizeof(double));
            return binnedSpectra;
            
        }
        private void moveWindow(double[,] data, ref int left, ref int right)
        { 
            if (right < data.GetLength(1) -1)
                right++;
            if (left < right)
                left++;
        }

        /// <summary>
        /// Repeatedly recenters the window on its maximum, shifting left by at least one each pass
        /// so the loop always advances. When right already reaches the last index the body never
        /// runs and -1 is returned.
        /// </summary>
        private int centerToPeak(double[,] data, ref int left, ref int right)
        {
            if(left == right)
                return left;

            int max = -1;
            int mid = (left + right) >> 1; //quick floor divide by 2 - works same as int division for positive numbers
            int halfWindow = (right-left) >> 1;
            int window = right - left;
            while (right < data.GetLength(1) - 1 && Math.Abs((max = findMax(data, left, right)) - mid) > 0)
            {
                int a = max - halfWindow;
                // Math.Max keeps the window moving even when the maximum lies left of center, and
                // right is reset so the width stays fixed.
                left = Math.Max(a, left+1);
                right = left + window;
                mid = (left + right) >> 1;
            }
            right = Math.Min(right, data.GetLength(1));
            left = Math.Min(left, right);
            return max;
        }
        
        /// <summary>
        /// Returns the index of the highest positive intensity in [left, right], skipping
        /// out-of-range indices; ties keep the first, and if none is positive, left is returned.
        /// </summary>
        private int findMax(double[,] data, int left, int right)
        {
            int index = left;
            double max = 0.0;
            for (int i = left; i <= right; i++)
            {
                if (i >= 0 && i < data.GetLength(1) && data[1, i] > max)
                {
                    index = i;
                    max = data[1, i];
                }
            }
            if (max == 0)
                return left;
            return index;
        }

        //finds the average window size
        private int getWidth(double[,] data)
        {
            int n = 0;
            int width = 0;
            int left = -1;
            int right = 1;

            int numPoints = data.GetLength(1);
           
            // Each step advances left by one and extends right while that brings the row 0 span
            // closer to peakWidth; the spans are averaged with integer division.
            while (right < numPoints - 1 && right > left)
            {
                moveWindowByTime(data, ref left, ref right);
                width+=right-left;
                n++;
            }
            windowSize = n > 0 ? width / n : -1;
            return windowSize;
        }

        private void moveWindowByTime(double[,] data, ref int left, ref int right)
        {
            left++;
            try{
            while (right < data.GetLength(1) - 1 && (Math.Abs((data[0, right + 1] - data[0, left]) - peakWidth) < Math.Abs((data[0, right] - data[0, left]) - peakWidth)))
            {
                right++;
            }
            }catch(Exception)
            {

                Console.WriteLine(left);
                Console.WriteLine(right);
            }
        }
    }
}
