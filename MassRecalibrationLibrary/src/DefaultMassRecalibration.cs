/*
 * Returns every m/z unchanged with a fixed ppm tolerance; it has no training points and never
 * evaluates, so both deltas stay 0.
 */
namespace MassRecalibrationLibrary
{
    /// <summary>
    /// No correction, with a fixed tolerance.
    /// </summary>
    public class DefaultMassRecalibration : AMassRecalibration
    {
        public DefaultMassRecalibration(double tolerancePPM)
            : base(null)
        {
            // The base getTolerance scales this by m/z, so 20 ppm at m/z 500 gives 0.01.
            this.tolerancePPM = tolerancePPM;
        }

        public override double getRecalibratedMass(double mz, double rt = double.NaN)
        {
            return mz;
        }
    }
}
