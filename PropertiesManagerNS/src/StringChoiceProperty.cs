using EnvironmentVariables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Only allows a select set of strings as a value for the property
    /// </summary>
    public class StringChoiceProperty : AProperty<object>
    {
        public event EventHandler choicesChanged;

        protected List<object> choices = new List<object>();

        object originalDefault = "";


        public StringChoiceProperty(string v, string name, string description = null, string[] choices = null, EnvironmentVariables.SoftwareVersionType version = EnvironmentVariables.SoftwareVersionType.None, string sortingKey = null)
            : base(v, name, description, version, sortingKey)
        {
            this.originalDefault = v; // make a copy
            // The starting value is always among the choices, placed first, and v must not be
            // null.
            if (choices == null || !choices.Contains<string>(v.ToString()))
                this.choices.Add(v.ToString());

            if (choices != null) { this.choices.AddRange(choices); }
        }

        public void updateChoices()
        {
            // If the current value has dropped out of a non-empty list, it returns to
            // originalDefault.
            if (!this.choices.Contains(this.get()) && this.choices.Count > 0) // a bit weird, but it allows us to initially setup a stringchoice with a bogus default, add a bunch of options, and the select the first one, which then changes the default
            {
                this.value = this.originalDefault;
            }
            // Then the value is added if still missing, so the value is always one of the choices
            // after this call.
            if (this.choices == null || !this.choices.Contains(this.value.ToString()))
            { this.choices.Add(this.value.ToString()); }
            // finally just do a test to see if we actually need to raise this event
            if (choicesChanged != null)
            {
                choicesChanged(this, new EventArgs());
            }
        }

        public override void clearEventHandler()
        {
            base.clearEventHandler();
            this.choicesChanged = null;
        }

        public List<object> getChoices()
        {
            return this.choices;
        }

        internal static StringChoiceProperty parse(string line)
        {
            try
            {
                ChoiceProperty.findStart(line);
                var split = line.Split('¦');

                string value = split[0];
                var version = parseVersion(split[3]);
                // Same layout and limits as StringParsingRuleProperty: choices run from the last
                // "CHOICES{" to the last "}".
                string choices = line.Substring(line.LastIndexOf("CHOICES{"));
                choices = choices.Substring(0, choices.LastIndexOf("}"));
                choices = choices.Replace("CHOICES{", "");
                var split2 = choices.Split('¦');
                StringChoiceProperty sp = new StringChoiceProperty(value, split[1], string.IsNullOrEmpty(split[2]) ? null : split[2], split2, version);
                return sp;
            }
            catch
            { }
            return null;

        }

        public override string ToString()
        {
            // The current value is not repeated in the block; the constructor adds it back when
            // parsing.
            string s = value + "¦" + name + "¦" + description + "¦" + version + "¦" + "CHOICES{";
            string delim = "";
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
            if (newProp is StringChoiceProperty)
            {
                StringChoiceProperty updatedProp = (StringChoiceProperty)newProp;
                this.originalDefault = updatedProp.get();
                List<object> updatedChoices = updatedProp.choices;
                List<string> toremove = new List<string>();
                // Contains uses object equality; a value that is no longer offered is replaced by
                // the new definition's value.
                if (!updatedChoices.Contains(value))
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
                    if (!this.choices.Contains(s))
                    {
                        this.choices.Add(s);
                    }
                }
            }
        }
    }
}
