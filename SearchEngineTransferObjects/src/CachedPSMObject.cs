/*
 * Holds one scored peptide-spectrum match in a compact form that can be written to bytes and
 * rebuilt from them. The first constructor copies fields from a PSMObject and takes a new ID from
 * a counter shared by every instance. toByteArray writes the fields in a fixed order, and the
 * stream constructor reads them back in that same order. The stream constructor can keep only the
 * ID, score and decoy flag, leaving the other fields at their declared defaults. Instances sort by
 * ID.
 */
using System.Collections.Generic;
using System.IO;

using CachingFramework;

namespace SearchEngine_TransferObjects
{
    public class CachedPSMObject : System.IComparable
    {
        /// <summary>
        /// Guards id_count so that constructors running on different threads never receive the same
        /// ID.
        /// </summary>
        private static readonly object IDLOCK=new object();
        private static long id_count=0;

        private long id;
        private bool isDecoy; 
        private double score=double.MinValue;
        
        private double fdr=double.MinValue;

        /// <summary>
        /// runIndex, scanIndex and the two counts below keep these sentinel values when the stream
        /// constructor loads only the short form.
        /// </summary>
        private byte runIndex=255;
        private int scanIndex= int.MinValue;
        private byte channel;

        private string mid;
        private List<SlimFragmentIon> matchedIons;

        private int nrOfVariableModifications = int.MinValue;
        private int peptLength = int.MinValue;

        public CachedPSMObject(PSMObject psm, bool isDecoy, byte runIndex)
        {
            score = psm.score;
            this.isDecoy = isDecoy;
            fdr = double.MinValue;
            this.runIndex = runIndex;
            scanIndex = psm.scanIndex;
            channel = psm.peptide.channel;
            mid = psm.peptide.MID;
            nrOfVariableModifications = psm.nrOfVariableModifications;
            peptLength = psm.peptideLength;
            // The object keeps the list it is given rather than building a copy.
            matchedIons = psm.matchedIons;
            lock (IDLOCK)
            {
                // Post-increment hands out IDs 0, 1, 2, ... in construction order, so CompareTo
                // sorts these objects by creation order.
                this.id = id_count++;
            }
        }


        public CachedPSMObject(MemoryStream stream, bool loadFullPSMObject)
        {
            long ID = BinaryConverter.readLong(stream);
            double SCORE = BinaryConverter.readDouble(stream);
            bool IS_DECOY = BinaryConverter.readBool(stream);
            double FDR = BinaryConverter.readDouble(stream);
            byte RUN_INDEX = BinaryConverter.readByte(stream);
            int SCAN_INDEX = BinaryConverter.readInt(stream);
            byte CHANNEL = BinaryConverter.readByte(stream);

            int midLength = BinaryConverter.readInt(stream);
            // mid is stored as its character count followed by its text at two bytes per
            // character, so a 7-character MID takes up 14 bytes here.
            string MID = BinaryConverter.readString(stream, midLength * 2);

            int ionsCount = BinaryConverter.readInt(stream);
            List<SlimFragmentIon> MATCHED_ION = new List<SlimFragmentIon>();
            for (int i = 0; i < ionsCount; i++)
                MATCHED_ION.Add(new SlimFragmentIon(stream));
            int NR_OF_VARIABLE_MODIFICATIONS = BinaryConverter.readInt(stream);
            int PEPT_LENGTH = BinaryConverter.readInt(stream);

            // Every field has been read by this point whichever branch runs, so the stream is left
            // just past this record in both cases.
            if (loadFullPSMObject)
            {
                id = ID;
                score = SCORE;
                isDecoy = IS_DECOY;
                fdr = FDR;
                runIndex = RUN_INDEX;
                scanIndex = SCAN_INDEX;
                channel = CHANNEL;
                mid = MID;
                matchedIons = MATCHED_ION;
                nrOfVariableModifications = NR_OF_VARIABLE_MODIFICATIONS;
                peptLength = PEPT_LENGTH;
            }
            else
            {
                // In the short form, fdr, runIndex, scanIndex, mid, matchedIons and the two counts
                // stay at their field defaults, so mid and matchedIons are null.
                id = ID;
                score = SCORE;
                isDecoy = IS_DECOY;
            }
        }

        public byte[] toByteArray()
        {
            // Write order must match the stream constructor field for field.
            List<byte> result = new List<byte>();

            result.AddRange(BinaryConverter.toByte(id));
            result.AddRange(BinaryConverter.toByte(score));
            result.AddRange(BinaryConverter.toByte(isDecoy));
            result.AddRange(BinaryConverter.toByte(fdr));
            result.AddRange(BinaryConverter.toByte(runIndex));
            result.AddRange(BinaryConverter.toByte(scanIndex));
            result.AddRange(BinaryConverter.toByte(channel));
            result.AddRange(BinaryConverter.toByte(mid.Length));
            result.AddRange(BinaryConverter.toByte(mid));

            // The ion count comes before the ions so the reader knows how many SlimFragmentIon
            // records to parse.
            result.AddRange(BinaryConverter.toByte(matchedIons.Count));
            foreach (SlimFragmentIon ion in matchedIons)
            {
                result.AddRange(ion.ToByteArray());
            }
            result.AddRange(BinaryConverter.toByte(nrOfVariableModifications));
            result.AddRange(BinaryConverter.toByte(peptLength));
            return result.ToArray();
        }



        /// <summary>
        /// This PSM came from a decoy sequence
        /// </summary>
        public bool IsDecoy { get { return isDecoy; } }

        public double Score { get { return score; } }

        /// <summary>
        /// False Discovery Rate for this PSM
        /// </summary>
        public double FDR { get { return fdr; } set { fdr = value; } }


        /// <summary>
        /// The ID ( and also Index of the objects in the experiment.runParams) of the run
        /// </summary>
        public byte runID { get { return runIndex; } }

        public byte Channel { get { return channel; } }

        public int ScanIndex { get { return scanIndex; } }

        public List<SlimFragmentIon> MatchedIons { get { return matchedIons; } }

        public string MID { get { return mid; } }

        public long ID { get { return id; } }

        public int NrOfVariableModifications { get { return nrOfVariableModifications; } }

        public int PeptideLength { get { return peptLength; } }

        public override string ToString()
        {
            return "Scan: "+ scanIndex + "; peptide: " + mid + "; score: " + score + "; FDR: " + fdr;
        }


        public int CompareTo(object obj)
        {
            // Another CachedPSMObject is ordered by ID; any other object, including null, compares
            // as equal (0).
            return (obj is CachedPSMObject) ? this.ID.CompareTo(((CachedPSMObject)obj).ID) : 0;
        }
    }
}
