using ProteomicsTools.TransferObjects.Interfaces;
using ProteomicsTools.TransferObjects.SearchEngine;
using OwnedListLib;
using System.IO;
using System.Linq;
using CachingFramework;

namespace ProteomicsTools.TransferObjects.Digest
{
    /// <summary>
    /// Identifies a digested peptide by where it sits: protein index, start offset and length, plus
    /// a hash of its sequence. Equals and GetHashCode use only the location, so peptides at the
    /// same place are equal even if their sequence hashes differ. ToByte and the byte-array
    /// constructor round-trip all four fields in the fixed order int, ushort, ushort, long.
    /// </summary>
    public class DigestPeptide
    {
        private int proteinIndex;
        private ushort offset;
        private ushort length;
        private long sequenceHash;

        public DigestPeptide(int proteinIndex, ushort offset, ushort length, long sequenceHash)
        {
            this.proteinIndex = proteinIndex;
            this.offset = offset;
            this.length = length;
            this.sequenceHash = sequenceHash;
        }

        /// <summary>
        /// Copies all four fields, including the sequence hash.
        /// </summary>
        public DigestPeptide(DigestPeptide digestPept)
        {
            this.proteinIndex = digestPept.proteinIndex;
            this.offset = digestPept.offset;
            this.length = digestPept.length;
            this.sequenceHash = digestPept.sequenceHash;
        }

        public int ProteinIndex
        {
            get { return proteinIndex; }
        }
        public ushort Offset
        {
            get { return offset; }
        }
        public ushort Length
        {
            get { return length; }
        }
        public long SequenceHash
        {
            get { return sequenceHash; }
        }


        #region Equality Methods:
        public override int GetHashCode()
        {
            // Example: offset 10, length 7, protein 3 gives (10*23+7)*31+3 = 7350.
            return ((offset * 23 + Length) * 31 + proteinIndex);
        }
        public override bool Equals(object obj)
        {
            DigestPeptide casted = obj as DigestPeptide;
            // sequenceHash is left out to stay consistent with GetHashCode.
            return casted != null && proteinIndex == casted.proteinIndex && offset == casted.offset && length == casted.length;
        }

        public byte[] ToByte()
        {
            byte[] result;

            MemoryStream mstream = new MemoryStream();
            // This write order must match the read order in the byte-array constructor.
            BinaryConverter.write(mstream, BinaryConverter.toByte(proteinIndex));
            BinaryConverter.write(mstream, BinaryConverter.toByte(offset));
            BinaryConverter.write(mstream, BinaryConverter.toByte(length));
            BinaryConverter.write(mstream, BinaryConverter.toByte(sequenceHash));
            result = mstream.ToArray();
            mstream.Close();
            return result;
        }
        public DigestPeptide(byte[] fromBytes)
        {
            MemoryStream mstream = new MemoryStream(fromBytes);
            // Reads back in the same order ToByte writes: protein index, offset, length, hash.
            int readproteinIndex = BinaryConverter.readInt(mstream);
            ushort readoffset = BinaryConverter.readUShort(mstream);
            ushort readlength = BinaryConverter.readUShort(mstream);
            long readsequenceHash = BinaryConverter.readLong(mstream);
            this.proteinIndex = readproteinIndex;
            this.offset = readoffset;
            this.length = readlength;
            this.sequenceHash = readsequenceHash;
        }


        #endregion Constructor


        public override string ToString()
        {
            // Example: protein 3, offset 10, length 7 gives "3_10_7"; the sequence hash is not
            // shown.
            return proteinIndex + "_" + offset + "_" + length;
        }

    }
}
