/*
 * Connects SEA's fragment ion and PSM byte layouts to the caching framework's format interfaces.
 * Both formats store their data under the temp directory named by the owning experiment's
 * ExperimentDateName.
 */
using CachingFramework;
using ProteomicsTools.SpeclibCaching;
using ProteomicsTools.TransferObjects.BasicObjects;
using SearchEngineEnvironmentUtil;
using System.IO;

namespace SearchEngine_TransferObjects.CachingObjects {
    public class SEAFragmentIonFormat : IFragmentIonFormat {
        public string getStoragePath(ARunStoreOwner r) {
            // The store owner must be a SuperRun; otherwise the as cast yields null and the call
            // throws NullReferenceException.
            return Util.getTempDir((r as SuperRun).getParent().ExperimentDateName);
        }

        public AFragmentIon readAFragmentIonFromByteArray(MemoryStream stream) {
            return new SlimFragmentIon(stream);
        }

        public byte[] writeAFragmentIonToByteArray(AFragmentIon ion) {
            return ((SlimFragmentIon)ion).ToByteArray();
        }
    }

    public class SEAPSMFormat : IPSMFormat {
        static SEAFragmentIonFormat fragmentIonFormat = new SEAFragmentIonFormat();
        public string getStoragePath(ARunStoreOwner r) {
            return fragmentIonFormat.getStoragePath(r);
        }

        /// <summary>
        /// Always loads the full PSM, fragments included.
        /// </summary>
        public ProteomicsTools.TransferObjects.BasicObjects.APSM readAPSMFromByteArray(System.IO.MemoryStream stream) {
            return new PSM(stream, true);
        }

        public byte[] writeAPSMToByteArray(ProteomicsTools.TransferObjects.BasicObjects.APSM psm) {
            return ((PSM)psm).toByteArray();
        }
    }

}
