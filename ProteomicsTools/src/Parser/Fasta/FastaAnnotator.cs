using System.Collections.Generic;
using ProteomicsTools.TransferObjects.Interfaces;

namespace ProteomicsTools.Parser.Fasta
{
    /// <summary>
    /// Completes the header annotation of the proteins found for each peptide before they are
    /// grouped: a protein whose FASTA file has no parsing rule has no header fields, and gets the
    /// first word of its header as protein id and, lacking one, as inference id.
    /// </summary>
    public class FastaAnnotator
    {
        public List<IProtein>[] annotate(List<IProtein>[] proteins)
        {
            foreach (List<IProtein> list in proteins)
            {
                foreach (IProtein p in list)
                {
                    if (p.Meta == null)
                    {
                        string header = (p.FastaDescription ?? "").Trim();
                        int end = header.IndexOfAny(new char[] { ' ', '\t' });
                        string id = end < 0 ? header : header.Substring(0, end);
                        p.Meta = new Dictionary<string, string>() { { KeywordMightyEnumMap.PROTEINID, id } };
                        if (p.InferenceId == null)
                        {
                            p.InferenceId = id;
                        }
                    }
                }
            }
            return proteins;
        }
    }
}
