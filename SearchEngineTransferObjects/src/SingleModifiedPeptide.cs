/*
 * Represents one concrete modified form of a digested peptide. It keeps the unmodified peptide,
 * mass, label channel and a byte matrix of modification indices. The main constructor renders that
 * matrix into two identifiers, using the modification settings whose arrays the matrix entries
 * index. CMID puts the combined chemical formula in brackets after each modified site. MID puts
 * the comma-joined modification titles there. The byte-array constructor and ToByte form a binary
 * round trip that carries only the peptide, mass, channel and matrix. Copy goes through the copy
 * constructor, which deep-copies the matrix and the unmodified peptide.
 */
using CachingFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using ProteomicsTools.Molecule;

namespace SearchEngine_TransferObjects
{
    public class SingleModifiedPeptide : IPeptide, IBasePeptide
    {
        DigestPeptide unmodPept;
        byte chnl;
        string cmid;
        string mid;
        PeptideStringSequence strippedSeq;
        /// <summary>
        /// float.MinValue marks the mass as not yet assigned until a constructor sets it.
        /// </summary>
        float mss = float.MinValue;

        //per fixed modification, per label, per variable modification, per amino acid
        byte[,] modifications;

        /// <summary>
        /// Stays null until a caller assigns IonList. Neither the copy constructor nor ToByte
        /// carries it over.
        /// </summary>
        List<FragmentIon> ionList = null;

        /// <summary>
        /// Channel is assigned before toCMIDandMID runs, because label lookups use it to pick the
        /// row of Labels. Matrix layout as read here: row 0 fixed, row 1 label, row 2 variable.
        /// Column 0 is the N-terminus, column i+1 is residue i, and the last column is the
        /// C-terminus. byte.MaxValue means no modification at that site. The matrix is stored by
        /// reference.
        /// </summary>
        public SingleModifiedPeptide(ModifiedPeptide modifiedPeptide, byte[,] modifications, SearchEngineModificationSettings modificationSettings, PeptideStringSequence peptSeq)
        {
            unmodifiedPeptide = modifiedPeptide.unmodifiedPeptide;
            mass = modifiedPeptide.mass;
            channel = modifiedPeptide.channel;
            this.modifications = modifications;
            string[] pair = toCMIDandMID(modificationSettings, peptSeq);
            CMID = pair[0];
            mid = pair[1];
            strippedSeq = peptSeq;
        }

        public List<FragmentIon> IonList
        {
            get { return ionList; }
            set { ionList = value; }
        }
        public byte channel
        {
            get { return chnl; }
            set { chnl = value; }
        }

        /// <summary>
        /// Deep-copies the matrix element by element and builds a new DigestPeptide, so edits to
        /// the copy's matrix do not reach the source. The stripped sequence object is shared, and
        /// IonList starts as null.
        /// </summary>
        public SingleModifiedPeptide(SingleModifiedPeptide singleModPept)
        {
            unmodifiedPeptide = new DigestPeptide(singleModPept.unmodifiedPeptide);
            mass = singleModPept.mass;
            channel = singleModPept.channel;
            mid = (string)singleModPept.MID.Clone();
            CMID = (string)singleModPept.CMID.Clone();
            strippedSeq = singleModPept.strippedSeq;

            modifications = new byte[singleModPept.modifications.GetLength(0), singleModPept.modifications.GetLength(1)];
            for (int i = 0; i < modifications.GetLength(0); i++)
                for (int j = 0; j < modifications.GetLength(1); j++)
                    modifications[i, j] = singleModPept.modifications[i, j];
        }

