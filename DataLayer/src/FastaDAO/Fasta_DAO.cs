/*
 * Reads a FASTA file into a dictionary from protein identifier to sequence. Each header line is
 * matched first against the caller's regex. If that fails, it is matched against a pattern taking
 * everything after '>' up to the first whitespace. The first capture group of the successful match
 * becomes the key. Trimmed sequence lines are concatenated until the next header flushes the
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

namespace DataLayer.FastaDAO
{
    public class Fasta_DAO
    {
        private string path;
        private string headerRegexString;
        public Fasta_DAO(string fastaPath, string regex)
        {
            path = fastaPath;
            headerRegexString = regex;
        }

        public Dictionary<string, string> getData()
        {
            string currHeader = null;
            string currCanonSeq = null;
            string line = null;
            bool headerSeen = false;
            Dictionary<string, string> result = new Dictionary<string, string>();
            // The caller's pattern is matched case-insensitively and must place the identifier in
            // its first capture group, because only group 1 is read from a match.
            Regex pdFastaHeaderPattern = new Regex(@headerRegexString, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Regex maxQuantFastaHeaderPattern = new Regex(@"^\>(?<proteinID>[^\s]+)", RegexOptions.Compiled);
            using (StreamReader reader = new StreamReader(path))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.StartsWith(">"))
                    {
                        //store data 
                        if (currHeader != null && currCanonSeq != null)
                        {
                            // A later entry with the same identifier overwrites the earlier one.
                            result[currHeader] = currCanonSeq;
                            currHeader = null;
                            currCanonSeq = null;
                        }
                        // Discards any sequence gathered under a header that matched neither
                        // pattern, so it is not prepended to the next entry's sequence.
                        if (headerSeen)
                        {
                            currCanonSeq = null;
                        }
                        headerSeen = true;
                        //process the header
                        Match m = pdFastaHeaderPattern.Match(line);
                        if (m.Success)
                        {
                            currHeader = m.Groups[1].Value;
                        }
                        else
                        {
                            m = maxQuantFastaHeaderPattern.Match(line);
                            if (m.Success)
                            {
                                currHeader = m.Groups[1].Value;
                            }
                            else
                            {
                                // A null header makes the following sequence lines unstorable
                                // until the next header that matches.
                                currHeader = null;
                            }
                        }
                    }
                    else
                    {
                        // Appending to null yields just the line, so the first sequence line after
                        // a reset starts a fresh string. An empty line still makes the sequence
                        // non-null, so a header followed only by a blank line is stored with an
                        // empty sequence.
                        currCanonSeq += line;
                    }
                }
                //process the last entry
                if (currHeader != null && currCanonSeq != null)
                {
                    result[currHeader] = currCanonSeq;
                    currHeader = null;
                    currCanonSeq = null;
                }
            }
            return result;

        }

    }
}
