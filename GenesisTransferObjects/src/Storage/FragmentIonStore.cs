/*
 * Offers a static toByte that reads nothing from the ion. It returns the contents of a new, closed
 * MemoryStream, which is an empty array.
 */
using System.Linq;
using CachingFramework;
using System.IO;
using ProteomicsTools.SpeclibCaching;
using ProteomicsTools.TransferObjects.BasicObjects;

namespace Genesis.TransferObjects.Storage
{
    public class FragmentIonStore
    {
        public static byte[] toByte(FragmentIon f)
        {
            MemoryStream ms = new MemoryStream();
			ms.Close();
            return ms.ToArray();
        }



    }
}
