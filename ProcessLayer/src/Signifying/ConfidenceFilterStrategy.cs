/*
 * Marks PSMs as significant by confidence level. The group's level and each PSM's level must both
 * be at or below the chosen threshold, compared as integers. PSMs that fail are left unchanged,
 * never set to false.
 */
namespace ProcessLayer.Signifying
{
    using Genesis.TransferObjects;
    using ProteomicsTools.Data;
    using PropertiesManagerNS;

    public class ConfidenceFilterStrategy : ISignifyingStrategy
    {
        private readonly EnumProperty threshold = new EnumProperty(ProteomeDiscovererConfidenceLevels.MEDIUM, "Confidence Level", "Proteome Discoverer's Confidence Level");

        public void identify(LcRun run, FragmentGroup pepGroup)
        {
            int threshold = (int)this.threshold.get();
            if (pepGroup.ConfidenceLevel <= threshold)
            {
                foreach (MS2Spectra psm in pepGroup)
                {
                    if (psm.ConfidenceLevel <= threshold)
                    {
                        psm.Significant = true;
                    }
                }
            }
        }

        public override string ToString()
        {
            return "Confidence level";
        }

        /// <summary>
        /// setThreshold and getThreshold pass the level through the property as a plain integer.
        /// </summary>
        public void setThreshold(int value)
        {
            threshold.set(value);
        }

        public int getThreshold()
        {
            return (int)threshold.get();
        }
    }
}
