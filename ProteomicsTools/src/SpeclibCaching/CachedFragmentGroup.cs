using System.Collections.Generic;
using ProteomicsTools.TransferObjects.BasicObjects;

namespace ProteomicsTools.SpeclibCaching
{
    /// <summary>
    /// The PSMs of one fragment group as they are written to and read from a store.
    /// </summary>
    public class CachedFragmentGroup
    {
        private List<APSM> psms = new List<APSM>();

        public void addPSM(APSM psm)
        {
            psms.Add(psm);
        }

        public List<APSM> getPSMs()
        {
            return psms;
        }
    }
}
