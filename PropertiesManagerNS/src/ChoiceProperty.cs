/*
 * ChoiceProperty keeps a current value together with a list of allowed choices, and converts both
 * to and from one text line. The line is laid out as value, name, description, version and a
 * trailing CHOICES block, with DELIMITER between the parts. parse uses findStart to find where the
 * serialized value ends and splits the remainder for name, description and version. It then hands
 * the CHOICES block to compileChoicesString, which isolates it with findChoices and deserializes
 * each part through ProfileSerializer. updateChoices merges the elements of an array value into
 * the list and raises choicesChanged. doUpdate reconciles the list with another ChoiceProperty by
 * comparing runtime type names.
 */
using System;
using System.Collections.Generic;
using PropertiesManagerNS.PropertyItems;
using EnvironmentVariables;
using PropertiesManagerNS.Serialization;
using System.Linq;

namespace PropertiesManagerNS
{
    public class ChoiceProperty : AProperty<Object>
    {
        /// <summary>
        /// Raised by updateChoices after merging, and only when at least one handler is attached.
        /// </summary>
        public event EventHandler choicesChanged;

        /// <summary>
        /// Subclasses clear and refill this list. getChoices hands out this same instance, not a
        /// copy.
        /// </summary>
        protected List<object> choices = new List<object>();

        public ChoiceProperty(Object v, String name, String description = null, object[] choices = null, SoftwareVersionType version = SoftwareVersionType.Any, String sortingKey = null) : base(v, name, description, version, sortingKey)
        {
            // The value goes in first unless the supplied choices already contain it by Equals.
            // For example, v "b" with choices {"a","c"} gives ["b","a","c"], while v "a" gives
            // ["a","c"].
            if (choices == null || (!choices.Contains(v)))
            {
                this.choices.Add(v);
            }
            if (choices != null)
            {
                this.choices.AddRange(choices);
            }
        }

        /// <summary>
        /// Callers that add to or remove from the returned list change this property's choices
        /// directly.
        /// </summary>
        public List<Object> getChoices()
        {
            return choices;
        }

