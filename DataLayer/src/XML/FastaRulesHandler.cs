/*
 * Loads FASTA header rules from an XML file, each a regular expression paired with a description.
 * readFastaRulesXML walks every /fastarules/rule node and builds one FastaRules per node in
 * document order. The rule type's equality, hash and ordering all depend on the description alone,
 * never on the regex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EnvironmentVariables.XML;

namespace DataLayer.XML
{
    public class FastaRulesHandler
    {
        private readonly string fastaXMLFile;
        private const string fileNotFoundMsg = "fastarules.xml not found or is inaccessible. Please check file parameters!";

        public FastaRulesHandler(string fastaXMLFile)
        {
            this.fastaXMLFile = fastaXMLFile;
        }

        public List<FastaRules> readFastaRulesXML()
        {
            var fastaRules = new List<FastaRules>();
            try
            {
                var reader = new DOMParser(fastaXMLFile);
                foreach (XmlNode rule in reader.fetchNodeList("/fastarules/rule"))
                {
                    // Each rule needs regex and description children; a missing one makes
                    // SelectSingleNode return null, and the InnerText access then throws
                    // NullReferenceException, which the IOException catch does not handle.
                    var regex = rule.SelectSingleNode("./regex");
                    var expression = regex.InnerText;
                    var descripNode = rule.SelectSingleNode("./description");
                    var descriptStr = descripNode.InnerText;
                    var fastaStat = new FastaRules(expression, descriptStr);
                    fastaRules.Add(fastaStat);
                }
            }
            catch (IOException e)
            {
                // Only IOException becomes null, so callers must handle both null and an empty
                // list.
                return null;
            }

            return fastaRules;
        }

    }

    public class FastaRules : IComparable<FastaRules>
    {
        private string regex;
        private string description;

        public FastaRules(string regex, string description)
        {
            this.regex = regex;
            this.description = description;
        }

        public int CompareTo(FastaRules other)
        {
            // string.CompareTo is culture-sensitive, so sorting rules orders them by description
            // under the current culture.
            return description.CompareTo(other.description);
        }

        public override int GetHashCode()
        {
            // The hash uses only the description, matching Equals. Two rules with the same
            // description but different regex therefore count as one; a HashSet keeps only the
            // first added.
            var hash = 13;
            hash = (hash * 7) + Description.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Matches another FastaRules or a string by description;
        /// List.Contains with a description string does match.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is FastaRules)
            {
                return description.Equals(((FastaRules)other).description);
            }
            if (other != null && other is string)
            {
                string otherStr = other.ToString();
                return description.Equals(otherStr);
            }
            return false;
        }
       
        public string Description
        {
            get { return description; }
        }

        public string Regex
        {
            get { return regex; }
        }
    }

}
