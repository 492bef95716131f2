/*
 * Finds the measured peak or data point that matches a predicted fragment mass within a ppm
 * tolerance, using a binary search over data sorted by ascending m/z. The list overload returns
 * the first peak it hits inside the window. The array overload hands its hit to a
 * SelectionStrategy, which moves to the window's lower edge and then picks or interpolates the
 * final point. MSDataPoint carries the result and orders by distance to the predicted mass.
 */
using ProteomicsTools.MSAlgorithms;
namespace ProcessLayer.SpectraSearch
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PelbeRex.Stats;

    public class FragmentFinder
    {
        private double q3WindowPPM;

        public FragmentFinder(double deltaPPM)
        {
            q3WindowPPM = deltaPPM;
        }

        public MSPeak getPeakIndex(SelectionStrategy selectionStrategy, List<MSPeak> values, double q3_predicted, ref int leftIndex, ref int rightIndex)
        {
            double mass_center = q3_predicted;
            // A negative left index becomes 0, and a negative right index means the last element.
            leftIndex = leftIndex < 0 ? Math.Max(0, leftIndex) : leftIndex;
            rightIndex = rightIndex >= 0 ? rightIndex : values.Count - 1;
            int index = 0;
            // Tolerance in m/z: for 500 at 10 ppm, delta = 500 / 1000000 * 10 = 0.005, giving a
            // window from 499.995 to 500.005. minMZ holds the upper bound and maxMZ the lower one.
            double delta = mass_center / 1000000 * q3WindowPPM;

            double minMZ = mass_center + delta;
            double maxMZ = mass_center - delta;

            while (leftIndex <= rightIndex)
            {
                index = (leftIndex + rightIndex) >> 1;
                if (values[index].ApexMZ < maxMZ)
                {
                    leftIndex = index + 1;
                    continue;
                }
                else if (values[index].ApexMZ > minMZ)
                {
                    rightIndex = index - 1;
                    continue;
                }
                else if (values[index].ApexMZ >= maxMZ && values[index].ApexMZ <= minMZ)
                {
                    // The hit index is written back through leftIndex; on a miss, both indexes
                    // keep the values where the search stopped. The first hit need not be the
                    // closest peak.
                    leftIndex = index;
                    return values[index];
                }
            }
            return null;
        }


        public MSDataPoint getPeakIndex(SelectionStrategy selectionStrategy, double[,] values, double q3_predicted, int leftIndex = -1, int rightIndex = -1)
        {
            double mass_center = q3_predicted;
            leftIndex = leftIndex < 0 ? Math.Max(0, leftIndex) : leftIndex;
            // Columns are data points: row 0 holds m/z and row 1 intensity, so GetLength(1) is the
            // point count.
            rightIndex = rightIndex >= 0 ? rightIndex : values.GetLength(1) - 1;
            int index = 0;
            double delta = mass_center / 1000000 * q3WindowPPM;

            double minMZ = mass_center + delta;
            double maxMZ = mass_center - delta;

            while (leftIndex <= rightIndex)
            {
                index = (leftIndex + rightIndex) >> 1;
                if (values[0, index] < maxMZ)
                {
                    leftIndex = index + 1;
                    continue;
                }
                else if (values[0, index] > minMZ)
                {
                    rightIndex = index - 1;
                    continue;
                }
                else if (values[0, index] >= maxMZ && values[0, index] <= minMZ)
                {
                    // Starting at the lower edge lets the strategy scan the whole window; the
                    // result may be an interpolated point or null.
                    index = selectionStrategy.toWindowStart(values, index, mass_center, delta);
                    MSDataPoint retVal = selectionStrategy.getDataPoint(values, index, mass_center, delta);
                    return retVal;
                }
            }
            return null;
        }
    }

    public class MSDataPoint : IComparable<MSDataPoint>
    {
        public bool match = true;

        public double rt;
        public double massMeassured;
        public double intensity;
        private double deltaShift;

        public double q3_predicted;
        public int index;

        public MSDataPoint(double rt, double mass, double intensity)
        {
            this.rt = rt;
            this.massMeassured = mass;
            this.intensity = intensity;
        }

        public MSDataPoint(double rt, double mass, double intensity, double q3_predicted) : this(rt, mass, intensity)
        {
            this.q3_predicted = q3_predicted;
            // Only this constructor sets deltaShift; with the other one it stays 0, so such points
            // sort first.
            this.deltaShift = Math.Abs(mass - q3_predicted);
        }

        public int CompareTo(MSDataPoint b)
        {
            return deltaShift.CompareTo(b.deltaShift);
        }
    }
}
