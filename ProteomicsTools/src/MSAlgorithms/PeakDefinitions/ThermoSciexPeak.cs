using System;

namespace ProteomicsTools.MSAlgorithms.PeakDefinitions
{
    /// <summary>
    /// A Gaussian peak: the top lies at the vertex of the parabola through the logarithms of the
    /// highest point and its two neighbours. A peak without a neighbour on both sides keeps the m/z
    /// of its highest point.
    /// </summary>
    public class ThermoSciexPeak : APeakDefinition
    {
        public override double getApexMZ(double[,] scan, int first, int apex, int last)
        {
            if (apex <= first || apex >= last)
            {
                return scan[0, apex];
            }
            double xa = scan[0, apex - 1], x0 = scan[0, apex], xb = scan[0, apex + 1];
            double ya = Math.Log(scan[1, apex - 1]), y0 = Math.Log(scan[1, apex]), yb = Math.Log(scan[1, apex + 1]);
            double denominator = (x0 - xa) * (y0 - yb) - (x0 - xb) * (y0 - ya);
            if (denominator == 0)
            {
                return x0;
            }
            return x0 - 0.5 * ((x0 - xa) * (x0 - xa) * (y0 - yb) - (x0 - xb) * (x0 - xb) * (y0 - ya)) / denominator;
        }
    }
}
