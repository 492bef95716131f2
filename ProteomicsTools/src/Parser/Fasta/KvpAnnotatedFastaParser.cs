using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ProteomicsTools.Parser.Fasta
{
    /// <summary>
    /// For FASTA files whose headers carry their identifiers as key=value pairs, e.g.
    /// "P1 PROTEIN_ID=P02768 GENENAME=ALB": every pair adds its value as an identifier of the kind
    /// named by its key (in upper case), besides the FASTA id and header.
    /// </summary>
    public class KvpAnnotatedFastaParser : AdvancedSwissprotFastaParser
    {
        private static readonly Regex pair = new Regex(@"([A-Za-z_]+)=([^\s|;]+)", RegexOptions.Compiled);

        protected override void annotate(string header, Dictionary<string, HashSet<string>> ids)
        {
            string fastaId = FastaParser.getFastaId(header);
            addId(ids, fastaId, FASTA_ID);
            addId(ids, header, FASTA_HEADER);
            foreach (Match m in pair.Matches(header))
            {
                addId(ids, m.Groups[2].Value, m.Groups[1].Value.ToUpper());
            }
            FastaId2Desc[fastaId] = header.Substring(fastaId.Length).Trim();
        }
    }
}
