/*
 * Marks a string property as a directory path. It shares StringProperty's four-field text form and
 * update behaviour, and parse differs only in building a DirectoryProperty, so the type survives a
 * round trip.
 */
using System;

namespace PropertiesManagerNS
{
    public class DirectoryProperty : StringProperty
    {
        public DirectoryProperty(string v, string name, string description = null, EnvironmentVariables.SoftwareVersionType version = EnvironmentVariables.SoftwareVersionType.None, string sortingKey = null) : base(v, name, description, version, sortingKey)
        {
        }

        internal static DirectoryProperty parse(string line)
        {
            try
            {
                string[] split = line.Split('¦');
                var version = parseVersion(split[3]);
                DirectoryProperty sp = new DirectoryProperty(split[0], split[1], string.IsNullOrEmpty(split[2]) ? null : split[2], version, null);
                return sp;
            }
            catch (Exception)
            {
                // Short lines or any other failure return null.
                return null;
            }
        }
    }
}
