/*
 * Pairs a group with a quantity and orders entries only by the group's long grouping key. That
 * ordering lets the calculator sort its lists and binary-search them by key.
 */
using System;
using System.Collections.Generic;

namespace PelbeRex.Stats.Normalization.RelativeWithinGroup
{
    internal class IGroupEntry<T, K> : IComparable<IGroupEntry<T,K>> where T : IComparable where K : IComparable
    {
        public static IGroupEntryComparer Comparer = new IGroupEntryComparer();

        public readonly IGroup<T, K> Group;
        public readonly double quantity;
        public readonly T sortingKey;

        public IGroupEntry(IGroup<T, K> group, double quantity)
        {
            this.Group = group;
            this.quantity = quantity;

            // The key is read once here with longKey true, so later changes to the group's key are
            // not seen.
            sortingKey = group.getEntityGroupingKey(true);
        }

        public class IGroupEntryComparer : IComparer<IGroupEntry<T,K>> {
            public int Compare(IGroupEntry<T, K> a, IGroupEntry<T, K> b)
            {
                // Quantities are ignored, so entries with the same key compare equal.
                return a.sortingKey.CompareTo(b.sortingKey);
            }
        }

        public int CompareTo(IGroupEntry<T,K> b)
        {
            return IGroupEntry<T,K>.Comparer.Compare(this, b);
        }
    }
}
