/*
 * Holds a read-only range given by an offset and a length; ToString prints both joined by a pipe,
 * e.g. 10|4.
 */
namespace KitFilePackageManagement.FileFormatVersions
{
    public class MemoryBlock
    {
        public readonly long Offset;
        public readonly long Length;

        public MemoryBlock(long offset, long length)
        {
            Offset = offset;
            Length = length;
        }

        public override string ToString()
        {
            return Offset + "|" + Length;
        }
    }
}
