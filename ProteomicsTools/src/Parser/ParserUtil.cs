using System.Collections.Generic;
using System.Linq;

namespace ProteomicsTools.Parser
{
    /// <summary>
    /// Separators of protein lists: ';' between the proteins of one group, '|' between groups.
    /// </summary>
    public static class ParserUtil
    {
        public const char PROTEIN_SEPARATOR = ';';
        public const char PROTEIN_GROUP_SEPARATOR = '|';

        /// <summary>
        /// The distinct non-empty groups of a protein group string, in order of first appearance.
        /// </summary>
        public static IEnumerable<string> parseUniqueProteinGroupIds(string proteinGroups)
        {
            if (string.IsNullOrEmpty(proteinGroups))
            {
                return new List<string>();
            }
            return proteinGroups.Split(PROTEIN_GROUP_SEPARATOR).Where(x => x.Length > 0).Distinct();
        }
    }
}
