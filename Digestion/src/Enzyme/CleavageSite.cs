using System;
using System.Linq;

namespace Digestion.Enzyme
{
    /// <summary>
    /// One kind of place where an enzyme cuts: between a residue that matches the left side and a
    /// residue that matches the right side. Written "[KR]|[^P]": each side is one residue, a set
    /// in brackets, a set of excluded residues ("[^P]"), or empty for any residue.
    /// </summary>
    internal class CleavageSite
    {
        private readonly string before;
        private readonly bool beforeExcluded;
        private readonly string after;
        private readonly bool afterExcluded;

        private CleavageSite(string before, bool beforeExcluded, string after, bool afterExcluded)
        {
            this.before = before;
            this.beforeExcluded = beforeExcluded;
            this.after = after;
            this.afterExcluded = afterExcluded;
        }

        /// <summary>
        /// Reads one site such as "[KR]|[^P]", "M|" or "|D". Throws FormatException otherwise.
        /// </summary>
        internal static CleavageSite Parse(string text)
        {
            string[] sides = text.Trim().Split('|');
            if (sides.Length != 2)
            {
                throw new FormatException("A cleavage site needs exactly one '|' between the residues before and after the cut: \"" + text + "\"");
            }
            string before;
            bool beforeExcluded;
            string after;
            bool afterExcluded;
            parseSide(sides[0].Trim(), text, out before, out beforeExcluded);
            parseSide(sides[1].Trim(), text, out after, out afterExcluded);
            if (before.Length == 0 && after.Length == 0 && !beforeExcluded && !afterExcluded)
            {
                throw new FormatException("A cleavage site that matches any two residues would cut everywhere: \"" + text + "\"");
            }
            return new CleavageSite(before, beforeExcluded, after, afterExcluded);
        }

        private static void parseSide(string side, string text, out string residues, out bool excluded)
        {
            excluded = false;
            if (side.StartsWith("[") && side.EndsWith("]") && side.Length >= 2)
            {
                side = side.Substring(1, side.Length - 2);
                if (side.StartsWith("^"))
                {
                    excluded = true;
                    side = side.Substring(1);
                }
                if (side.Length == 0)
                {
                    throw new FormatException("Empty residue set in cleavage site \"" + text + "\"");
                }
            }
            else if (side.Length > 1)
            {
                throw new FormatException("Several residues on one side must be written in brackets, e.g. [KR]: \"" + text + "\"");
            }
            side = side.ToUpperInvariant();
            if (side.Any(c => c < 'A' || c > 'Z'))
            {
                throw new FormatException("Residues are one-letter codes A to Z: \"" + text + "\"");
            }
            residues = new string(side.Distinct().OrderBy(c => c).ToArray());
        }

        /// <summary>
        /// True when the cut between left and right is this site.
        /// </summary>
        internal bool matches(char left, char right)
        {
            return sideMatches(before, beforeExcluded, left) && sideMatches(after, afterExcluded, right);
        }

        private static bool sideMatches(string residues, bool excluded, char residue)
        {
            if (residues.Length == 0)
            {
                return true;
            }
            return (residues.IndexOf(residue) >= 0) != excluded;
        }

        /// <summary>
        /// The site in the written form, with the residues of a set in alphabetical order.
        /// </summary>
        public override string ToString()
        {
            return sideToString(before, beforeExcluded) + "|" + sideToString(after, afterExcluded);
        }

        private static string sideToString(string residues, bool excluded)
        {
            if (excluded)
            {
                return "[^" + residues + "]";
            }
            return residues.Length > 1 ? "[" + residues + "]" : residues;
        }
    }
}
