/*
 * Serves as the PSM format for the storage layer. PSMs round-trip through MS2Spectra's own stream
 * constructor and its toByteArray. The storage path is the temp directory joined with the
 * experiment's temp folder.
 */
using ProteomicsTools.SpeclibCaching;
using ProteomicsTools.TransferObjects.BasicObjects;
using ProteomicsTools.TransferObjects;
using System.IO;
using CachingFramework;
using GenesisEnvironmentUtil;

namespace Genesis.TransferObjects.Storage
{
    public class GENAPSMFormat : IPSMFormat
    {
	    public string getStoragePath(ARunStoreOwner r)
	    {
		    return Util.getTempDir() + "/" + ((LcRun)r).getParent().getExperimentTempFolder();
	    }

	    public APSM readAPSMFromByteArray(System.IO.MemoryStream stream)
        {
            return new MS2Spectra(stream);
        }

        public byte[] writeAPSMToByteArray(APSM psm)
        {
            // The PSM must be an MS2Spectra, or the cast throws.
            return ((MS2Spectra)psm).toByteArray();
        }
    }
}
