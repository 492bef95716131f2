namespace MassRecalibrationLibrary
{
    /// <summary>
    /// One calibration point: the m/z an identified ion should have, the m/z it was measured at,
    /// its intensity and its retention time.
    /// </summary>
    public class MassRecalEntry
    {
        public MassRecalEntry(double predictedMZ, double meassuredMZ, double intensity, double rt)
        {
            PredictedMZ = predictedMZ;
            MeassuredMZ = meassuredMZ;
            Intensity = intensity;
            RT = rt;
        }

        public double PredictedMZ { get; private set; }

        public double MeassuredMZ { get; private set; }

        public double Intensity { get; private set; }

        public double RT { get; private set; }
    }
}