        /// <summary>
        /// Reads fields in exactly the order ToByte writes them: the peptide block, float mass,
        /// channel byte, the two matrix dimensions as bytes, then the entries row by row. The
        /// peptide block is read as a fixed 16 bytes, so it matches only a DigestPeptide
        /// serialisation of that length.
        /// </summary>
        public SingleModifiedPeptide(byte[] fromBytes)
        {
            MemoryStream stream = new MemoryStream(fromBytes);
            int arrSize = 16;
            byte[] db = new byte[arrSize];
            db = BinaryConverter.read(stream, ref db, arrSize);
            DigestPeptide unmodPept = new DigestPeptide(db);
            float mass = BinaryConverter.readFloat(stream);
            byte channel = BinaryConverter.readByte(stream);
            byte x = BinaryConverter.readByte(stream);
            byte y = BinaryConverter.readByte(stream);
            // The dimensions come from the stream. For a 3-residue peptide x is 3 and y is 5, so
            // 15 entry bytes follow.
            byte[,] modifications = new byte[x, y];
            for (int i = 0; i < x; i++)
                for (int j = 0; j < y; j++)
                    modifications[i, j] = BinaryConverter.readByte(stream);

            // The locals above shadow the fields and are copied in here. CMID, MID and the
            // stripped sequence are not set on this path.
            this.unmodifiedPeptide = unmodPept;
            this.mass = mass;
            this.channel = channel;
            this.modifications = modifications;
        }

        /// <summary>
        /// Each matrix dimension is written as a single byte, so the round trip holds only while
        /// both dimensions are at most 255.
        /// </summary>
        public byte[] ToByte()
        {
            MemoryStream stream = new MemoryStream();
            BinaryConverter.write(stream, unmodifiedPeptide.ToByte());
            BinaryConverter.write(stream, BinaryConverter.toByte(mass));
            BinaryConverter.write(stream, BinaryConverter.toByte(channel));
            BinaryConverter.write(stream, BinaryConverter.toByte((byte)modifications.GetLength(0)));
            BinaryConverter.write(stream, BinaryConverter.toByte((byte)modifications.GetLength(1)));
            
            for (int i = 0; i < modifications.GetLength(0); i++)
                for (int j = 0; j < modifications.GetLength(1); j++)
                    BinaryConverter.write(stream, BinaryConverter.toByte(modifications[i, j]));
            byte[] ret = stream.ToArray();
            stream.Close();
            return ret;
        }

        /// <summary>
        /// Builds CMID and MID in one pass: the N-terminal part, one part per residue in order,
        /// then the C-terminal part. Example: for "PEK" with only a variable modification titled
        /// "Ox" on E, MID is "_PE[Ox]K_". CMID has the same shape, with the formula string inside
        /// the bracket.
        /// </summary>
        private string[] toCMIDandMID(SearchEngineModificationSettings modificationSettings, PeptideStringSequence peptSeq)
        {
            StringBuilder cmsb = new StringBuilder();
            StringBuilder msb = new StringBuilder();

            string[] pair = getPartOfTerm(modificationSettings, true);
            cmsb.Append(pair[0]);
            msb.Append(pair[1]);

            for (int i = 0; i < peptSeq.Length; i++)
            {
                pair = getPartOfAA(modificationSettings, peptSeq, i);
                cmsb.Append(pair[0]);
                msb.Append(pair[1]);
            }

            pair = getPartOfTerm(modificationSettings, false);
            cmsb.Append(pair[0]);
            msb.Append(pair[1]);
            return new string[] { cmsb.ToString(), msb.ToString() };
        }

        /// <summary>
        /// Builds two formula-based strings from the helpers that take a flag. The first includes
        /// label formulas, and the second leaves the label row out.
        /// </summary>
        private string[] toCMIDandPICMID(SearchEngineModificationSettings modificationSettings, PeptideStringSequence peptSeq)
        {
            StringBuilder cmsb = new StringBuilder();
            StringBuilder msb = new StringBuilder();

            cmsb.Append(getPartOfTerm(modificationSettings, true, true));
            msb.Append(getPartOfTerm(modificationSettings, true, false));

            for (int i = 0; i < peptSeq.Length; i++)
            {
                cmsb.Append(getPartOfAA(modificationSettings, peptSeq, i, true));
                msb.Append(getPartOfAA(modificationSettings, peptSeq, i, false));
            }

            cmsb.Append(getPartOfTerm(modificationSettings, false, true));
            msb.Append(getPartOfTerm(modificationSettings, false, false));
            return new string[] { cmsb.ToString(), msb.ToString() };
        }

