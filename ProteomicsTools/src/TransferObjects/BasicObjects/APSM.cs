using OwnedListLib;
using System.Collections;
using System.Collections.Generic;

namespace ProteomicsTools.TransferObjects.BasicObjects
{
    /// <summary>
    /// Abstract spectrum match that owns its fragment ions through an OwnedList with itself as
    /// owner; subclasses fill observedFragments and define enumeration.
    /// </summary>
    public abstract class APSM : AOwnedItem, IOwner, IEnumerable<AFragmentIon>
    {
        protected OwnedList<APSM, AFragmentIon> observedFragments;
        
        public abstract List<AFragmentIon> ObservedFragments { get; }


        public abstract IEnumerator<AFragmentIon> GetEnumerator();

        public void removeItem(AOwnedItem item)
        {
            // The cast means only AFragmentIon items can be removed; other types throw
            // InvalidCastException.
            observedFragments.Remove((AFragmentIon) item);
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
