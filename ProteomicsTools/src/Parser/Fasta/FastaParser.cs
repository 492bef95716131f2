using System.Collections.Generic;
using System.Text.RegularExpressions;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects;

namespace ProteomicsTools.Parser.Fasta
{
    /// <summary>
    /// Reads a FASTA text file. Headers in UniProt form ("sp|P02768|ALBU_HUMAN Serum albumin
    /// OS=Homo sapiens GN=ALB") give accession, entry name, description, organism and gene; other
    /// headers give their first word as accession. A header starting with "INV_" marks a decoy.
    /// </summary>
    public class FastaParser
    {
        public const string DECOY_PREFIX = "INV_";

        private static readonly Regex uniprotId = new Regex(@"^(sp|tr)\|([^|]+)\|(\S+)", RegexOptions.Compiled);
        private static readonly Regex keyValue = new Regex(@"\s[A-Z]{2}=", RegexOptions.Compiled);
        private static readonly Regex geneName = new Regex(@"\sGN=(\S+)", RegexOptions.Compiled);
        private static readonly Regex organism = new Regex(@"\sOS=(.+?)(\s[A-Z]{2}=|$)", RegexOptions.Compiled);

        private readonly string path;

        public FastaParser(string path)
        {
            this.path = path;
        }

        public List<Protein> getProteins()
        {
            List<Protein> proteins = new List<Protein>();
            foreach (KeyValuePair<string, string> entry in readEntries(path))
            {
                string header = entry.Key;
                Match uniprot = uniprotId.Match(header);
                Protein protein = new Protein(getAccession(header), uniprot.Success ? uniprot.Groups[2].Value : null, getGeneName(header), getDescription(header), entry.Value, header);
                protein.Organism = getOrganism(header);
                protein.Decoy = header.StartsWith(DECOY_PREFIX);
                proteins.Add(protein);
            }
            return proteins;
        }

        /// <summary>
        /// Header (without '>') and upper-case sequence of every entry, in file order, as
        /// ManagedFASTAFile reads a FASTA text file.
        /// </summary>
        public static List<KeyValuePair<string, string>> readEntries(string path)
        {
            List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
            foreach (FASTAFileProteinEntry entry in ManagedFASTAFile.readProteinEntries(path, null))
            {
                entries.Add(new KeyValuePair<string, string>(entry.Header.Substring(1), entry.Sequence));
            }
            return entries;
        }

        /// <summary>
        /// The first word of the header, e.g. "sp|P02768|ALBU_HUMAN".
        /// </summary>
        public static string getFastaId(string header)
        {
            int end = header.IndexOfAny(new char[] { ' ', '\t' });
            return end < 0 ? header : header.Substring(0, end);
        }

        /// <summary>
        /// The UniProt accession ("P02768"), or the first word for other headers.
        /// </summary>
        public static string getAccession(string header)
        {
            Match m = uniprotId.Match(header);
            return m.Success ? m.Groups[2].Value : getFastaId(header);
        }

        /// <summary>
        /// The UniProt entry name ("ALBU_HUMAN"), or null for other headers.
        /// </summary>
        public static string getEntryName(string header)
        {
            Match m = uniprotId.Match(header);
            return m.Success ? m.Groups[3].Value : null;
        }

        public static string getGeneName(string header)
        {
            Match m = geneName.Match(header);
            return m.Success ? m.Groups[1].Value : null;
        }

        public static string getOrganism(string header)
        {
            Match m = organism.Match(header);
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>
        /// The text after the first word up to the first "XX=" field.
        /// </summary>
        public static string getDescription(string header)
        {
            string rest = header.Substring(getFastaId(header).Length);
            Match m = keyValue.Match(rest);
            if (m.Success)
            {
                rest = rest.Substring(0, m.Index);
            }
            return rest.Trim();
        }
    }
}
