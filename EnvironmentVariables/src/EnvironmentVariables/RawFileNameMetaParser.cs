/*
 * Pulls a condition, a replicate number and a fraction out of a raw file name by lining up its
 * underscore-separated tokens with those of a schema string. A schema token that holds one of the
 * bracketed keys marks where that value sits. Any text around the key in that token is stripped
 * from the matching file token. Example: schema "X_[CONDITION]_R[REPLICATENR]" with file
 * "X_ctrl_R02" gives condition "ctrl" and replicate 2.
 */
using System;
using System.Linq;

namespace EnvironmentVariables
{
    public class RawFileNameMetaParser {
        public static readonly string SAMPLEKEY = "[CONDITION]";
        public static readonly string REPLICATEKEY = "[REPLICATENR]";
        public static readonly string FRACTIONKEY = "[FRACTION]";

        private string schema = "";
        public RawFileNameMetaParser(string schema) {
            this.schema = schema;
        }

        public bool TryParseFileNamePattern(string fileName, out string sampleID, out int replicateNr, out string fraction)
        {
            string[] schema = this.schema.Split('_');
            string[] file = fileName.Split('_');

            bool status = true;
            sampleID = "";
            replicateNr = 0;
            fraction = "NA";
            
            // Only positions present in both the name and the schema are read. Extra tokens on
            // either side are ignored, and keys beyond the name's length leave the defaults in
            // place. Each condition or replicate token overwrites status, so the last one decides
            // the result; fraction never affects it.
            for (int i = 0; i < Math.Min(file.Length, schema.Length); i++)
            {
                if (schema[i].Contains(SAMPLEKEY))
                {
                    sampleID = extractValue(file[i], schema[i], SAMPLEKEY);
                    status = !string.IsNullOrEmpty(sampleID);
                }
                else if (schema[i].Contains(REPLICATEKEY))
                {
                    status = extractInteger(file[i], schema[i], REPLICATEKEY, out replicateNr);
                }
                else if (schema[i].Contains(FRACTIONKEY))
                {
                    fraction = extractValue(file[i], schema[i], FRACTIONKEY);
                }
            }

            return status;
        }

        
        /// <summary>
        /// Removes every occurrence of the schema's text before and after the key, wherever that
        /// text appears in the token.
        /// </summary>
        private string extractValue(string subString, string schemaSub, string keyword)
        {
            string prefix = schemaSub.Substring(0, schemaSub.IndexOf(keyword));
            int postfixIndex = schemaSub.LastIndexOf(keyword) + keyword.Length;
            string postfix = schemaSub.Substring(postfixIndex, schemaSub.Length - postfixIndex);

            if (!string.IsNullOrEmpty(prefix))
            {
                subString = subString.Replace(prefix, "");
            }
            if (!string.IsNullOrEmpty(postfix))
            {
                subString = subString.Replace(postfix, "");
            }

            return subString;
        }

        /// <summary>
        /// Keeps only the first run of digits, so "a12b3" yields "12". With no digits the string is
        /// empty and parsing fails.
        /// </summary>
        private bool extractInteger(string subString, string schemaSub, string keyword, out int value)
        {
            string valueChars = extractValue(subString, schemaSub, keyword);

            string parsed = "";
            bool isSliceMode = false;
            for (int j = 0; j < valueChars.Length; j++)
            {
                int intCandiate = valueChars[j] - '0';
                bool isInt = !(intCandiate < 0 || intCandiate > 9);

                isSliceMode = isSliceMode || isInt;

                if (isInt)
                {
                    parsed += valueChars[j];
                }
                else if ( !isInt )
                {
                    if (isSliceMode)
                    {
                        break;
                    }
                }
            }

            return Int32.TryParse(parsed, out value);
        }
    }
}
