/*
 * Marks PSMs significant when both their group's discrete score and their own are at or below the
 * threshold, which defaults to 78. Example: a group at 70 with a PSM at 80 leaves that PSM
 * unmarked.
 */
namespace ProcessLayer.Signifying
{
    using Genesis.TransferObjects;
    using PropertiesManagerNS;

    public class DiscreteScoreStrategy : ISignifyingStrategy
    {
        private readonly DoubleProperty threshold = new DoubleProperty(78, "Discrete Score Threshold", "Maxquant score");

        public DiscreteScoreStrategy()
        {
        }

        public void identify(LcRun run, FragmentGroup pepGroup)
        {
            double threshold = this.threshold.get();
            if (pepGroup.DiscreteScore <= threshold)
            {
                foreach (MS2Spectra psm in pepGroup)
                {
                    // Each PSM must be a Peptide, or the cast throws InvalidCastException.
                    if (((Peptide)psm).DiscreteScore <= threshold)
                    {
                        psm.Significant = true;
                    }
                }
            }
        }

        public override string ToString()
        {
            return "MaxQuant Discrete Score";
        }
    }
}
