namespace CachingFramework
{
    /// <summary>
    /// Where an item's data lies in the file of an AbstractStore.
    /// </summary>
    public class MemoryBlock
    {
        internal readonly long offset;

        /// <summary>
        /// The number of bytes.
        /// </summary>
        public readonly int size;

        internal MemoryBlock(long offset, int size)
        {
            this.offset = offset;
            this.size = size;
        }
    }
}
