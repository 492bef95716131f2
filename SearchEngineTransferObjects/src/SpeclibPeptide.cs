/*
 * Holds a peptide record: cmid, mid and pmid identifiers, protein group, stripped sequence,
 * modification count, float mass, channel byte and target/decoy flag, exposed through the IIMPG,
 * IPeptide and IBasePeptide interfaces. Constructors intern most strings, so many records with
 * equal identifiers share one string instance. A record is made from an m/z and charge, from a
 * mass, by copying another record, or from a MemoryStream written by ToByte; the stream
 * constructor must mirror ToByte's write order field for field. Hashing combines cmid, the
 * truncated mass and channel, and an optional list of single-modified variants and an ion list can
 * be attached afterwards.
 */
using CachingFramework;
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.Digest;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SearchEngine_TransferObjects
{
    public class SpeclibPeptide : IIMPG, IPeptide, IBasePeptide
    {
        private string cmid;
        private string pg;
        private bool isDecoy;
        private string strippedSequence;
        private string mid;
        private string pmid;
        private UInt16 mod;
        /// <summary>
        /// Set only through IonList; ToByte does not write it and the copy constructor does not
        /// carry it over.
        /// </summary>
        List<FragmentIon> ionList;

        /// <summary>
        /// With m/z
        /// </summary>
        public SpeclibPeptide(string cmid, UInt16 charge, double mz, string pg, string mid, string pmid, string strippedSequence, UInt16 mod)
        {
            // Interning lets equal identifiers share one string; string.Intern throws
            // ArgumentNullException for a null argument, so none of these strings may be null.
            this.cmid = string.Intern(cmid);
            // The mass is derived from m/z and charge by MSUtil.getMass and narrowed to float, so
            // precision beyond float is dropped.
            this.mass = (float)MSUtil.getMass(mz, charge);
            this.pg = string.Intern(pg);
            this.mid = string.Intern(mid);
            this.pmid = string.Intern(pmid);
            this.strippedSequence = string.Intern(strippedSequence);
            this.mod = mod;
            // Records built from m/z are marked as targets, while the mass-based constructor below
            // marks its records as decoys.
            this.isDecoy = false;
        }

        /// <summary>
        /// With Mass
        /// </summary>
        public SpeclibPeptide(string cmid, byte channel, float mass, string pg, string strippedSequence, UInt16 nrOfModifications, string mid, string pmid)
        {
            this.cmid = string.Intern(cmid);
            // Only this constructor, the copy constructor and the stream constructor set channel;
            // the m/z constructor leaves it at the byte default of 0.
            this.channel = channel;
            this.mass = mass;
            this.pg = string.Intern(pg);
            this.mid = string.Intern(mid);
            this.pmid = string.Intern(pmid);
            this.strippedSequence = string.Intern(strippedSequence);
            this.mod = nrOfModifications;
            this.isDecoy = true;
        }

        public SpeclibPeptide(SpeclibPeptide pept)
        {
            // Copies scalar fields and strings; the copy's IonList and SingleModifiedPeptidesList
            // stay unset.
            this.cmid = string.Intern(pept.CMID);
            this.channel = pept.channel;
            this.mass = pept.mass;
            this.pg = string.Intern(pept.ProteinGroup);
            this.mid = string.Intern(pept.mid);
            this.pmid = string.Intern(pept.pmid);
            this.isDecoy = pept.IsDecoy;
            this.strippedSequence = string.Intern(pept.strippedSequence);
            this.mod = pept.mod;
        }

        public string CMID
        {
            get
            {
                return this.cmid;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public string ProteinGroup
        {
            get
            {
                return pg;
            }

            set
            {
                this.pg = value;
            }
        }

        public float mass
        {
            get;
            set;
        }

        public bool IsDecoy
        {
            get
            {
                return isDecoy;
            }

            set
            {
                isDecoy = value;
            }
        }

        public List<IPeptide> SingleModifiedPeptidesList
        {
            get
            {
                // Builds a new list on each call, so adding to or removing from the returned list
                // does not change the stored one, though the peptide objects inside are shared.
                if (singleModifiedPeptidesList == null)
                    return null;
                return singleModifiedPeptidesList.Cast<IPeptide>().ToList();
            }

            set
            {
                if (value == null)
                    singleModifiedPeptidesList = null;
                else
                    singleModifiedPeptidesList = value.Cast<SpeclibPeptide>().ToList();
            }
        }

        public DigestPeptide unmodifiedPeptide
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public string StrippedSequence
        {
            get
            {
                return strippedSequence;
            }

            set
            {
                // Interned like the constructor values; a null value makes string.Intern throw.
                strippedSequence = string.Intern(value);
            }
        }

        public UInt16 NrOfMod
        {
            get
            {
                return mod;
            }

            set
            {
                mod = value;
            }
        }

        public List<FragmentIon> IonList
        {
            get
            {
                return ionList;
            }

            set
            {
                ionList = value;
            }
        }

        public byte channel
        {
            get;
            set;
        }

        public string PMID
        {
            get
            {
                return pmid;
            }

            set
            {
                pmid = value;
            }
        }

        public string MID
        {
            get
            {
                return mid;
            }

            set
            {
                mid = value;
            }
        }

        List<SpeclibPeptide> singleModifiedPeptidesList = null;

        public override string ToString()
        {
            return cmid + " [" + pg + "]; mass: " + mass + "; " + (isDecoy ? "DECOY" : "TARGET");
        }


        public IPeptide Copy()
        {
            return new SpeclibPeptide(this);
        }


        public int peptideLength()
        {
            return strippedSequence.Length;
        }

        public int nrOfVariableModifications()
        {
            return mod;
        }

        public override int GetHashCode()
        {
            if (ReferenceEquals(this, null))
            {
                return 0;
            }
            // Mass is truncated to int before mixing: a cmid hash of 100, mass 500.7 and channel 1
            // give (100 + 7 * 500) * 23 + 1 = 82801.
            return (cmid.GetHashCode() + 7 * (int)mass) * 23 + channel;
        }


        /// <summary>
        /// Layout: for cmid, mid, pmid, stripped sequence and protein group in that order, an int
        /// character count then the string; after them bool decoy flag, byte channel, float mass
        /// and UInt16 modification count.
        /// </summary>
        public Byte[] ToByte()
        {
            List<Byte> result = new List<Byte>();
            result.AddRange(BinaryConverter.toByte(cmid.Length));
            result.AddRange(BinaryConverter.toByte(cmid));
            result.AddRange(BinaryConverter.toByte(mid.Length));
            result.AddRange(BinaryConverter.toByte(mid));
            result.AddRange(BinaryConverter.toByte(pmid.Length));
            result.AddRange(BinaryConverter.toByte(pmid));
            result.AddRange(BinaryConverter.toByte(strippedSequence.Length));
            result.AddRange(BinaryConverter.toByte(strippedSequence));
            result.AddRange(BinaryConverter.toByte(pg.Length));
            result.AddRange(BinaryConverter.toByte(pg));
            result.AddRange(BinaryConverter.toByte(isDecoy));
            result.AddRange(BinaryConverter.toByte(this.channel));
            result.AddRange(BinaryConverter.toByte(this.mass));
            result.AddRange(BinaryConverter.toByte(this.mod));
            return result.ToArray();
        }

        /// <summary>
        /// Reads in ToByte's exact order; any change to one side must be made on the other as well.
        /// </summary>
        public SpeclibPeptide(MemoryStream stream)
        {
            int cmidLenght = BinaryConverter.readInt(stream);
            // readString gets twice the stored character count, the length value that ToByte wrote
            // before each string.
            string cmid = BinaryConverter.readString(stream, cmidLenght * 2);
            int midLength = BinaryConverter.readInt(stream);
            string mid = BinaryConverter.readString(stream, midLength * 2);
            int pmidLength = BinaryConverter.readInt(stream);
            string pmid = BinaryConverter.readString(stream, pmidLength * 2);
            int strippedSequenceLenght = BinaryConverter.readInt(stream);
            string strippedSequence = BinaryConverter.readString(stream, strippedSequenceLenght * 2);
            int pgLength = BinaryConverter.readInt(stream);
            string pg = BinaryConverter.readString(stream, pgLength * 2);
            bool isDecoy = BinaryConverter.readBool(stream);
            byte channel = BinaryConverter.readByte(stream);
            float mass = BinaryConverter.readFloat(stream);
            UInt16 mod = BinaryConverter.readUShort(stream);
            // cmid, strippedSequence and pg are interned here, while mid and pmid are kept as
            // read.
            this.cmid = string.Intern(cmid);
            this.mid = mid;
            this.pmid = pmid;
            this.strippedSequence = string.Intern(strippedSequence);
            this.pg = string.Intern(pg);
            this.isDecoy = isDecoy;
            this.channel = channel;
            this.mass = mass;
            this.mod = mod;
        }
    }
}
