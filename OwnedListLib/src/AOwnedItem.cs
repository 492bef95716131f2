using System.Threading;

namespace OwnedListLib
{
    /// <summary>
    /// An item that knows the owner whose OwnedList holds it. Every item gets an ID at creation
    /// that is unique within the running program; stores use it to find the item's cached data.
    /// </summary>
    public abstract class AOwnedItem
    {
        private static long lastID = 0;

        private readonly long id;
        private IOwner owner;

        protected AOwnedItem()
        {
            this.id = Interlocked.Increment(ref lastID);
        }

        /// <summary>
        /// Unique within the running program, counted up from 1 in the order items are created.
        /// </summary>
        public long ID
        {
            get { return this.id; }
        }

        /// <summary>
        /// The owner of the list the item was last added to, or null if it was never added.
        /// Removing the item from that list keeps the owner.
        /// </summary>
        public IOwner getOwner()
        {
            return this.owner;
        }

        internal void setOwner(IOwner owner)
        {
            this.owner = owner;
        }
    }
}
