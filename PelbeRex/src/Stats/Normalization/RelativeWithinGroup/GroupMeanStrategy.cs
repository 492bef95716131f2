using System.Collections.Generic;
using System.Linq;

namespace PelbeRex.Stats.Normalization.RelativeWithinGroup
{
    /// <summary>
    /// Uses the average to override the summary statistic
    /// </summary>
    public class GroupMeanStrategy : IGroupPelbeRex
    {
        public double getSummaryStatistic(List<double> quantities)
        {
            // Null or empty input gives NaN, which the caller treats as a missing value.
            if (quantities != null && quantities.Count > 0)
            {
                return quantities.ToArray().Average();
            }

            return double.NaN;
        }
    }
}
