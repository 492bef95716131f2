namespace OwnedListLib
{
    /// <summary>
    /// An object that holds owned items, e.g. a run holding its precursors.
    /// </summary>
    public interface IOwner
    {
        /// <summary>
        /// Takes the item out of this owner's collection.
        /// </summary>
        void removeItem(AOwnedItem item);
    }
}
