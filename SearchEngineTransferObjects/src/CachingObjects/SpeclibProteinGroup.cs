/*
 * SpeclibProteinGroup adds nothing to AProteinGroup and only passes its id to the base
 * constructor.
 */
using ProteomicsTools.TransferObjects.Interfaces;
using OwnedListLib;

namespace SearchEngine_TransferObjects.CachingObjects {
    public class SpeclibProteinGroup : AProteinGroup {

        public SpeclibProteinGroup(string id)
            : base(id) {
        }

    }

    
}
