using System.IO;
using System.IO.Compression;
using System.Text;
using EnvironmentVariables;
using ReaderInterface;

namespace CryptoStream_NS
{
    /// <summary>
    /// Reads the UTF-8 text lines of a gzip stream, e.g. the decrypted table block of a kit file.
    /// </summary>
    public class ZipReader : IReader
    {
        private readonly StreamReader reader;

        private string sourceID;
        private string sourcePath;
        private string sourceName;
        private string sourceType;
        private SoftwareVersionType sourceVersion;

        /// <summary>
        /// Reads from the source's current position; Close closes the source.
        /// </summary>
        public ZipReader(Stream source)
        {
            this.reader = new StreamReader(new GZipStream(source, CompressionMode.Decompress), Encoding.UTF8);
        }

        /// <summary>
        /// The next line, or null at the end.
        /// </summary>
        public string ReadLine()
        {
            return this.reader.ReadLine();
        }

        public void Close()
        {
            this.reader.Close();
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
