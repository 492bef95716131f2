using OwnedListLib;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.Interfaces;
using ProteomicsTools.TransferObjects.SearchEngine;
using System.Collections.Generic;
using System.Linq;

namespace ProteomicsTools.TransferObjects.BasicObjects
{
    /// <summary>
    /// Concrete match that copies the given fragment list into its owned list and enumerates that
    /// list.
    /// </summary>
    public class BasicPSM : APSM
    {
        public BasicPSM(List<AFragmentIon> fragmentIons)
        {
            // Capacity is sized to the input count; a null list throws here.
            observedFragments = new OwnedList<APSM, AFragmentIon>(this, fragmentIons.Count);
            observedFragments.AddRange(fragmentIons);
        }

        public override List<AFragmentIon> ObservedFragments
        {
            get
            {
                // ToList enumerates through GetEnumerator into a new list, so editing the returned
                // list leaves the owned fragments unchanged.
                return this.ToList();
            }
        }

        public override IEnumerator<AFragmentIon> GetEnumerator()
        {
            return observedFragments.GetEnumerator();
        }
    }
}
