/*
 * Holds one fragment ion's theoretical m/z and evidence count, which starts at 1, plus intensity
 * normalization and rank values.
 */
namespace Genesis.TransferObjects
{
    public class FragmentMetric
    {
        public FragmentMetric(double mz)
        {
            this.TheoreticalMZ = mz;
            this.EvidenceCount = 1;
        }

        public double TheoreticalMZ { get; set; }

        public ushort EvidenceCount { get; set; }

        public float NormalizedRelativeIntensity { get; set; }

        public ushort RankByNormalizedIntensity { get; set; }
    }
}
