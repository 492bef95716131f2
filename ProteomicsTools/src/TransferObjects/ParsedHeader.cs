/*
 * String-to-string map of parsed header fields that can merge another header into itself, look up
 * values with a fallback, and format itself as tooltip text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProteomicsTools.TransferObjects
{
    public class ParsedHeader : Dictionary<string, string>
    {
    
        public ParsedHeader(Dictionary<string,string> dic):base(dic)
        {
        }

        public ParsedHeader()
        { }

        public void Merge(ParsedHeader b, string mergeSeparator = ";")
        {
            if (b != null)
            {
                // An empty header simply takes b's entries as they are, with no separators.
                if (this.Count == 0)
                {
                    foreach (var keyValuePair in b)
                    {
                        this[keyValuePair.Key] = keyValuePair.Value;
                    }
                }
                else
                {
                    // b is copied so padding it with missing keys leaves the caller's header
                    // untouched.
                    ParsedHeader otherCopy = new ParsedHeader(b);

                    foreach (var thisEntry in this)
                    {
                        if (!otherCopy.ContainsKey(thisEntry.Key))
                        {
                            otherCopy[thisEntry.Key] = "";
                        }
                    }
                    // Every key on either side is joined as this value, separator, other value,
                    // with "" for the missing side, so positions stay aligned. Example: {A:"1"}
                    // merged with {B:"2"} gives A "1;" and B ";2".
                    foreach (var otherEntry in otherCopy)
                    {
                        string val = null;

                        if (this.TryGetValue(otherEntry.Key, out val))
                        {
                            val = val + mergeSeparator + otherEntry.Value;
                        }
                        else
                        {
                            
                            val = mergeSeparator + otherEntry.Value;
                        }

                        this[otherEntry.Key] = val;
                    }
                }
            }
        }

        public string getValueOrNothing(string key, string nothingValue = "")
        {
            nothingValue = nothingValue == null ? "" : nothingValue;

            string result = nothingValue;
            // TryGetValue sets result to null on a miss, so the check below restores the fallback
            // for missing, null and empty values alike.
            this.TryGetValue(key, out result);

            if (string.IsNullOrEmpty(result))
            {
                result = nothingValue;
            }

            return result;
        }

        public static ParsedHeader Merge(ParsedHeader a, ParsedHeader b)
        {
            // a is copied first, so neither input changes; a null a throws from the Dictionary
            // constructor.
            ParsedHeader result = new ParsedHeader(a);
            result.Merge(b);

            return result;
        }

        public string buildToolTipString()
        {
            string returnValue = "";

            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> keyValueEntry in this)
            {
                // Lists "key: value" pairs in dictionary order, one per line, leaving out the
                // FASTA meta key; returnValue acts as the separator, empty before the first entry.
                if (!keyValueEntry.Key.Equals(ManagedFASTAFile.FASTAHEADER_META_KEY))
                {
                    sb.Append(returnValue + keyValueEntry.Key + ": " + keyValueEntry.Value);
                    returnValue = "\n";
                }
            }

            return sb.ToString();
        }
    }
}
