/*
 * Holds a rule string whose '$'-separated segments may be keywords in square brackets, plus a set
 * of offered keywords. getAllKeywords pulls the bracketed segments out of any rule, and
 * getAllUsedKeywords applies it to the current value. The text form is
 * value¦name¦description¦version¦CHOICES{...}, with the choices ¦-separated inside the braces.
 * update brings the choice set in line with an incoming property.
 */
using EnvironmentVariables;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Uses the same serialization as the StringChoicePropert, but provides check boxes for each of the choices rather than radio buttons
    /// </summary>
    public class StringParsingRuleProperty : AProperty<string>
    {
        /// <summary>
        /// Hides the inherited '¦' DELIMITER; '$' separates rule segments, not text-form fields.
        /// </summary>
        public static readonly char DELIMITER = '$';

        /// <summary>
        /// Matches a whole segment that is a bracket pair around word characters, commas and
        /// spaces, such as "[Date]" or "[a, b]". It also matches the empty "[]".
        /// </summary>
        internal static readonly Regex KEYWORDREGEX = new Regex(@"^\[[\w, ]*\]$", RegexOptions.Compiled);
        

        object originalDefault = "";
        bool allowCustomToken = true;

        protected HashSet<string> choices = new HashSet<string>();

        public StringParsingRuleProperty(string v, string name, string description = null, string[] choices = null, SoftwareVersionType version = SoftwareVersionType.None, string sortingKey = null) : base(v, name, description, version, sortingKey)
        {
            if (choices != null)
            {
                // Duplicates collapse, since choices is a set.
                this.choices.AddRange(choices);
            }
        }

        public bool AllowCustomToken
        {
            get { return allowCustomToken; }
        }

        public HashSet<string> getChoices()
        {
            return this.choices;
        }

        public HashSet<string> getAllUsedKeywords()
        {
            return getAllKeywords(this.get(), DELIMITER);
        }

        /// <summary>
        /// For example, "[Site]$_$[Date]" split on '$' gives {"[Site]", "[Date]"}, because the "_"
        /// segment fails the regex. An empty rule gives an empty set.
        /// </summary>
        public static HashSet<string> getAllKeywords(string ruleString, char delimiter)
        {
            var ret = new HashSet<string>();
            foreach (var keyword in ruleString.Split(delimiter))
            {
                if (KEYWORDREGEX.IsMatch(keyword))
                {
                    ret.Add(keyword);
                }
            }
            return ret;
        }

        internal static StringParsingRuleProperty parse(string line)
        {
            try
            {
                ChoiceProperty.findStart(line);
                var split = line.Split('¦');

                string value = split[0];
                var version = parseVersion(split[3]);
                // Takes everything from the last "CHOICES{" to just before the last '}', so
                // "CHOICES{[A]¦[B]}" gives "[A]¦[B]". An empty "CHOICES{}" yields one empty-string
                // choice.
                string choices = line.Substring(line.LastIndexOf("CHOICES{"));
                choices = choices.Substring(0, choices.LastIndexOf("}"));
                choices = choices.Replace("CHOICES{", "");
                var split2 = choices.Split('¦');
                StringParsingRuleProperty p = new StringParsingRuleProperty(value, split[1], string.IsNullOrEmpty(split[2]) ? null : split[2], split2, version);
                return p;
            }
            catch
            { }
            return null;
        }

        public override string ToString()
        {
            string s = value + "¦" + name + "¦" + description + "¦" + version + "¦" + "CHOICES{";
            string delim = "";
            // A HashSet has no defined enumeration order, so the written order of choices may
            // differ from the order they were added. A choice equal to the value is not written.
            foreach (object o in choices)
            {
                string oString = o.ToString();
                if (!oString.Equals(value))
                {
                    s = s + delim + oString;
                    delim = "¦";
                }
            }
            s = s + "}";
            return s;
        }

        protected override void doUpdate(IProperty newProp)
        {
            if (newProp is StringParsingRuleProperty)
            {
                StringParsingRuleProperty updatedProp = (StringParsingRuleProperty)newProp;
                this.originalDefault = updatedProp.get();
                HashSet<string> updatedChoices = updatedProp.choices;
                // Removals are collected first because removing from a HashSet while enumerating
                // it throws InvalidOperationException.
                HashSet<string> toremove = new HashSet<string>();
                // The value is replaced by the incoming one only when the current value is not
                // itself an element of the incoming set.
                if (!updatedChoices.Contains(this.value))
                    this.value = updatedProp.value; // update the selection if the value disappears

                // first, find items that should be removed from this
                foreach (string s in this.choices)
                {
                    if (!updatedChoices.Contains(s))
                    {
                        toremove.Add(s);
                    }
                }

                // then actually remove the items
                foreach (string s in toremove)
                {
                    this.choices.Remove(s);
                }

                // now add remaining items
                foreach (string s in updatedChoices)
                {
                    // For example, this {A, B} and incoming {B, D} end as {B, D}.
                    if (!this.choices.Contains(s))
                    {
                        this.choices.Add(s);
                    }
                }
            }
        }
    }
}
