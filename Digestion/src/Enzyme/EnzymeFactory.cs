using System;
using System.Collections.Generic;
using System.Linq;

namespace Digestion.Enzyme
{
    /// <summary>
    /// Makes digest rules.
    /// </summary>
    public static class EnzymeFactory
    {
        /// <summary>
        /// A rule that cuts after each of the given residues, whatever follows (no proline rule),
        /// e.g. Get("trypsin", AminoAcids.basicAminoAcids()) cuts after K and R.
        /// </summary>
        public static IEnzyme Get(string name, char[] cleavedAfter)
        {
            if (cleavedAfter == null || cleavedAfter.Length == 0)
            {
                throw new ArgumentException("An enzyme needs at least one residue to cut after.", "cleavedAfter");
            }
            string residues = new string(cleavedAfter);
            return Parse(name, (residues.Length > 1 ? "[" + residues + "]" : residues) + "|");
        }

        /// <summary>
        /// A rule from its written form, e.g. Parse("Trypsin", "[KR]|[^P]"). Throws
        /// FormatException for a rule that does not follow the syntax.
        /// </summary>
        internal static IEnzyme Parse(string name, string rule)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new FormatException("A digest rule needs a name.");
            }
            return new Protease(name.Trim(), parseSites(rule));
        }

        internal static List<CleavageSite> parseSites(string rule)
        {
            if (string.IsNullOrWhiteSpace(rule))
            {
                throw new FormatException("A digest rule needs at least one cleavage site.");
            }
            return rule.Split(',').Select(CleavageSite.Parse).ToList();
        }
    }
}
