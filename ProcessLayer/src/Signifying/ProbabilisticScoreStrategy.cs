/*
 * Marks PSMs significant when the group's pep score and each PSM's probabilistic score are at or
 * below the threshold, which defaults to 0.05. Example: a group at 0.03 with a PSM at 0.07 leaves
 * that PSM unmarked.
 */
namespace ProcessLayer.Signifying
{
    using Genesis.TransferObjects;
    using PropertiesManagerNS;

    public class ProbabilisticScoreStrategy : ISignifyingStrategy
    {
        private readonly DoubleProperty threshold = new DoubleProperty(0.05, "Posterior Error Probability", "MaxQuant pep score <= selected threshold", EnvironmentVariables.SoftwareVersionType.MULTI_GROUP);

        public void identify(LcRun run, FragmentGroup pepGroup)
        {
            double threshold = this.threshold.get();
            if (pepGroup.PepScore <= threshold)
            {
                foreach (MS2Spectra psm in pepGroup)
                {
                    // Each PSM must be a Peptide, or the cast throws InvalidCastException.
                    if (((Peptide)psm).ProbabilisticScore <= threshold)
                    {
                        psm.Significant = true;
                    }
                }
            }
        }

        public override string ToString()
        {
            return "MaxQuant pep score";
        }
    }
}
