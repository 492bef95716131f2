using CachingFramework;
using OwnedListLib;

namespace ProteomicsTools.SpeclibCaching
{
    /// <summary>
    /// A run whose precursors' spectra are cached in a store of their own (a library run, a
    /// search engine's run).
    /// </summary>
    public abstract class ARunStoreOwner : AOwnedItem, IStoreOwner
    {
        public abstract long getID();
    }
}
