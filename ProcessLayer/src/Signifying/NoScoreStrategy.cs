/*
 * Marks every PSM in a group significant, with no score check.
 */
namespace ProcessLayer.Signifying
{
    using Genesis.TransferObjects;

    public class NoScoreStrategy : ISignifyingStrategy
    {
        public void identify(LcRun run, FragmentGroup pepGroup)
        {
            foreach (MS2Spectra psm in pepGroup)
            {
                psm.Significant = true;
            }
        }

        public override string ToString()
        {
            return "No significance testing";
        }
    }
}
