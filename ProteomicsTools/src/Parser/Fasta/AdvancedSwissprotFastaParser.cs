using System.Collections.Generic;

namespace ProteomicsTools.Parser.Fasta
{
    /// <summary>
    /// Reads a FASTA file into its distinct sequences, each with the identifiers of its entries and
    /// what kind of identifier each is (PROTEIN_ID, FASTA_ID, ENTRY_NAME_SPROT, GENENAME,
    /// FASTA_HEADER). Entries with the same sequence share one key.
    /// </summary>
    public class AdvancedSwissprotFastaParser
    {
        public const string PROTEIN_ID = "PROTEIN_ID";
        public const string FASTA_ID = "FASTA_ID";
        public const string ENTRY_NAME_SPROT = "ENTRY_NAME_SPROT";
        public const string GENENAME = "GENENAME";
        public const string FASTA_HEADER = "FASTA_HEADER";

        private Dictionary<string, string> fastaId2Desc = new Dictionary<string, string>();

        /// <summary>
        /// The description of every entry by its FASTA id and by its protein id, for the file read
        /// last. Each read makes a new dictionary.
        /// </summary>
        public Dictionary<string, string> FastaId2Desc
        {
            get { return fastaId2Desc; }
        }

        /// <summary>
        /// Sequence to (identifier to its kinds).
        /// </summary>
        public Dictionary<string, Dictionary<string, HashSet<string>>> getAnnotatedSequences(string path)
        {
            fastaId2Desc = new Dictionary<string, string>();
            Dictionary<string, Dictionary<string, HashSet<string>>> sequences = new Dictionary<string, Dictionary<string, HashSet<string>>>();
            foreach (KeyValuePair<string, string> entry in FastaParser.readEntries(path))
            {
                Dictionary<string, HashSet<string>> ids;
                if (!sequences.TryGetValue(entry.Value, out ids))
                {
                    ids = new Dictionary<string, HashSet<string>>();
                    sequences[entry.Value] = ids;
                }
                annotate(entry.Key, ids);
            }
            return sequences;
        }

        /// <summary>
        /// Adds the identifiers of one header.
        /// </summary>
        protected virtual void annotate(string header, Dictionary<string, HashSet<string>> ids)
        {
            string fastaId = FastaParser.getFastaId(header);
            string accession = FastaParser.getAccession(header);
            string description = FastaParser.getDescription(header);
            addId(ids, fastaId, FASTA_ID);
            addId(ids, accession, PROTEIN_ID);
            addId(ids, FastaParser.getEntryName(header), ENTRY_NAME_SPROT);
            addId(ids, FastaParser.getGeneName(header), GENENAME);
            addId(ids, header, FASTA_HEADER);
            fastaId2Desc[fastaId] = description;
            fastaId2Desc[accession] = description;
        }

        protected static void addId(Dictionary<string, HashSet<string>> ids, string id, string kind)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            HashSet<string> kinds;
            if (!ids.TryGetValue(id, out kinds))
            {
                kinds = new HashSet<string>();
                ids[id] = kinds;
            }
            kinds.Add(kind);
        }

        /// <summary>
        /// Drops the descriptions of the file read last.
        /// </summary>
        public void clear()
        {
            fastaId2Desc = new Dictionary<string, string>();
        }
    }
}
