/*
 * Holds an arbitrary object, written through ProfileSerializer in front of name, description and
 * version. parse splits the line at the last '}' to separate the serialized object from the
 * trailing fields.
 */
using System;
using EnvironmentVariables;
using PropertiesManagerNS.Serialization;

namespace PropertiesManagerNS
{
    public class ObjectProperty : AProperty<object>
    {
        public ObjectProperty(object v, string name, string description = null, EnvironmentVariables.SoftwareVersionType version = EnvironmentVariables.SoftwareVersionType.None, string sortingKey = null) : base(v, name, description, version, sortingKey)
        {
        }

        internal static ObjectProperty parse(string line)
        {
            try
            {
                // lastpart starts with the '}' itself, so split[0] is "}" and the name,
                // description and version sit at indices 1 to 3.
                string lastpart = line.Substring(line.LastIndexOf('}'));
                string firstPart = line.Substring(0, line.LastIndexOf('}') + 1);
                string[] split = lastpart.Split('¦');
                var version = parseVersion(split[3]);
                ObjectProperty sp = new ObjectProperty(ProfileSerializer.deserialize(firstPart), split[1], string.IsNullOrEmpty(split[2]) ? null : split[2], version, null);
                return sp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override string ToString()
        {
            return ProfileSerializer.serialize(this.value, "") + "¦" + name + "¦" + description + "¦" + version;
        }

        /// <summary>
        /// There is nothing extra to copy, so update changes only the metadata.
        /// </summary>
        protected override void doUpdate(IProperty newProp)
        {
        }
    }
}
