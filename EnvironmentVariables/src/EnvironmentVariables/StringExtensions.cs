using System;
using System.Collections.Generic;
using System.Text;

namespace EnvironmentVariables
{
    /// <summary>
    /// String helpers for tables and peptide sequences.
    /// </summary>
    public static class StringExtensions
    {
        private const char QUOTE = '"';

        /// <summary>
        /// The value as a table cell: quoted, with quotes doubled, when it holds the separator, a
        /// quote or a line break.
        /// </summary>
        public static string ToCSVCell<T>(this T value, string separator)
        {
            string s = value == null ? "" : value.ToString();
            if (s.Contains(separator) || s.IndexOf(QUOTE) >= 0 || s.IndexOf('\n') >= 0 || s.IndexOf('\r') >= 0)
            {
                return QUOTE + s.Replace("\"", "\"\"") + QUOTE;
            }
            return s;
        }

        public static string ToCSVCell<T>(this T value, char separator)
        {
            return value.ToCSVCell(separator.ToString());
        }

        /// <summary>
        /// Reads back a cell of ToCSVCell: surrounding quotes removed, doubled quotes undone.
        /// </summary>
        public static string parseCSVCell(this string cell)
        {
            if (cell != null && cell.Length >= 2 && cell[0] == QUOTE && cell[cell.Length - 1] == QUOTE)
            {
                return cell.Substring(1, cell.Length - 2).Replace("\"\"", "\"");
            }
            return cell;
        }

        /// <summary>
        /// Splits a table line at the separator, but not inside quoted cells; the cells come back
        /// as parseCSVCell reads them.
        /// </summary>
        public static string[] ContextSplit(this string line, char separator)
        {
            List<string> cells = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            foreach (char c in line)
            {
                if (c == QUOTE)
                {
                    quoted = !quoted;
                }
                if (c == separator && !quoted)
                {
                    cells.Add(cell.ToString().parseCSVCell());
                    cell.Clear();
                }
                else
                {
                    cell.Append(c);
                }
            }
            cells.Add(cell.ToString().parseCSVCell());
            return cells.ToArray();
        }

        /// <summary>
        /// The sequence with its amino acid letters in upper case; text in brackets (modification
        /// names) is kept as it is.
        /// </summary>
        public static string ToUpperPeptideSequence(this string sequence)
        {
            StringBuilder sb = new StringBuilder(sequence.Length);
            int depth = 0;
            foreach (char c in sequence)
            {
                if (c == '[' || c == '(' || c == '{')
                {
                    depth++;
                }
                else if ((c == ']' || c == ')' || c == '}') && depth > 0)
                {
                    depth--;
                }
                sb.Append(depth == 0 ? char.ToUpperInvariant(c) : c);
            }
            return sb.ToString();
        }
    }
}
