namespace CachingFramework
{
    /// <summary>
    /// An item whose data an AbstractStore can put on disk and load again.
    /// </summary>
    public interface IStorageItem
    {
        /// <summary>
        /// The key of the item's data in its store.
        /// </summary>
        long getID();

        /// <summary>
        /// Drops the data held in memory, e.g. once it is stored.
        /// </summary>
        void clearStorageItem();

        /// <summary>
        /// An invalid item is not loaded.
        /// </summary>
        bool Invalid { get; set; }
    }
}
