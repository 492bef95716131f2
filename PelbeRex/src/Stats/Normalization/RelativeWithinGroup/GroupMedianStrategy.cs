using System.Collections.Generic;
using System.Linq;

namespace PelbeRex.Stats.Normalization.RelativeWithinGroup
{
    /// <summary>
    /// Uses the median to override the summary statistic 
    /// </summary>
    public class GroupMedianStrategy : IGroupPelbeRex
    {
        /// <summary>
        /// some median speacial cases
        /// when we have two values we set the summary to the AVERAGE of the values
        /// </summary>
        /// <param name="quantities"></param>
        /// <returns></returns>
        public double getSummaryStatistic(List<double> quantities)
        {
            // Two values return their mean; all other counts use the quantile at 0.5.
            if (quantities.Count == 2)
            {
                return quantities.Average();
            }
            else
            {
                return Stats.quantile<double>(quantities, 0.5); /// set the median
            }
        }
    }
}
