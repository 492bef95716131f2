namespace MassRecalibrationLibrary
{
    /// <summary>
    /// A calibration trained in a first pass, used until the next pass: it corrects like the new
    /// calibration with its tolerance widened by a factor, but with useBothTolerances never wider
    /// than the calibration it replaces, so a calibration trained on disturbed data cannot blow up
    /// the search space.
    /// </summary>
    public class SecondPassTemporaryCalibration : AMassRecalibration
    {
        private readonly AMassRecalibration calibration;
        private readonly AMassRecalibration previous;
        private readonly double toleranceFactor;
        private readonly bool useBothTolerances;

        public SecondPassTemporaryCalibration(AMassRecalibration calibration, AMassRecalibration previous, double toleranceFactor, bool useBothTolerances)
            : base(calibration.massRecalValues)
        {
            this.calibration = calibration;
            this.previous = previous;
            this.toleranceFactor = toleranceFactor;
            this.useBothTolerances = useBothTolerances;
            Delta_PMM_Before = calibration.Delta_PMM_Before;
            Delta_PMM_After = calibration.Delta_PMM_After;
        }

        public override double getRecalibratedMass(double mz, double rt = double.NaN)
        {
            return calibration.getRecalibratedMass(mz, rt);
        }

        public override double getTolerance(double mz, double rt)
        {
            double tolerance = toleranceFactor * calibration.getTolerance(mz, rt);
            return useBothTolerances && previous.getTolerance(mz, rt) < tolerance ? previous.getTolerance(mz, rt) : tolerance;
        }
    }
}
