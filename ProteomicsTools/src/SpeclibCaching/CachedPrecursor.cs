using System.Collections.Generic;
using System.Linq;
using ProteomicsTools.TransferObjects.BasicObjects;

namespace ProteomicsTools.SpeclibCaching
{
    /// <summary>
    /// The spectra of one precursor as they are written to and read from a store: its fragment
    /// groups in order, each with its PSMs in order.
    /// </summary>
    public class CachedPrecursor
    {
        private List<CachedFragmentGroup> fragmentGroups = new List<CachedFragmentGroup>();

        public void addFragmentGroup(CachedFragmentGroup group)
        {
            fragmentGroups.Add(group);
        }

        public List<CachedFragmentGroup> getFragmentGroups()
        {
            return fragmentGroups;
        }

        /// <summary>
        /// One list of PSMs per fragment group.
        /// </summary>
        public List<List<APSM>> getPSMsForAllFragmentGroups()
        {
            return fragmentGroups.Select(g => g.getPSMs()).ToList();
        }

        /// <summary>
        /// Per fragment group, per PSM, its observed fragment ions.
        /// </summary>
        public List<List<List<AFragmentIon>>> getFragmentIonsForAllPSMsInAllFragmentGroups()
        {
            return fragmentGroups.Select(g => g.getPSMs().Select(psm => psm.ToList()).ToList()).ToList();
        }
    }
}
