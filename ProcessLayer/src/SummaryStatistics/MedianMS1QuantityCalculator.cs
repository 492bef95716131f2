/*
 * Computes the median MS1 quantity over every fragment group of each significant, non-decoy
 * precursor in all given runs. NaN and infinite quantities are skipped, and the median comes from
 * a 0.5 quantile; with no usable values the result is NaN.
 */
using System;
using System.Collections.Generic;
using Genesis.TransferObjects;
using PelbeRex.Stats;

namespace ProcessLayer.SummaryStatistics
{
    public class MedianMS1QuantityCalculator
    {
        public float getMedianMS1Quantity(List<Genesis.TransferObjects.LcRun> runs)
        {
            List<float> medianList = new List<float>();

            foreach (Genesis.TransferObjects.LcRun lrun in runs)
            {
                foreach (Genesis.TransferObjects.Precursor pg in lrun)
                {
                    if (pg.IsSignificant && !pg.IsDecoy)
                    {
                        foreach (FragmentGroup fpg in pg)
                        {

                            if (!Double.IsNaN(fpg.MS1Quantity) && !Double.IsInfinity(fpg.MS1Quantity))
                            {
                                medianList.Add(fpg.MS1Quantity);
                            }
                              
                        }
                    }
                }
            }
            if (medianList != null && medianList.Count > 0) //ensure there is at least one element in the collection before attempting to get the median
            {
                return Stats.quantile(medianList, 0.5);
            }
            // NaN is returned when no run yields a usable quantity, including an empty runs list.
            return Single.NaN;
        }

    }
}
