/*
 * Declares two contracts: one reduces a list of quantities to one summary number, the other
 * exposes an entity's grouping keys and its observed and predicted quantities.
 */
using System.Collections.Generic;

namespace PelbeRex.Stats.Normalization.RelativeWithinGroup
{
    public interface IGroupPelbeRex
    {
        double getSummaryStatistic(List<double> quantities);
    }

    public interface IGroup<T, K>
    {
        T getEntityGroupingKey(bool longKey = true);
        K getEntityParentGroupingKey(bool longKey = true);
        double getEntityObservedQuantity(string valueType, bool recalculate);
        double getEntityPredictedQuantity(string valueType = null);
    }
}
