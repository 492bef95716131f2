/*
 * Extends the directory property with a file filter, written as a fifth field after the
 * StringProperty form: value¦name¦description¦version¦filter. A missing filter is written as an
 * empty field.
 */
using System;
namespace PropertiesManagerNS
{
    public class FileProperty : DirectoryProperty
    {
        private string fileFilter = "";

        public FileProperty(string v, string name, string fileFilter = null, string description = null, EnvironmentVariables.SoftwareVersionType version = EnvironmentVariables.SoftwareVersionType.None, string sortingKey = null) : base(v, name, description, version, sortingKey)
        {
            this.fileFilter = fileFilter;
        }

        public string getFileFilter()
        {
            return this.fileFilter;
        }

        internal static FileProperty parse(string line)
        {
            try
            {
                string[] split = line.Split('¦');
                var version = parseVersion(split[3]);
                // The constructor takes the filter before the description, so split[4] goes to
                // fileFilter and split[2] to description; an empty field becomes null.
                FileProperty sp = new FileProperty(split[0], split[1], string.IsNullOrEmpty(split[4]) ? null : split[4], string.IsNullOrEmpty(split[2]) ? null : split[2], version, null);
                return sp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override string ToString()
        {
            return base.ToString() +
                "¦" + (string.IsNullOrEmpty(fileFilter) ? "" : fileFilter);
        }
    }
}
