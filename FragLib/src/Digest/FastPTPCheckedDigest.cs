/*
 * Declares an empty internal class with only a parameterless constructor.
 */
using FragLib.Digest.Modifications;
using FragLib.TransferObjects;

namespace FragLib.Digest
{
    class FastPTPCheckedDigest
    {
        public FastPTPCheckedDigest()
        {

        }
    }
}
