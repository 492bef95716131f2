/*
 * Pairs a modification object with a ushort key; both are set once in the constructor and are
 * read-only afterwards.
 */
using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace Genesis.TransferObjects
{
    public class PeptideModificationMap
    {
        public PeptideModificationMap(ModificationObject mo, ushort mapKey)
        {
            this.Modification = mo;
            this.Key = mapKey;
        }

       
        public ushort Key { get; private set; }

        public ModificationObject Modification { get; private set; }

    }
}
