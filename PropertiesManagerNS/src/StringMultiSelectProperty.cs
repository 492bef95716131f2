/*
 * StringMultiSelectProperty is a string variant that writes selected values and choices as plain
 * text joined by ProfileSerializer.SPLIT_CHAR, instead of serializing each object. parse splits
 * the text back, so everything reloads as strings. The values block comes first, followed by name,
 * description, version and the CHOICES block.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EnvironmentVariables;
using PropertiesManagerNS.Serialization;

namespace PropertiesManagerNS
{
    public class StringMultiSelectProperty : ObjectMultiSelectProperty
    {

        public StringMultiSelectProperty(String[] selection, String name, String description = null, String[] choices = null,  SoftwareVersionType version = SoftwareVersionType.Any, String sortingKey = null) : base(selection, name, description, choices, version, sortingKey)
        {
            
        }

        internal static new StringMultiSelectProperty parse(String line)
        {
            try
            {
                int stop = findStart(line);

                string entry1 = line.Substring(stop + 1);
                // val ends with the closing brace and the delimiter after it. The Replace calls
                // below remove these.
                String val = line.Substring(0, stop + 1);

                String[] split = entry1.Split(AProperty<object>.DELIMITER);
                
                //version = v
                SoftwareVersionType ver = AProperty<object>.parseVersion(split[2]);

                // Replace removes every occurrence, so stored values must not contain these marker
                // strings.
                val = val.Replace("VALUES{", "");
                val = val.Replace("}" + DELIMITER, "");
                // An empty values block yields an empty selection rather than one empty string.
                String[] valueSplit = (!String.IsNullOrEmpty(val)) ? val.Split(ProfileSerializer.SPLIT_CHAR) : new string[0];

                String schemastring = line.Substring(line.LastIndexOf("CHOICES{"));

                schemastring = schemastring.Replace("CHOICES{", "");
                // Every '}' is removed, so choice strings must not contain one.
                schemastring = schemastring.Replace("}", "");

                // Without an emptiness check, an empty choices block splits into a single
                // empty-string choice.
                String[] choiceSplit = schemastring.Split(ProfileSerializer.SPLIT_CHAR);

                return new StringMultiSelectProperty(valueSplit, split[0], (String.IsNullOrEmpty(split[1])) ? null : split[1], choiceSplit, ver);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override string ToString()
        {
            String rtn = String.Concat("VALUES",ProfileSerializer.OPENING);

            String[] array = ((Object[])value).Select(x => x.ToString()).ToArray();
            String delim = "";
            // The separator is set after the first item, so none leads the list.
            for(Int32 i = 0; i < array.Length; i++)
            {
                rtn+= delim + array[i];
                delim = ProfileSerializer.SPLIT_CHAR + "";
            }

            rtn = rtn + ProfileSerializer.CLOSING + DELIMITER + name + DELIMITER + description + DELIMITER + version + DELIMITER + "CHOICES" + ProfileSerializer.OPENING;
            delim = "";
            // All choices are written, selected ones included, each through its ToString.
            foreach (Object o in choices)
            {
                rtn += delim + o.ToString();
                delim = ProfileSerializer.SPLIT_CHAR + "";
            }
            rtn += ProfileSerializer.CLOSING;
            return rtn;
        }
    }
}
