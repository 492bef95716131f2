/*
 * Keeps one storage object per LC run, keyed by run ID in a static dictionary under a lock, and
 * spills each precursor's fragment groups and PSMs to the experiment's temp folder. Each record is
 * a group count, then, for every group, a PSM count followed by that many PSMs. The PSMs are
 * encoded by the static PSMFormat, which must be assigned before anything is stored or loaded.
 * Reads go through doGet, which hands the bytes to loadPrecursor to rebuild the groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProteomicsTools.SpeclibCaching;
using CachingFramework;
using System.IO;
using ProteomicsTools.TransferObjects.BasicObjects;
using OwnedListLib;

namespace Genesis.TransferObjects.Storage
{
    public class PrecursorGroupStore : AbstractStore<ARunStoreOwner, APeptideFragmentStorageItem>
    {
	    /// <summary>
	    /// This format is shared by every run's store, so assigning it changes how all of them
	    /// encode and decode PSMs.
	    /// </summary>
	    private static IPSMFormat psmFormat;

        protected PrecursorGroupStore(LcRun r)
            : base(r,"P")
	    {
		    channel = r.getMessageChannel();
	    }

        protected static object INSTANCELOCK = new object();
        private static Dictionary<long, PrecursorGroupStore> stores = new Dictionary<long,PrecursorGroupStore>();
        
        public static IPSMFormat PSMFormat
        {
          get { return PrecursorGroupStore.psmFormat; }
          set { PrecursorGroupStore.psmFormat = value; }
        }

        /// <summary>
        /// Creates the store lazily, at most one per run ID. The lock makes the check and the
        /// creation a single step for concurrent callers.
        /// </summary>
        public static PrecursorGroupStore getInstance(LcRun r)
        {
            lock (INSTANCELOCK)
            {
                if (!stores.ContainsKey(r.ID))
                {
                    stores[r.ID] = new PrecursorGroupStore(r);
                }
                return stores[r.ID];
            }
        }

        /// <summary>
        /// Empties the in-memory store and deletes its temporary data on disk before dropping it
        /// from the dictionary.
        /// </summary>
        public static void releaseInstance(LcRun r)
        {
            lock (INSTANCELOCK)
            {
                if (stores.ContainsKey(r.ID))
                {
                    stores[r.ID].clear();
                    stores[r.ID].clearTemporaryDataOnHDD();
                    stores.Remove(r.ID);
                }
            }
        }

        /// <summary>
        /// Only drops the references; unlike releaseInstance, it neither clears the stores nor
        /// deletes their disk data.
        /// </summary>
        public static void releaseAll()
        {
            lock (INSTANCELOCK)
            {
                stores.Clear();
            }
        }

        protected override string getStoragePath()
        {
            return GenesisEnvironmentUtil.Util.getTempDir() + "/" + ((LcRun)owner).getParent().getExperimentTempFolder();
        }


        /// <summary>
        /// A precursor with two groups of 3 and 1 PSMs is written as the count 2, the count 3,
        /// three PSMs, the count 1 and one PSM. No length is written per PSM.
        /// </summary>
        protected override bool doStore(APeptideFragmentStorageItem p)
        {
            byte[] bytes = null;

            List<CachedFragmentGroup> groups = p.getCachedPrecursor().getFragmentGroups();

            bytes = BinaryConverter.toByte(groups.Count());
            write(bytes);

            foreach (CachedFragmentGroup g in groups)
            {
                List<APSM> psms = g.getPSMs();

                bytes = BinaryConverter.toByte(psms.Count());
                write(bytes);

                foreach (APSM psm in psms)
                {
                    write(psmFormat.writeAPSMToByteArray(psm));
                }
            }
            return true;
        }

        /// <summary>
        /// Items marked Invalid are skipped. Any exception while reading or decoding is swallowed,
        /// which leaves p without the PSMs from this block.
        /// </summary>
        protected override void doGet(APeptideFragmentStorageItem p, MemoryBlock block)
        {
            try
            {

                if (!p.Invalid)
                {

                    byte[] data = new byte[block.size];
                    loadPrecursor(read(ref data, block.size), ref p);
                }
            }
            // bad entries
            catch
            {
            }
        }

        /// <summary>
        /// Mirrors the layout written by doStore. Because PSMs carry no length prefix, the format's
        /// reader must consume exactly the bytes its writer produced, or every later count is
        /// misread.
        /// </summary>
        public static void loadPrecursor(byte[] data, ref APeptideFragmentStorageItem p)
        {
            MemoryStream stream = new MemoryStream(data);

            CachedPrecursor entry = new CachedPrecursor();

            int numgroups = BinaryConverter.readInt(stream);
            for (int i = 0; i < numgroups; i++)
            {
                CachedFragmentGroup fg = new CachedFragmentGroup();

                int numpsms = BinaryConverter.readInt(stream);
                for (int j = 0; j < numpsms; j++)
                {
                    fg.addPSM(psmFormat.readAPSMFromByteArray(stream));
                }

                entry.addFragmentGroup(fg);
            }
            p.addPSMs(entry);
        }



    }
}
