using System.IO;
using ProteomicsTools.TransferObjects.BasicObjects;

namespace ProteomicsTools.SpeclibCaching
{
    /// <summary>
    /// How a PrecursorGroupStore writes and reads the PSMs of one kind of data model, and where
    /// it keeps a run's store.
    /// </summary>
    public interface IPSMFormat
    {
        string getStoragePath(ARunStoreOwner r);

        /// <summary>
        /// Reads one PSM from the stream's position and leaves the stream behind it.
        /// </summary>
        APSM readAPSMFromByteArray(MemoryStream stream);

        byte[] writeAPSMToByteArray(APSM psm);
    }
}
