/*
 * Marks PSMs significant by q-value alone, with no group-level gate. A PSM passes when its QValue
 * is at or below the threshold, which defaults to 0.01, and it is not flagged Invalid.
 */
namespace ProcessLayer.Signifying
{
    using Genesis.TransferObjects;
    using ProteomicsTools.Data;
    using PropertiesManagerNS;

    public class QvalueStrategy : ISignifyingStrategy
    {
        private readonly DoubleProperty threshold = new DoubleProperty(0.01, "FDR Threshold", "Filter peptide spectrum matches for the selected FDR (a 1% FDR corresponds to a Qvalue <= 0.01)");

        public QvalueStrategy()
        {
        }

        public void identify(LcRun run, FragmentGroup pepGroup)
        {
            double threshold = this.threshold.get();
            // The run keeps the threshold of the most recent call, so it records the value that
            // was applied.
            run.qValueThreshold = threshold;
            foreach (MS2Spectra psm in pepGroup)
            {
                // Example with 0.01: a valid PSM at 0.008 is marked, and one at 0.012 is left
                // unchanged.
                if (psm.QValue <= threshold && !psm.Invalid)
                {
                    psm.Significant = true;
                }
            }
        }

        public override string ToString()
        {
            return "PSM FDR";
        }

        /// <summary>
        /// Be certain that the value is on the form 0.01 for 1% FDR
        /// </summary>
        /// <param name="value"></param>
        public void setThreshold(double value)
        {
            threshold.set(value);
        }
    }
}
