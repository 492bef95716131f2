using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CryptoStream_NS
{
    /// <summary>
    /// Writes UTF-8 text lines encrypted with AES (256-bit key, 128-bit IV, CBC, PKCS7 padding).
    /// CryptoReader reads them back with the same key and IV.
    /// </summary>
    public class CryptoWriter
    {
        private readonly StreamWriter writer;
        private readonly CryptoStream cryptoStream;

        /// <summary>
        /// Creates or overwrites the file; Close closes it.
        /// </summary>
        public CryptoWriter(byte[] key, byte[] iv, string path)
        {
            this.cryptoStream = new CryptoStream(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None), createEncryptor(key, iv), CryptoStreamMode.Write, false);
            this.writer = new StreamWriter(this.cryptoStream, new UTF8Encoding(false));
        }

        /// <summary>
        /// Writes into the target from its current position. The target stays open after Close,
        /// so e.g. a MemoryStream can be read afterwards.
        /// </summary>
        public CryptoWriter(byte[] key, byte[] iv, Stream target)
        {
            this.cryptoStream = new CryptoStream(target, createEncryptor(key, iv), CryptoStreamMode.Write, true);
            this.writer = new StreamWriter(this.cryptoStream, new UTF8Encoding(false));
        }

        /// <summary>
        /// The 32-byte key made from a seed: the first 32 values of System.Random(seed).Next(255).
        /// </summary>
        internal static byte[] getKey(int seed)
        {
            return getRandomBytes(seed, 32);
        }

        /// <summary>
        /// The 16-byte IV made from a seed: the first 16 values of System.Random(seed).Next(255).
        /// </summary>
        internal static byte[] getVector(int seed)
        {
            return getRandomBytes(seed, 16);
        }

        /// <summary>
        /// A stream that encrypts what is written to it into the target; closing it closes the
        /// target. The object is a System.Security.Cryptography.CryptoStream.
        /// </summary>
        public static Stream getCreatingCryptoStream(byte[] key, byte[] iv, Stream target)
        {
            return new CryptoStream(target, createEncryptor(key, iv), CryptoStreamMode.Write);
        }

        /// <summary>
        /// A UTF-8 text writer into a new encrypted file, keyed by getKey(seed1) and
        /// getVector(seed2). Its BaseStream is the CryptoStream.
        /// </summary>
        public static StreamWriter getCryptoStreamWriter(int seed1, int seed2, string path)
        {
            Stream file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
            return new StreamWriter(getCreatingCryptoStream(getKey(seed1), getVector(seed2), file), new UTF8Encoding(false));
        }

        public void WriteLine(string line)
        {
            this.writer.WriteLine(line);
        }

        /// <summary>
        /// Hands the written text to the cipher. The last incomplete block stays back until
        /// FlushFinal or Close.
        /// </summary>
        public void Flush()
        {
            this.writer.Flush();
        }

        /// <summary>
        /// Writes the last padded block. Nothing can be written after it.
        /// </summary>
        public void FlushFinal()
        {
            this.writer.Flush();
            if (!this.cryptoStream.HasFlushedFinalBlock)
            {
                this.cryptoStream.FlushFinalBlock();
            }
        }

        /// <summary>
        /// Writes the last block if FlushFinal has not, and closes the file a path was given for.
        /// </summary>
        public void Close()
        {
            this.writer.Close();
        }

        internal static ICryptoTransform createEncryptor(byte[] key, byte[] iv)
        {
            using (Aes aes = createAes())
            {
                return aes.CreateEncryptor(key, iv);
            }
        }

        internal static ICryptoTransform createDecryptor(byte[] key, byte[] iv)
        {
            using (Aes aes = createAes())
            {
                return aes.CreateDecryptor(key, iv);
            }
        }

        private static Aes createAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        private static byte[] getRandomBytes(int seed, int count)
        {
            byte[] bytes = new byte[count];
            Random random = new Random(seed);
            for (int i = 0; i < count; i++)
            {
                bytes[i] = (byte)random.Next(255);
            }
            return bytes;
        }
    }
}
