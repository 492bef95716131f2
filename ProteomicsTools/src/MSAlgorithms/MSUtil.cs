using FragLib;

namespace ProteomicsTools.MSAlgorithms
{
    /// <summary>
    /// Conversions between a neutral mass and the m/z of its protonated ions, and mass errors.
    /// </summary>
    public static class MSUtil
    {
        /// <summary>
        /// The neutral mass of an ion of the given m/z that carries charge protons.
        /// </summary>
        public static double getMass(double mz, int charge)
        {
            return (mz - PeptideMasses.MASS_PROTON) * charge;
        }

        /// <summary>
        /// The m/z of the neutral mass with charge protons added.
        /// </summary>
        public static double applyCharge(double mass, int charge)
        {
            return mass / charge + PeptideMasses.MASS_PROTON;
        }

        /// <summary>
        /// The error of the measured value against the expected one in parts per million,
        /// positive when the measured value lies above.
        /// </summary>
        public static double getPPM(double expected, double measured)
        {
            return (measured - expected) / expected * 1e6;
        }
    }
}
