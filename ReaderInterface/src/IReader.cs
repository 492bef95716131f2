using EnvironmentVariables;

namespace ReaderInterface
{
    /// <summary>
    /// Reads a table line by line, e.g. the rows of a kit file, and can be tagged with the source
    /// it reads from.
    /// </summary>
    public interface IReader
    {
        /// <summary>
        /// The next line, or null at the end.
        /// </summary>
        string ReadLine();

        void Close();

        /// <summary>
        /// The unique ID of the source, e.g. of a kit file.
        /// </summary>
        void setSource(string source);

        void setSourcePath(string path);

        void setSourceName(string name);

        void setSourceType(string type);

        /// <summary>
        /// The software version the source was made for.
        /// </summary>
        void setSourceUsedSoftwareVersion(SoftwareVersionType version);
    }
}
