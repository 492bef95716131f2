using System;
using System.Collections;
using System.Collections.Generic;

namespace OwnedListLib
{
    /// <summary>
    /// A list whose items know their owner: every item added, or set through the indexer,
    /// gets this list's owner.
    /// </summary>
    /// <typeparam name="TOwner">The object holding the list.</typeparam>
    /// <typeparam name="TItem">The owned items.</typeparam>
    public class OwnedList<TOwner, TItem> : IEnumerable<TItem>
        where TOwner : IOwner
        where TItem : AOwnedItem
    {
        private readonly TOwner owner;
        private readonly List<TItem> items;

        public OwnedList(TOwner owner)
            : this(owner, -1)
        {
        }

        /// <summary>
        /// A negative capacity leaves the starting capacity to the list.
        /// </summary>
        public OwnedList(TOwner owner, int capacity)
        {
            this.owner = owner;
            this.items = capacity < 0 ? new List<TItem>() : new List<TItem>(capacity);
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public TItem this[int index]
        {
            get { return this.items[index]; }
            set
            {
                value.setOwner(this.owner);
                this.items[index] = value;
            }
        }

        public void Add(TItem item)
        {
            item.setOwner(this.owner);
            this.items.Add(item);
        }

        public void AddRange(IEnumerable<TItem> newItems)
        {
            foreach (TItem item in newItems)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Returns false if the item is not in the list. The item keeps its owner.
        /// </summary>
        public bool Remove(TItem item)
        {
            return this.items.Remove(item);
        }

        public void Clear()
        {
            this.items.Clear();
        }

        public int IndexOf(TItem item)
        {
            return this.items.IndexOf(item);
        }

        /// <summary>
        /// Sorts by the items' own comparison; they must implement IComparable.
        /// </summary>
        public void Sort()
        {
            this.items.Sort();
        }

        public void Sort(Comparison<TItem> comparison)
        {
            this.items.Sort(comparison);
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
