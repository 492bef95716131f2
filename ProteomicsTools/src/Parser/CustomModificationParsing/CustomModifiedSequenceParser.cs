using System.Collections.Generic;
using System.Text;
using ProteomicsTools.Molecule;

namespace ProteomicsTools.Parser.CustomModificationParsing
{
    /// <summary>
    /// Reads modified sequences as search engines and libraries write them: residue letters, each
    /// optionally followed by modification names in brackets or parentheses, e.g.
    /// "_PEPM[Oxidation]TIDE_", "_(Acetyl)PEPTIDEK_" or "_PEPTIDEK_[Amidated]". A group before the
    /// first residue belongs to the N-terminus, one after the closing '_' to the C-terminus.
    /// Several names in one group are separated by ','. Brackets may nest inside a name.
    /// </summary>
    public class CustomModifiedSequenceParser
    {
        public ParsingResult Parse(string sequence)
        {
            ParsingResult result = new ParsingResult(sequence);
            if (string.IsNullOrEmpty(sequence))
            {
                result.Errors.Add(new ParsingError(sequence, "empty sequence", true));
                return result;
            }
            StringBuilder residues = new StringBuilder();
            bool cTerminusReached = false;
            int i = 0;
            // The leading terminus symbol is optional, so "PEPM[Oxidation]" parses too. A later
            // one then marks the C-terminus.
            if (sequence[0] == CanonicalLinearPolyPeptide.PARSING_AA_TERMINUS_SYMBOL)
            {
                i = 1;
            }
            while (i < sequence.Length)
            {
                char c = sequence[i];
                if (c == '[' || c == '(')
                {
                    int end = findClosing(sequence, i);
                    if (end < 0)
                    {
                        result.Errors.Add(new ParsingError(sequence, "missing closing bracket after position " + i, true));
                        return result;
                    }
                    // Position 0 is the N-terminus and 1..n the 1-based residue number; the
                    // C-terminus is n+1. For example, "_PEPM[Oxidation]TIDE_" gives 4 and
                    // "_PEPTIDEK_[Amidated]" gives 9.
                    int position = cTerminusReached ? residues.Length + 1 : residues.Length;
                    // A group before any residue or after the closing terminus gets the terminus
                    // symbol as its site.
                    char site = position == 0 || cTerminusReached ? CanonicalLinearPolyPeptide.PARSING_AA_TERMINUS_SYMBOL : residues[residues.Length - 1];
                    addModifications(result, sequence.Substring(i + 1, end - i - 1), site, position);
                    i = end + 1;
                }
                else if (c == CanonicalLinearPolyPeptide.PARSING_AA_TERMINUS_SYMBOL && !cTerminusReached)
                {
                    cTerminusReached = true;
                    i++;
                }
                else if (!cTerminusReached && CanonicalLinearPolyPeptide.IsValidStrippedResidue(c))
                {
                    residues.Append(c);
                    i++;
                }
                else
                {
                    // The parse returns at once. Modifications collected so far stay in result but
                    // are ignored by GetAllUniqueModificationIDs, because the error is fatal.
                    result.Errors.Add(new ParsingError(sequence, "unexpected character '" + c + "' at position " + i, true));
                    return result;
                }
            }
            // For example, "_[Acetyl]_" carries only a modification and is fatal.
            if (residues.Length == 0)
            {
                result.Errors.Add(new ParsingError(sequence, "no residues", true));
                return result;
            }
            // StrippedCMID is set only when parsing succeeds, e.g. "_PEPMTIDE_".
            result.StrippedCMID = CanonicalLinearPolyPeptide.PARSING_AA_TERMINUS_SYMBOL + residues.ToString() + CanonicalLinearPolyPeptide.PARSING_AA_TERMINUS_SYMBOL;
            return result;
        }

        /// <summary>
        /// Index of the bracket that closes the one at start, or -1.
        /// </summary>
        private static int findClosing(string sequence, int start)
        {
            // Both bracket kinds share one depth count. So "[a(b)c]" ends at the ']', and a '('
            // can also be closed by ']'.
            int depth = 0;
            for (int i = start; i < sequence.Length; i++)
            {
                if (sequence[i] == '[' || sequence[i] == '(')
                {
                    depth++;
                }
                else if (sequence[i] == ']' || sequence[i] == ')')
                {
                    depth--;
                    if (depth == 0)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Splits a group at the commas outside nested brackets. An empty name is reported but not
        /// fatal.
        /// </summary>
        private static void addModifications(ParsingResult result, string group, char site, int position)
        {
            int depth = 0;
            int start = 0;
            // The loop runs one past the end so that the last name is flushed without a trailing
            // comma. "[]" or "a,,b" yields an empty name, reported as a non-fatal error.
            for (int i = 0; i <= group.Length; i++)
            {
                if (i == group.Length || (group[i] == ',' && depth == 0))
                {
                    string name = group.Substring(start, i - start).Trim();
                    if (name.Length == 0)
                    {
                        result.Errors.Add(new ParsingError(result.Sequence, "empty modification name at residue " + position, false));
                    }
                    else
                    {
                        // The key is site + "[name]", e.g. "M[Oxidation]" or "_[Acetyl]". The name
                        // is trimmed.
                        result.Modifications.Add(new ParsedModification(site + "[" + name + "]", name, position));
                    }
                    start = i + 1;
                }
                else if (group[i] == '[' || group[i] == '(')
                {
                    depth++;
                }
                else if (group[i] == ']' || group[i] == ')')
                {
                    depth--;
                }
            }
        }

        public Dictionary<string, ParsingResult> ParseAll(IEnumerable<string> sequences)
        {
            Dictionary<string, ParsingResult> results = new Dictionary<string, ParsingResult>();
            foreach (string sequence in sequences)
            {
                // Null sequences are skipped, and duplicates are parsed once. Keys are the exact
                // input strings.
                if (sequence != null && !results.ContainsKey(sequence))
                {
                    results[sequence] = Parse(sequence);
                }
            }
            return results;
        }

        /// <summary>
        /// The keys of all modifications named in the readable results, e.g. "M[Oxidation]". The
        /// errors of all results are added to errors, which is created when null.
        /// </summary>
        public HashSet<string> GetAllUniqueModificationIDs(Dictionary<string, ParsingResult> parsingResults, ref List<ParsingError> errors)
        {
            // Through ref, a caller may pass null and get the list back.
            if (errors == null)
            {
                errors = new List<ParsingError>();
            }
            HashSet<string> ids = new HashSet<string>();
            foreach (ParsingResult result in parsingResults.Values)
            {
                // Errors of fatal results are still reported, even though their modifications are
                // skipped.
                errors.AddRange(result.Errors);
                if (!result.HasFatalError)
                {
                    foreach (ParsedModification mod in result.Modifications)
                    {
                        ids.Add(mod.ModificationKey);
                    }
                }
            }
            return ids;
        }

        public HashSet<string> GetAllUniqueModificationIDs(IEnumerable<string> sequences, ref List<ParsingError> errors)
        {
            return GetAllUniqueModificationIDs(ParseAll(sequences), ref errors);
        }
    }
}
