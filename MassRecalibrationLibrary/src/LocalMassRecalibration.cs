using System.Linq;
using PelbeRex.Stats;
using ProteomicsTools.MSAlgorithms;

namespace MassRecalibrationLibrary
{
    /// <summary>
    /// The mass error (ppm) as a moving median over retention time (over m/z with localInMZ),
    /// joined piecewise linearly and held flat beyond the points. Without a retention time the
    /// median error of all points is used.
    /// </summary>
    public class LocalMassRecalibration : AMassRecalibration
    {
        private readonly MovingAverageLocalRegression model;
        private readonly bool localInMZ;
        private readonly double globalPPM;

        public LocalMassRecalibration(MassRecalEntry[] massRecalValues, bool localInMZ)
            : base(massRecalValues)
        {
            this.localInMZ = localInMZ;
            double[] errors = massRecalValues.Select(e => MSUtil.getPPM(e.PredictedMZ, e.MeassuredMZ)).ToArray();
            globalPPM = median(errors);
            model = new MovingAverageLocalRegression(massRecalValues.Select(e => localInMZ ? e.PredictedMZ : e.RT).ToArray(), errors,
                useGlobalExtrapolationOfValues: true);
            evaluate();
        }

        public override double getRecalibratedMass(double mz, double rt = double.NaN)
        {
            double ppm = localInMZ ? model.predict(mz) : double.IsNaN(rt) ? globalPPM : model.predict(rt);
            return mz * (1 + ppm / 1e6);
        }
    }
}