        /// <summary>
        /// Uses column 0 for the N-terminus and the last column for the C-terminus. Formulas of all
        /// present modifications are summed into one bracket, and titles are joined in the order
        /// fixed, label, variable. Example: a fixed "A" and a variable "B" on the N-terminus give
        /// "_[A,B]" for MID. With nothing present, both parts are just "_".
        /// </summary>
        private string[] getPartOfTerm(SearchEngineModificationSettings modificationSettings, bool nterm)
        {
            string cmstr = "_";
            string mstr = "_";
            bool found = false;
            ChemicalFormula form = new ChemicalFormula();
            List<string> titleList = new List<string>(3);
            int termPos = 0;
            if (!nterm)
                termPos = modifications.GetLength(1) - 1;

            // byte.MaxValue is the no-modification sentinel; any other value indexes the settings
            // array for that row.
            if (modifications[0, termPos] != byte.MaxValue)
            {
                ModificationObject mod = modificationSettings.FixedModifications[modifications[0, termPos]];
                form.add(mod.TotalChemicalFormula);
                titleList.Add(mod.Title);
                found = true;
            }
            if (modifications[1, termPos] != byte.MaxValue)
            {
                // The label index is looked up in the channel's row of Labels, so channel must be
                // a valid row whenever a label is present.
                ModificationObject mod = modificationSettings.Labels[channel][modifications[1, termPos]];
                form.add(mod.TotalChemicalFormula);
                titleList.Add(mod.Title);
                found = true;
            }
            if (modifications[2, termPos] != byte.MaxValue)
            {
                ModificationObject mod = modificationSettings.VariableModifications[modifications[2, termPos]];
                form.add(mod.TotalChemicalFormula);
                titleList.Add(mod.Title);
                found = true;
            }
            if (found)
            {
                cmstr += ("[" + form.CLPPIDString + "]");
                string s = string.Join(",", titleList);
                mstr += ("[" + s + "]");
            }
            return new string[] { cmstr, mstr };
        }

        /// <summary>
        /// Residue i lives in column i+1 because column 0 is reserved for the N-terminus. The
        /// residue letter is emitted even when it has no modification.
        /// </summary>
        private string[] getPartOfAA(SearchEngineModificationSettings modificationSettings, PeptideStringSequence peptSeq, int position)
        {
            string cms = peptSeq[position].ToString();
            string ms = peptSeq[position].ToString();
            bool found = false;
            ChemicalFormula form = new ChemicalFormula();
            List<string> titleList = new List<string>(3);
            if (modifications[0, position + 1] != byte.MaxValue)
            {
                ModificationObject mod = modificationSettings.FixedModifications[modifications[0, position + 1]];
                form.add(mod.TotalChemicalFormula);
                titleList.Add(mod.Title);
                found = true;
            }
            if (modifications[1, position + 1] != byte.MaxValue)
            {
                ModificationObject mod = modificationSettings.Labels[channel][modifications[1, position + 1]];
                form.add(mod.TotalChemicalFormula);
                titleList.Add(mod.Title);
                found = true;
            }
            if (modifications[2, position + 1] != byte.MaxValue)
            {
                ModificationObject mod = modificationSettings.VariableModifications[modifications[2, position + 1]];
                form.add(mod.TotalChemicalFormula);
                titleList.Add(mod.Title);
                found = true;
            }
            if (found)
            {
                string s = form.CLPPIDString;
                cms += ("[" + s + "]");
                s = string.Join(",", titleList);
                ms += ("[" + s + "]");
            }
            return new string[] { cms, ms };
        }

