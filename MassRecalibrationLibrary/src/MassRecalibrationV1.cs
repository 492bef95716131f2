using System;
using System.Linq;
using PelbeRex.Stats;
using ProteomicsTools.MSAlgorithms;

namespace MassRecalibrationLibrary
{
    /// <summary>
    /// The mass error (ppm) as a polynomial of the given degree in m/z, fitted to the points by
    /// least squares; outside the m/z range of the points the correction at the nearer end holds.
    /// </summary>
    public class MassRecalibrationV1 : AMassRecalibration
    {
        private readonly PolinomialRegression model;
        private readonly double minMZ;
        private readonly double maxMZ;
        private readonly double center;
        private readonly double scale;

        public MassRecalibrationV1(MassRecalEntry[] massRecalValues, int degree)
            : base(massRecalValues)
        {
            minMZ = massRecalValues.Min(e => e.PredictedMZ);
            maxMZ = massRecalValues.Max(e => e.PredictedMZ);
            center = (minMZ + maxMZ) / 2;
            scale = Math.Max((maxMZ - minMZ) / 2, 1);
            model = new PolinomialRegression(massRecalValues.Select(e => normalize(e.PredictedMZ)).ToArray(),
                massRecalValues.Select(e => MSUtil.getPPM(e.PredictedMZ, e.MeassuredMZ)).ToArray(), degree);
            evaluate();
        }

        /// <summary>
        /// The m/z clamped to the trained range and scaled to about -1..1, which keeps the fit of
        /// higher powers well conditioned.
        /// </summary>
        private double normalize(double mz)
        {
            return (Math.Min(Math.Max(mz, minMZ), maxMZ) - center) / scale;
        }

        public override double getRecalibratedMass(double mz, double rt = double.NaN)
        {
            return mz * (1 + model.predict(normalize(mz)) / 1e6);
        }
    }
}
