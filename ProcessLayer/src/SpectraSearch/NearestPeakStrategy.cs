/*
 * Two SelectionStrategy variants. ReturnSamePeakStrategy returns the index it is given.
 * NearestPeakStrategy scans the mass window for local intensity maxima and picks the one closest
 * to the predicted mass, falling back to the most intense point scanned or to -1.
 */
namespace ProcessLayer.SpectraSearch
{
    using EnvironmentVariables;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ReturnSamePeakStrategy : SelectionStrategy
    {
        protected override int doGetMZIndex(double[,] values, int index, double q3, double massWindow)
        {
            return index;
        }   
    }

    /// <summary>
    /// Asserts that the retuning index fufills two requirements
    /// 1. It has an intensity higher than it's neighbouring values
    /// 2. That it is has the minimum deviation (in mass) from the predicted q3 value.
    /// </summary>
    public class NearestPeakStrategy : SelectionStrategy
    {
        private bool returnOnlyPeaks;

        public NearestPeakStrategy() : this(false) {}

        public NearestPeakStrategy(bool onlyReturnProperPeaks)
        {
            returnOnlyPeaks = onlyReturnProperPeaks;
        }
        protected override int doGetMZIndex(double[,] values, int index, double q3, double massWindow)
        {
            List<MSDataPoint> validPeaks = new List<MSDataPoint>();
            int retVal = index;
            // The loop reads i + 1, so the scan stops before the last point; i = 0 is skipped
            // because it has no left neighbour.
            for (int i = index; i < values.GetLength(1) - 1 && values[0,i] < q3 + massWindow; i++)
            {
                if (i - 1 >= 0)
                {
                    retVal = values[1, i] > values[1, retVal] ? i : retVal;
                    // A peak must be strictly higher than both neighbours. Example: intensities
                    // 10, 50, 20 at m/z 499.99, 500.00, 500.01 make index 1 a peak.
                    if (values[1, i - 1] < values[1, i] && values[1, i + 1] < values[1, i])
                    {
                        MSDataPoint point = new MSDataPoint(0, values[0, i], values[1, i], (float)q3) {index = i};
                        validPeaks.Add(point);
                    }
                }
            }
            if (validPeaks.Count == 0)
            {
                // Returning -1 makes getDataPoint try its interpolation recovery.
                return returnOnlyPeaks ? -1 : retVal;
            }
            validPeaks.Sort();
            // Sorting uses MSDataPoint's distance to q3, so the first entry is the peak nearest
            // the predicted mass.
            return validPeaks[0].index;
        }

        public override string ToString()
        {
            return "Nearest maximum strategy";
        }
    }
}