        /// <summary>
        /// Builds two title-based strings. The first includes label titles, and the second omits
        /// the label row.
        /// </summary>
        private string[] toMIDandPMID(SearchEngineModificationSettings modificationSettings, PeptideStringSequence peptSeq)
        {
            StringBuilder msb = new StringBuilder();
            StringBuilder pmsb = new StringBuilder();

            msb.Append(getPartOfTermForModTitle(modificationSettings, true, true));
            pmsb.Append(getPartOfTermForModTitle(modificationSettings, true, false));

            for (int i = 0; i < peptSeq.Length; i++)
            {
                msb.Append(getPartOfAAForModTitle(modificationSettings, peptSeq, i, true));
                pmsb.Append(getPartOfAAForModTitle(modificationSettings, peptSeq, i, false));
            }

            msb.Append(getPartOfTermForModTitle(modificationSettings, false, true));
            pmsb.Append(getPartOfTermForModTitle(modificationSettings, false, false));
            return new string[] { msb.ToString(), pmsb.ToString() };
        }

        /// <summary>
        /// With cmid false the label row is skipped, leaving only fixed and variable formulas. A
        /// bracket is appended only when the combined formula string is non-empty.
        /// </summary>
        private string getPartOfTerm(SearchEngineModificationSettings modificationSettings, bool nterm, bool cmid)
        {
            string str = "_";
            ChemicalFormula form = new ChemicalFormula();
            int termPos = 0;
            if (!nterm)
                termPos = modifications.GetLength(1) - 1;

            if (modifications[0, termPos] != byte.MaxValue)
            {
                form.add(modificationSettings.FixedModifications[modifications[0, termPos]].TotalChemicalFormula);
            }
            if (cmid && modifications[1, termPos] != byte.MaxValue)
            {
                form.add(modificationSettings.Labels[channel][modifications[1, termPos]].TotalChemicalFormula);
            }
            if (modifications[2, termPos] != byte.MaxValue)
            {
                form.add(modificationSettings.VariableModifications[modifications[2, termPos]].TotalChemicalFormula);
            }
            if (form.CLPPIDString != "")
            {
                str += ("[" + form.CLPPIDString + "]");
            }
            return str;
        }

        /// <summary>
        /// With mid false, label titles are skipped. A bracket is added only when at least one
        /// title was collected.
        /// </summary>
        private string getPartOfTermForModTitle(SearchEngineModificationSettings modificationSettings, bool nterm, bool mid)
        {
            string str = "_";
            List<string> titles = new List<string>();
            int termPos = 0;
            if (!nterm)
                termPos = modifications.GetLength(1) - 1;

            if (modifications[0, termPos] != byte.MaxValue)
            {
                titles.Add(modificationSettings.FixedModifications[modifications[0, termPos]].Title);
            }
            if (mid && modifications[1, termPos] != byte.MaxValue)
            {
                titles.Add(modificationSettings.Labels[channel][modifications[1, termPos]].Title);
            }
            if (modifications[2, termPos] != byte.MaxValue)
            {
                titles.Add(modificationSettings.VariableModifications[modifications[2, termPos]].Title);
            }
            if (titles.Count > 0)
            {
                string s = string.Join(",", titles);
                str += ("[" + s + "]");
            }
            return str;
        }

        /// <summary>
        /// Formula counterpart for a residue column. The residue letter always appears, followed by
        /// a bracket only when the summed formula string is non-null and non-empty.
        /// </summary>
        private string getPartOfAA(SearchEngineModificationSettings modificationSettings, PeptideStringSequence peptSeq, int position, bool cmid)
        {
            string str = peptSeq[position].ToString();
            ChemicalFormula form = new ChemicalFormula();
            if (modifications[0, position + 1] != byte.MaxValue)
            {
                form.add(modificationSettings.FixedModifications[modifications[0, position + 1]].TotalChemicalFormula);
            }
            if (cmid && modifications[1, position + 1] != byte.MaxValue)
            {
                form.add(modificationSettings.Labels[channel][modifications[1, position + 1]].TotalChemicalFormula);
            }
            if (modifications[2, position + 1] != byte.MaxValue)
            {
                form.add(modificationSettings.VariableModifications[modifications[2, position + 1]].TotalChemicalFormula);
            }
            string s = form.CLPPIDString;
            if (!String.IsNullOrEmpty(s))
            {
                str += ("[" + s + "]");
            }
            return str;
        }

