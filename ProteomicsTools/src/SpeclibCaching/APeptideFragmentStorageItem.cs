using CachingFramework;
using OwnedListLib;

namespace ProteomicsTools.SpeclibCaching
{
    /// <summary>
    /// A precursor whose fragment groups' spectra a PrecursorGroupStore puts on disk: it hands
    /// them over as a CachedPrecursor and takes them back the same way, by position.
    /// </summary>
    public abstract class APeptideFragmentStorageItem : AOwnedItem, IStorageItem
    {
        public abstract long getID();

        public abstract void clearStorageItem();

        public virtual bool Invalid { get; set; }

        public abstract CachedPrecursor getCachedPrecursor();

        public abstract void addPSMs(CachedPrecursor cachedPrecursor);
    }
}