        /// <summary>
        /// The value must be an Object[], or the cast throws InvalidCastException. Elements already
        /// present by Equals are skipped and order is kept: value {"x","a"} with choices ["a","b"]
        /// gives ["a","b","x"].
        /// </summary>
        public virtual void updateChoices()
        {
            Object[] values = (Object[])value;

            if (this.choices == null)
            {
                this.choices = new List<Object>();
            }

            for (int i = 0; i < values.Length; i++)
            {
                if (!choices.Contains(values[i]))
                {
                    choices.Add(values[i]);
                }
            }
            if (choicesChanged != null)
            {
                choicesChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Any exception, such as a missing CHOICES marker or fewer than three delimited fields,
        /// makes parse return null rather than throw. The sorting key is not part of the line and
        /// comes back as null.
        /// </summary>
        internal static new ChoiceProperty parse(String line)
        {
            try
            {
                // stop is the index just past the first top-level closing bracket, or 0 when there
                // is none.
                int stop = findStart(line);

                // s starts one character later, skipping the delimiter that follows the value. val
                // keeps everything up to and including that character.
                string s = line.Substring(stop + 1);
                String val = line.Substring(0, stop + 1);
                String[] split = s.Split(AProperty<object>.DELIMITER);

                //version = v
                SoftwareVersionType ver = AProperty<object>.parseVersion(split[2]);
                // The last occurrence is used because the choices block is the final segment of
                // the line.
                String schemastring = line.Substring(line.LastIndexOf("CHOICES{"));
                List<Object> l = compileChoicesString(schemastring);

                // An empty description field is mapped back to null, matching ToString, which
                // writes null as empty text.
                return new ChoiceProperty(ProfileSerializer.deserialize(val), split[0], (String.IsNullOrEmpty(split[1])) ? null : split[1], l.ToArray(), ver);
            }
            catch (Exception)
            {
                return null;
            }
        }

		/// <summary>
		/// The loop relies on ProfileSerializer.findNextPart moving offset forward, or setting it
		/// negative, to end. Parts that are null, or that deserialize to null, are dropped.
		/// </summary>
		internal static List<Object> compileChoicesString(String cString)
		{
			cString = findChoices(cString);
			cString = cString.Substring(1, cString.Length - 2); //eliminate outer '{' '}'
			Int32 offset = 0;

			List<Object> l = new List<object>();

			if (cString != null)
			{
				// do-while runs the body once even when the block content is empty.
				do
				{
					String s = ProfileSerializer.findNextPart(cString, ref offset);
					if (s != null)
					{
						Object o = ProfileSerializer.deserialize(s);
						if (o != null)
						{
							l.Add(o);
						}
					}
				} while (offset < cString.Length - 1 && offset >= 0);
			}
			return l;
		}

        /// <summary>
        /// Cuts of the part of the string that belongs to the CHOICES marker.
        /// </summary>
        /// <param name="cString"></param>
        /// <returns>Extracted part.</returns>
        internal static String findChoices(String cString)
        {
            // Depth starts at 1 for the first '{'. The scan returns that brace through its
            // matching '}'. For "CHOICES{{a}{b}}x", depth runs 2,1,2,1,0 and ends at index 14, so
            // Substring(7, 8) yields "{{a}{b}}". Unbalanced input returns null.
            int openedBrackets = 1;
            int i = cString.IndexOf("{") + 1;
            for (int j = i; j < cString.Length; j++)
            {
                openedBrackets += cString[j] == '{' ? 1 : cString[j] == '}' ? -1 : 0;
                if (openedBrackets == 0)
                {
                    return cString.Substring(i - 1, j - (i - 2)); //includes '{' '}' marks
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the end of the first object description within the specified string
        /// </summary>
        /// <param name="code">The string to describe the object</param>
        /// <returns>The index after the first '}' which is not within a sub object description</returns>
        internal static int findStart(String code)
        {
            // For "{a{b}}|n", depth goes 1,2,1,0 at index 5, so the result is 6. A closing char
            // seen before any opening makes depth -1, not 0, so it does not end the scan.
            Int32 i = 0;
            Int32 stop = -1;
            int opened = 0;
            for (; i < code.Length && stop < 0; i++)
            {
                if (code[i] == ProfileSerializer.OPENING)
                {
                    opened++;
                }
                else if (code[i] == ProfileSerializer.CLOSING)
                {
                    opened--;
                }
                //cut off before all subelements are parsed
                if (code[i] == ProfileSerializer.CLOSING && opened == 0)
                {
                    stop = i;
                }
            }
            return stop + 1;
        }

        /// <summary>
        /// Choices that are the same reference as value are skipped, because the constructor
        /// re-adds the value on parse. Object != compares references, so an equal but distinct copy
        /// is still written.
        /// </summary>
        public override String ToString()
        {
            String rtn = String.Concat(ProfileSerializer.serialize(value), DELIMITER, name, DELIMITER, description, DELIMITER, version, DELIMITER, "CHOICES", ProfileSerializer.OPENING);
            foreach (Object o in choices)
            {
                if (o != value)
                {
                    rtn += ProfileSerializer.serialize(o);
                }
            }
            rtn += ProfileSerializer.CLOSING;
            return rtn;
        }
        
        /// <summary>
        /// Choices are matched by runtime type full name, not by Equals. With own [A1,B1] and new
        /// [B2,C2], C2 is appended, A1 is removed and B1 becomes Replacer. A value of type A is
        /// then redirected to B1. An empty new list removes every choice and leaves Replacer null.
        /// </summary>
        protected override void doUpdate(IProperty newProp)
        {
            if (newProp is ChoiceProperty)
            {
                List<Object> newChoices = ((ChoiceProperty)newProp).choices;
                List<Object> addChoises = new List<object>();
                foreach (Object o in newChoices)
                {
                    bool found = false;
                    foreach (Object choice in this.choices)
                    {
                        string n = o.GetType().FullName;
                        string c = choice.GetType().FullName;
                        if (n.Equals(c))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        addChoises.Add(o);
                    }
                }
                // Added choices join before the removal pass, so they always match newChoices and
                // are kept.
                choices.AddRange(addChoises);

                List<Object> RemoveChoices = new List<object>();
                Object Replacer = null;
                foreach (Object o in this.choices)
                {
                    bool ok = true;
                    foreach (Object choice in newChoices)
                    {
                        string n = choice.GetType().FullName;
                        string c = o.GetType().FullName;
                        if (n.Equals(c))
                        {
                            ok = false;
                            break;
                        }
                    }

                    if (ok)
                    {
                        RemoveChoices.Add(o);
                    }
                    else
                    {
                        if (Replacer == null)
                        {
                            Replacer = o;
                        }
                    }
                }

                foreach (Object o in RemoveChoices)
                {
                    this.choices.Remove(o);
                    if (this.value != null && this.value.GetType().FullName.Equals(o.GetType().FullName))
                    {
                        // The field is assigned directly rather than through set.
                        this.value = Replacer; //to effectively do a redirect
                    }
                }
            }
        }
    }
}