        /// <summary>
        /// Title counterpart for a residue column, reading column position+1 like the other residue
        /// helpers.
        /// </summary>
        private string getPartOfAAForModTitle(SearchEngineModificationSettings modificationSettings, PeptideStringSequence peptSeq, int position, bool mid)
        {
            string str = peptSeq[position].ToString();
            List<string> titles = new List<string>();
            if (modifications[0, position + 1] != byte.MaxValue)
            {
                titles.Add(modificationSettings.FixedModifications[modifications[0, position + 1]].Title);
            }
            if (mid && modifications[1, position + 1] != byte.MaxValue)
            {
                titles.Add(modificationSettings.Labels[channel][modifications[1, position + 1]].Title);
            }
            if (modifications[2, position + 1] != byte.MaxValue)
            {
                titles.Add(modificationSettings.VariableModifications[modifications[2, position + 1]].Title);
            }
            if (titles.Count > 0)
            {
                string s = string.Join(",", titles);
                str += ("[" + s + "]");
            }
            return str;
        }

        public DigestPeptide unmodifiedPeptide
        {
            get { return unmodPept; }
            set { unmodPept = value; }
        }
        /// <summary>
        /// The sequence is fixed at construction; assigning it always throws.
        /// </summary>
        public string StrippedSequence
        {
            get { return strippedSeq.ToString(); } 
            set
            {
                throw new NotSupportedException();
            }
        }
        public float mass
        {
            get { return mss; }
            set { mss = value; }
        }
        
        public IPeptide Copy()
        {
            return new SingleModifiedPeptide(this);
        }

        public string CMID
        {
            get { return cmid; }
            set { cmid = value; }
        }
        public string MID
        {
            get { return mid; }
            set { mid = value; }
        }
        /// <summary>
        /// This type does not carry a PMID; both accessors throw.
        /// </summary>
        public string PMID
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns a fresh copy of the variable row, one entry per column with the termini
        /// included. Unmodified sites hold byte.MaxValue.
        /// </summary>
        public byte[] VariableModifications()
        {
            byte[] arr = new byte[modifications.GetLength(1)];
            for (int i = 0; i < arr.Length; i++)
                arr[i] = modifications[2, i];
            return arr;
        }

        public byte[] FixedModifications()
        {
            byte[] arr = new byte[modifications.GetLength(1)];
            for (int i = 0; i < arr.Length; i++)
                arr[i] = modifications[0, i];
            return arr;
        }

        /// <summary>
        /// Returns the internal matrix itself, not a copy. Writes through it change this peptide
        /// but not the CMID and MID already built from it.
        /// </summary>
        public byte[,] AllModifications()
        {
            return modifications;
        }

        public override string ToString()
        {
            return CMID + " [channel: " + channel + ", mass: " + mass + "]";
        }

        /// <summary>
        /// Rolling hash over CMID: h = h*11 + char, which wraps on overflow in the default
        /// unchecked context. Example: "_A_" gives 95, then 95*11+65 = 1110, then 1110*11+95 =
        /// 12305.
        /// </summary>
        public override int GetHashCode()
        {
            int h = 0;
            foreach (char ch in CMID)
                h = (h * 11) + ch;
            return h;
        }

        /// <summary>
        /// Counts the non-sentinel entries in the variable row, termini included. For example, the
        /// row [255,255,0,255,255] gives 1.
        /// </summary>
        public int nrOfVariableModifications()
        {
            int nr = 0;
            for (int i = 0; i < modifications.GetLength(1); i++)
                nr += (modifications[2, i] == byte.MaxValue) ? 0 : 1;
            return nr;
        }

        /// <summary>
        /// The length comes from the unmodified peptide, not from the matrix width, which also
        /// counts the two termini.
        /// </summary>
        public int peptideLength()
        {
            return unmodPept.Length;
        }
    }
}
