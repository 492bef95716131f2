using System.Collections.Generic;
using System.Text;

namespace ProteomicsTools.Molecule
{
    /// <summary>
    /// A protein with the identifiers and descriptions gathered from a search result or a FASTA
    /// header.
    /// </summary>
    public class Protein
    {
        /// <summary>
        /// Whether and how a protein is a decoy. noDecoy and NOT_DECOY are the same value.
        /// </summary>
        public enum EDecoyTypes
        {
            NA = 0,
            noDecoy = 1,
            NOT_DECOY = noDecoy
        }

        public Protein(string accessionId, string proteinDesc, string proteinSeq, bool decoy, EDecoyTypes decoyType)
        {
            AccessionId = accessionId;
            ProteinDesc = proteinDesc;
            ProteinSeq = proteinSeq;
            Decoy = decoy;
            DecoyType = decoyType;
        }

        public Protein(string accessionId, string uniprotId, string geneName, string proteinDesc, string proteinSeq, string fastaHeader)
        {
            AccessionId = accessionId;
            UniprotId = uniprotId;
            GeneName = geneName;
            ProteinDesc = proteinDesc;
            ProteinSeq = proteinSeq;
            FastaHeader = fastaHeader;
            DecoyType = EDecoyTypes.NA;
        }

        public string AccessionId { get; set; }

        public string UniprotId { get; set; }

        public string GeneName { get; set; }

        public string ProteinName { get; set; }

        public string ProteinDesc { get; set; }

        public string ProteinSeq { get; set; }

        public string Organism { get; set; }

        public string InferenceId { get; set; }

        public string FastaHeader { get; set; }

        public bool Decoy { get; set; }

        public EDecoyTypes DecoyType { get; set; }

        /// <summary>
        /// The first word of the FASTA header without the leading '>', e.g. "sp|P02768|ALBU_HUMAN";
        /// the accession when there is no header.
        /// </summary>
        public string FastaId
        {
            get
            {
                if (string.IsNullOrEmpty(FastaHeader))
                {
                    return AccessionId;
                }
                string header = FastaHeader.TrimStart('>');
                int end = header.IndexOfAny(new char[] { ' ', '\t' });
                return end < 0 ? header : header.Substring(0, end);
            }
        }

        /// <summary>
        /// The 1-based places in this protein of the peptide's modified residues, joined by ','.
        /// modPositions are 1-based places in the peptide. Empty when the peptide is not found.
        /// </summary>
        public string getModificationPosition(string strippedSequence, List<int> modPositions)
        {
            if (string.IsNullOrEmpty(ProteinSeq) || string.IsNullOrEmpty(strippedSequence) || modPositions == null)
            {
                return "";
            }
            int start = ProteinSeq.IndexOf(strippedSequence);
            if (start < 0)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            foreach (int pos in modPositions)
            {
                if (sb.Length > 0)
                {
                    sb.Append(',');
                }
                sb.Append(start + pos);
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            return AccessionId;
        }
    }
}
