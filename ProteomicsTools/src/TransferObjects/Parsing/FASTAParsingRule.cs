using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ProteomicsTools.TransferObjects.Parsing
{
    /// <summary>
    /// Reads the fields of a FASTA header: each keyword has a regular expression whose first group
    /// (or whole match, without a group) is the keyword's value. One keyword is the inference
    /// token, whose value groups proteins for inference.
    /// </summary>
    public class FASTAParsingRule
    {
        private const string INFERENCE_LINE = "INFERENCE";

        private readonly string inferenceToken;
        private readonly List<KeyValuePair<string, Regex>> keywordRegexes = new List<KeyValuePair<string, Regex>>();

        /// <summary>
        /// keywordPatterns maps each keyword to its regular expression.
        /// </summary>
        public FASTAParsingRule(string inferenceToken, Dictionary<string, string> keywordPatterns)
        {
            this.inferenceToken = inferenceToken;
            foreach (KeyValuePair<string, string> keywordPattern in keywordPatterns)
            {
                keywordRegexes.Add(new KeyValuePair<string, Regex>(keywordPattern.Key, new Regex(keywordPattern.Value, RegexOptions.Compiled)));
            }
        }

        /// <summary>
        /// The keyword whose value is the inference group.
        /// </summary>
        public string InferenceToken
        {
            get { return inferenceToken; }
        }

        /// <summary>
        /// A new set on every call.
        /// </summary>
        public HashSet<string> Keywords
        {
            get
            {
                HashSet<string> keywords = new HashSet<string>();
                foreach (KeyValuePair<string, Regex> keywordRegex in keywordRegexes)
                {
                    keywords.Add(keywordRegex.Key);
                }
                return keywords;
            }
        }

        /// <summary>
        /// A new dictionary with the value of every keyword whose expression matches the header.
        /// </summary>
        public Dictionary<string, string> Parse(string header)
        {
            Dictionary<string, string> meta = new Dictionary<string, string>();
            foreach (KeyValuePair<string, Regex> keywordRegex in keywordRegexes)
            {
                Match m = keywordRegex.Value.Match(header);
                if (m.Success)
                {
                    meta[keywordRegex.Key] = (m.Groups.Count > 1 ? m.Groups[1].Value : m.Value).Trim();
                }
            }
            return meta;
        }

        /// <summary>
        /// The value of the inference token, or null when the header had none.
        /// </summary>
        public string getInferenceGroup(Dictionary<string, string> meta)
        {
            string group;
            if (meta != null && inferenceToken != null && meta.TryGetValue(inferenceToken, out group))
            {
                return group;
            }
            return null;
        }

        /// <summary>
        /// One line "INFERENCE", tab, token, then one line per keyword: keyword, tab, expression.
        /// ParseString reads it back.
        /// </summary>
        public string getParsableString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(INFERENCE_LINE).Append('\t').Append(inferenceToken);
            foreach (KeyValuePair<string, Regex> keywordRegex in keywordRegexes)
            {
                sb.Append('\n').Append(keywordRegex.Key).Append('\t').Append(keywordRegex.Value.ToString());
            }
            return sb.ToString();
        }

        public static FASTAParsingRule ParseString(string parsableString)
        {
            string inferenceToken = null;
            Dictionary<string, string> patterns = new Dictionary<string, string>();
            foreach (string line in parsableString.Split('\n'))
            {
                int tab = line.IndexOf('\t');
                if (tab < 0)
                {
                    throw new FormatException("FASTA parsing rule line has no tab: " + line);
                }
                string key = line.Substring(0, tab);
                string value = line.Substring(tab + 1);
                if (inferenceToken == null && key == INFERENCE_LINE)
                {
                    inferenceToken = value;
                }
                else
                {
                    patterns[key] = value;
                }
            }
            return new FASTAParsingRule(inferenceToken, patterns);
        }
    }
}
