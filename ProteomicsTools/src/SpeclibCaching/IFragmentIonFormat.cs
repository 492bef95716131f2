using System.IO;
using ProteomicsTools.TransferObjects.BasicObjects;

namespace ProteomicsTools.SpeclibCaching
{
    /// <summary>
    /// How the fragment ions of one kind of data model are written and read, and where a run's
    /// cache lies.
    /// </summary>
    public interface IFragmentIonFormat
    {
        string getStoragePath(ARunStoreOwner r);

        AFragmentIon readAFragmentIonFromByteArray(MemoryStream stream);

        byte[] writeAFragmentIonToByteArray(AFragmentIon ion);
    }
}
