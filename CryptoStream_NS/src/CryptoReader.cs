using System.IO;
using System.Security.Cryptography;
using System.Text;
using EnvironmentVariables;
using ReaderInterface;

namespace CryptoStream_NS
{
    /// <summary>
    /// Reads the text lines CryptoWriter wrote, with the same key and IV.
    /// </summary>
    public class CryptoReader : IReader
    {
        private readonly byte[] key;
        private readonly byte[] iv;
        private readonly Stream source;
        private readonly long startPosition;
        private readonly bool ownsSource;
        private StreamReader reader;

        private string sourceID;
        private string sourcePath;
        private string sourceName;
        private string sourceType;
        private SoftwareVersionType sourceVersion;

        /// <summary>
        /// Reads the whole file; Close closes it.
        /// </summary>
        public CryptoReader(byte[] key, byte[] iv, string path)
            : this(key, iv, new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read), true)
        {
        }

        /// <summary>
        /// Reads from the source's current position to its end. Close leaves the source open
        /// unless CloseSourceStreamOnClosing is set.
        /// </summary>
        public CryptoReader(byte[] key, byte[] iv, Stream source)
            : this(key, iv, source, false)
        {
        }

        private CryptoReader(byte[] key, byte[] iv, Stream source, bool ownsSource)
        {
            this.key = key;
            this.iv = iv;
            this.source = source;
            this.ownsSource = ownsSource;
            this.startPosition = source.CanSeek ? source.Position : 0;
            this.reader = createReader(key, iv, source, true);
        }

        /// <summary>
        /// Whether Close also closes the stream given to the constructor. A file given by its
        /// path is always closed.
        /// </summary>
        public bool CloseSourceStreamOnClosing { get; set; }

        /// <summary>
        /// A stream that decrypts what it reads from the source; closing it closes the source.
        /// The object is a System.Security.Cryptography.CryptoStream.
        /// </summary>
        public static Stream getReadingCryptoStream(byte[] key, byte[] iv, Stream source)
        {
            return new CryptoStream(source, CryptoWriter.createDecryptor(key, iv), CryptoStreamMode.Read);
        }

        /// <summary>
        /// A UTF-8 text reader over the decrypted source, keyed by CryptoWriter.getKey(seed1) and
        /// CryptoWriter.getVector(seed2), as CryptoWriter.getCryptoStreamWriter writes it.
        /// </summary>
        /// <param name="closeSourceStreamOnClosing">Whether closing the reader closes the source.</param>
        public static StreamReader getCryptoStreamReader(int seed1, int seed2, Stream source, bool closeSourceStreamOnClosing)
        {
            return createReader(CryptoWriter.getKey(seed1), CryptoWriter.getVector(seed2), source, !closeSourceStreamOnClosing);
        }

        /// <summary>
        /// The next line, or null at the end. Throws CryptographicException if the data was not
        /// written with this key and IV.
        /// </summary>
        public string ReadLine()
        {
            return this.reader.ReadLine();
        }

        /// <summary>
        /// The rest of the text.
        /// </summary>
        public string ReadToEnd()
        {
            return this.reader.ReadToEnd();
        }

        /// <summary>
        /// Starts reading again where the constructor found the source; it must be seekable.
        /// </summary>
        public void Reset()
        {
            closeReader();
            this.source.Position = this.startPosition;
            this.reader = createReader(this.key, this.iv, this.source, true);
        }

        public void Close()
        {
            closeReader();
            if (this.ownsSource || this.CloseSourceStreamOnClosing)
            {
                this.source.Close();
            }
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

        private void closeReader()
        {
            try
            {
                this.reader.Close();
            }
            catch (CryptographicException)
            {
                // Closing before the end makes the cipher try to finish an incomplete block; the
                // text read so far is unaffected.
            }
        }

        private static StreamReader createReader(byte[] key, byte[] iv, Stream source, bool leaveSourceOpen)
        {
            Stream decrypted = new CryptoStream(source, CryptoWriter.createDecryptor(key, iv), CryptoStreamMode.Read, leaveSourceOpen);
            return new StreamReader(decrypted, Encoding.UTF8);
        }
    }
}
