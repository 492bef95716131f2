using System.Collections.Generic;
using EnvironmentVariables;
using ReaderInterface;

namespace TableVersioningFramework
{
    /// <summary>
    /// Reads the rows of a TableUpdater as they were when it was made, cells joined by the
    /// separator.
    /// </summary>
    public class TableReader : IReader
    {
        private List<string[]> rows;
        private readonly string separator;
        private int next;

        private string sourceID;
        private string sourcePath;
        private string sourceName;
        private string sourceType;
        private SoftwareVersionType sourceVersion;

        internal TableReader(List<string[]> rows, string separator)
        {
            this.rows = rows;
            this.separator = separator;
        }

        /// <summary>
        /// The next line, or null at the end or after Close.
        /// </summary>
        public string ReadLine()
        {
            if (this.rows == null || this.next >= this.rows.Count)
            {
                return null;
            }
            return string.Join(this.separator, this.rows[this.next++]);
        }

        public void Close()
        {
            this.rows = null;
        }

        public void setSource(string source)
        {
            this.sourceID = source;
        }

        public void setSourcePath(string path)
        {
            this.sourcePath = path;
        }

        public void setSourceName(string name)
        {
            this.sourceName = name;
        }

        public void setSourceType(string type)
        {
            this.sourceType = type;
        }

        public void setSourceUsedSoftwareVersion(SoftwareVersionType version)
        {
            this.sourceVersion = version;
        }
    }
}
