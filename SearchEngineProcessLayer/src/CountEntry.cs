/*
 * Pairs a byte total with a per-entry byte count array, keeping the caller's array itself.
 */
namespace SearchEngineProcessLayer {
    public class CountEntry {
        public byte Total = 0;
        public readonly byte[] ModCount;

        public CountEntry(byte[] count, byte total) {
            ModCount = count;
            Total = total;
        }
    }
}
