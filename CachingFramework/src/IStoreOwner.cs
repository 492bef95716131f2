namespace CachingFramework
{
    /// <summary>
    /// The object an AbstractStore keeps data for, e.g. a run.
    /// </summary>
    public interface IStoreOwner
    {
        /// <summary>
        /// Names the store's file, so two owners in one folder need different IDs.
        /// </summary>
        long getID();
    }
}
