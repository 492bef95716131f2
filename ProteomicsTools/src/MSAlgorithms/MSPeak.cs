namespace ProteomicsTools.MSAlgorithms
{
    /// <summary>
    /// One peak of a spectrum: its m/z span, the m/z and intensity of its top, and the index of
    /// the top point in the scan. IsotopeIndex is the peak's place in an isotope envelope (0 for
    /// the monoisotopic peak), -1 while it belongs to none.
    /// </summary>
    public class MSPeak
    {
        public MSPeak(float startMz, float endMz, float intensity, int apexIndex, float apexMZ)
        {
            StartMz = startMz;
            EndMz = endMz;
            Intensity = intensity;
            ApexIndex = apexIndex;
            ApexMZ = apexMZ;
            IsotopeIndex = -1;
        }

        public float StartMz { get; private set; }

        public float EndMz { get; private set; }

        public float Intensity { get; private set; }

        public int ApexIndex { get; private set; }

        public float ApexMZ { get; private set; }

        public int IsotopeIndex { get; set; }

        public override string ToString()
        {
            return ApexMZ + " (" + Intensity + ")";
        }
    }
}
