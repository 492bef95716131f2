using System.Collections.Generic;
using System.IO;
using CachingFramework;
using ProteomicsTools.TransferObjects.BasicObjects;

namespace ProteomicsTools.SpeclibCaching
{
    /// <summary>
    /// Keeps one store per run, caching each precursor's fragment groups and their PSMs in a
    /// temporary file in the folder the PSM format names. A precursor's block holds the group
    /// count, then for each group its PSM count followed by the PSMs in the PSM format.
    /// </summary>
    public class PrecursorGroupStore : AbstractStore<ARunStoreOwner, APeptideFragmentStorageItem>
    {
        /// <summary>
        /// Shared by all stores; callers set it before each use.
        /// </summary>
        public static IPSMFormat PSMFormat { get; set; }

        private static readonly object INSTANCELOCK = new object();
        private static Dictionary<long, PrecursorGroupStore> stores = new Dictionary<long, PrecursorGroupStore>();

        protected PrecursorGroupStore(ARunStoreOwner r)
            : base(r, "P")
        {
        }

        public static PrecursorGroupStore getInstance(ARunStoreOwner r)
        {
            lock (INSTANCELOCK)
            {
                PrecursorGroupStore store;
                if (!stores.TryGetValue(r.getID(), out store))
                {
                    store = new PrecursorGroupStore(r);
                    stores[r.getID()] = store;
                }
                return store;
            }
        }

        protected override string getStoragePath()
        {
            return PSMFormat.getStoragePath(owner);
        }

        protected override bool doStore(APeptideFragmentStorageItem p)
        {
            List<CachedFragmentGroup> groups = p.getCachedPrecursor().getFragmentGroups();
            write(BinaryConverter.toByte(groups.Count));
            foreach (CachedFragmentGroup g in groups)
            {
                List<APSM> psms = g.getPSMs();
                write(BinaryConverter.toByte(psms.Count));
                foreach (APSM psm in psms)
                {
                    write(PSMFormat.writeAPSMToByteArray(psm));
                }
            }
            return true;
        }

        protected override void doGet(APeptideFragmentStorageItem p, MemoryBlock block)
        {
            if (p.Invalid)
            {
                return;
            }
            byte[] data = new byte[block.size];
            MemoryStream stream = new MemoryStream(read(ref data, block.size));
            CachedPrecursor entry = new CachedPrecursor();
            int numgroups = BinaryConverter.readInt(stream);
            for (int i = 0; i < numgroups; i++)
            {
                CachedFragmentGroup fg = new CachedFragmentGroup();
                int numpsms = BinaryConverter.readInt(stream);
                for (int j = 0; j < numpsms; j++)
                {
                    fg.addPSM(PSMFormat.readAPSMFromByteArray(stream));
                }
                entry.addFragmentGroup(fg);
            }
            p.addPSMs(entry);
        }
    }
}
