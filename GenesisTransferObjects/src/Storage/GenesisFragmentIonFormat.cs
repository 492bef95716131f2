/*
 * Reads and writes a single fragment ion as a fixed sequence of fields: m/z, intensity, meta key
 * and flag byte. The storage path is the experiment's temp folder on its own, without the
 * temp-directory prefix that GENAPSMFormat adds. The owner passed in must be an LcRun.
 */
using System.Collections.Generic;
using System.Linq;
using ProteomicsTools.SpeclibCaching;
using ProteomicsTools.TransferObjects.BasicObjects;
using ProteomicsTools.TransferObjects;
using System.IO;
using CachingFramework;

namespace Genesis.TransferObjects.Storage
{
    public class GenesisFragmentIonFormat:IFragmentIonFormat
    {
	    public string getStoragePath(ARunStoreOwner r)
	    {
		    return ((LcRun)r).getParent().getExperimentTempFolder();
	    }

	    public AFragmentIon readAFragmentIonFromByteArray(MemoryStream stream)
        {
            // Fields are read in the order the write method emits them. Changing one order without
            // the other misaligns this ion and every ion after it in the stream.
            float mz = BinaryConverter.readFloat(stream);
            float intensity = BinaryConverter.readFloat(stream);
            int id = BinaryConverter.readInt(stream);
            byte bitSet = (byte)BinaryConverter.readByte(stream);

            FragmentIon fi = new FragmentIon() { MeasuredMZ = mz, Intensity = intensity, MetaKey = id, bitSet = bitSet };

            return fi;
        }

        public byte[] writeAFragmentIonToByteArray(AFragmentIon ion)
        {
            // Only a FragmentIon can be written; any other AFragmentIon makes the cast throw.
            FragmentIon f = (FragmentIon)ion;

            List<byte> bytes = new List<byte>();
            bytes.AddRange(BinaryConverter.toByte(f.MeasuredMZ));
            bytes.AddRange(BinaryConverter.toByte(f.Intensity));
            bytes.AddRange(BinaryConverter.toByte(f.MetaKey));
            bytes.AddRange(BinaryConverter.toByte(f.bitSet));


            return bytes.ToArray();
        }
    }
}
