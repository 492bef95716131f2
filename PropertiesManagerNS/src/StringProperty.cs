/*
 * Holds a plain string setting in the form value¦name¦description¦version. A null description is
 * written empty and parsed back to null. The directory, file and auto-fill properties build on
 * this ToString.
 */
using EnvironmentVariables;
using System;

namespace PropertiesManagerNS
{
    public class StringProperty : AProperty<string>
    {
        public StringProperty(string v, string name, string description = null, EnvironmentVariables.SoftwareVersionType version = EnvironmentVariables.SoftwareVersionType.None, string sortingKey = null) : base(v, name, description, version, sortingKey)
        {
        }

        internal static StringProperty parse(string line)
        {
            try
            {
                string[] split = line.Split('¦');
                var version = parseVersion(split[3]);
                StringProperty sp = new StringProperty(split[0], split[1], string.IsNullOrEmpty(split[2]) ? null : split[2], version, null);
                return sp;
            }
            catch (Exception)
            {
                // Fewer than four fields, or any other failure, gives null.
                return null;
            }
        }

        public override string ToString()
        {
            return value + "¦" + name + "¦" + description + "¦" + version;
        }

        /// <summary>
        /// There is no extra state, so update copies only the name, description, sorting key and
        /// version, not the value.
        /// </summary>
        protected override void doUpdate(IProperty newProp)
        {
        }
    }
}
