/*
 * Represents a digested peptide together with its per-modification byte counts, mass and channel,
 * and serialises it to a compact byte layout. Equality combines a hash check with a field-by-field
 * comparison. Ordering uses mass first, then the peptide's protein index and offset. ToByte and
 * the byte-array constructor share one field order, so a change to one must be matched in the
 * other.
 */
using ProteomicsTools.TransferObjects.Digest;
using System;
using System.IO;
using System.Linq;
using CachingFramework;
using System.Collections.Generic;

namespace SearchEngine_TransferObjects
{   
    public class ModifiedPeptide : IIMPG, IBasePeptide, IComparable
    {
        private DigestPeptide unmodPept;
        public byte[] nrOfVariableModifications;
        public byte channel;

        //for speclibsearch: string change to list<peptideindex>
        private List<IPeptide> singleModifiedPeptidesList;

        public ModifiedPeptide(DigestPeptide unmodifiedPeptide, byte[] nrOfVariableModifications, float mass, byte channel)
        {
            // Assigns through the unmodifiedPeptide property, which stores into unmodPept;
            // singleModifiedPeptidesList is left null here.
            this.unmodifiedPeptide = unmodifiedPeptide;
            this.nrOfVariableModifications = nrOfVariableModifications;
            this.mass = mass;
            this.channel = channel;
        }

        #region IBasePeptide Members
        public float mass { get; set; }

        public List<IPeptide> SingleModifiedPeptidesList
        {
            get
            {
                // Returns a new list on each call, so changes to the result do not alter the
                // stored list.
                return this.singleModifiedPeptidesList.Cast<IPeptide>().ToList();
            }
            set
            {
                // Setting null empties the previous list in place before dropping it, so any other
                // holder of that same list sees it cleared.
                if (value == null && this.singleModifiedPeptidesList != null)
                    this.singleModifiedPeptidesList.Clear();
                this.singleModifiedPeptidesList = value;
            }
        }

        public DigestPeptide unmodifiedPeptide
        {
            get { return this.unmodPept; }
            set { this.unmodPept = value; }
        }

        #endregion

        #region Operator

        public override bool Equals(object y)
        {
            if (y == null) return false;
            ModifiedPeptide p = y as ModifiedPeptide;
            if (p == null) return false;
            // Return true if the fields match:
            if (ReferenceEquals(this, p)) return true;
            if (ReferenceEquals(this, null) || ReferenceEquals(p, null)) return false;
            // The cheap hash comparison runs first; mass counts as equal within 0.001, and the
            // modification bytes must match element by element.
            return (GetHashCode() == p.GetHashCode())
                         && this.unmodifiedPeptide.Equals(p.unmodifiedPeptide)
                         && this.channel == p.channel
                         && Math.Abs(this.mass - p.mass) < 0.001
                         && this.nrOfVariableModifications.SequenceEqual(p.nrOfVariableModifications);
        }

        public override int GetHashCode()
        {
            if (this == null) return 0;
            // Mass is truncated to an int: with a peptide hash of 100, mass 1000.6 and channel 2,
            // the result is (100 + 7000) * 23 + 2 = 163302.
            int hash = this.unmodPept.GetHashCode() + 7 * (int)this.mass;
            return hash*23 + this.channel;
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;

            ModifiedPeptide y = obj as ModifiedPeptide;
            if (y != null)
            {
                // Channel and modifications are not compared, so CompareTo can return 0 for
                // peptides that Equals reports as different.
                int ret = this.mass.CompareTo(y.mass);
                if (ret == 0)
                    ret = this.unmodifiedPeptide.ProteinIndex.CompareTo(y.unmodifiedPeptide.ProteinIndex);
                if (ret == 0)
                    ret = this.unmodifiedPeptide.Offset.CompareTo(y.unmodifiedPeptide.Offset);
                return ret;
            }
            else
                throw new ArgumentException("Object is not a modified peptide");
        }

        #endregion

        #region Addendum: to/from byte

        public byte[] ToByte()
        {
            MemoryStream stream = new MemoryStream();
            BinaryConverter.write(stream, this.unmodifiedPeptide.ToByte());
            // The count is stored in one byte, so the layout only round-trips arrays of up to 255
            // entries.
            BinaryConverter.write(stream, BinaryConverter.toByte((byte)this.nrOfVariableModifications.Length));
            BinaryConverter.write(stream, this.nrOfVariableModifications);
            BinaryConverter.write(stream, BinaryConverter.toByte(this.mass));
            BinaryConverter.write(stream, BinaryConverter.toByte(this.channel));

            byte[] result = stream.ToArray();
            stream.Close();
            return result;
        }

        public ModifiedPeptide(byte[] fromBytes)
        {
            MemoryStream stream = new MemoryStream(fromBytes);
            // The peptide is read as a fixed 16-byte block, so DigestPeptide.ToByte must produce
            // exactly 16 bytes for this to line up with ToByte.
            int bytelength = 16;
            byte[] b = new byte[bytelength];
            b = BinaryConverter.read(stream, ref b, bytelength);
            DigestPeptide unmodifiedPeptide = new DigestPeptide(b);
            byte nrOfVariableModifications_length = BinaryConverter.readByte(stream);
            b = new byte[nrOfVariableModifications_length];
            b = BinaryConverter.read(stream, ref b, nrOfVariableModifications_length);
            float mass = BinaryConverter.readFloat(stream);
            byte channel = BinaryConverter.readByte(stream);

            this.unmodifiedPeptide = unmodifiedPeptide;
            this.nrOfVariableModifications = b;
            this.mass = mass;
            this.channel = channel;
        }

        #endregion
    }
}
