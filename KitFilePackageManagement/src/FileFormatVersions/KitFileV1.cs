/*
 * Writes a DataTable and a string dictionary into one file as two separately encrypted blocks, and
 * reads either block back. build encrypts the tab-separated rows and the key=value metadata with
 * CryptoWriter, then StreamToFile appends each block as an 8-byte length followed by its bytes,
 * data first. getDictionary skips the data block by its length to decrypt the metadata, while
 * getKitReader returns a reader over the data block. Writer and readers derive the same key and
 * vector from SEED1 and SEED2.
 */
namespace KitFilePackageManagement.FileFormatVersions
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using CryptoStream_NS;
    using ProteomicsTransferObjects;
    using ReaderInterface;

    internal class KitFileV1
    {
        /// <summary>
        /// Seeds passed to getKey and getVector; changing either gives different key bytes, so
        /// files written before the change would no longer decrypt here.
        /// </summary>
        internal static readonly int SEED1 = -709099972;
        internal static readonly int SEED2 = 1908397704;
        /// <summary>
        /// Replaces '\n' inside metadata values so each entry stays on one encrypted line;
        /// getDictionary maps it back to '\n'.
        /// </summary>
        internal static readonly char NLCHAR = (char)28;

        /// <summary>
        /// Reads the metadata of test.kit and prints every decrypted line of its data block,
        /// starting with the column header row.
        /// </summary>
        static void Main()
        {
            var metadata = new Dictionary<string, string>();
            metadata.Add(KitFileManager.STATUS, "DEPRECATED");
            getDictionary("test.kit");
            IReader reader = getKitReader("test.kit");
            string res = "";
            while ((res = reader.ReadLine()) != null)
            {
                Console.WriteLine(res);
            }
        }

        internal static void build(DataTable data, Dictionary<string, string> meta, string destination)
        {
            MemoryStream dataStream = new MemoryStream();
            MemoryStream metaStream = new MemoryStream();
            CryptoWriter dataWriter = new CryptoWriter(getKey(SEED1), getVector(SEED2), dataStream);
            // encrypted stream
            string line = "";

            // Header line: column names joined by tabs, so columns A and B give "A\tB".
            for (int count = 0; count < data.Columns.Count; count++)
            {
                line += (count > 0 ? "\t" : "");
                line += data.Columns[count].ColumnName;
            }

            dataWriter.WriteLine(line);

            for (int row = 0; row < data.Rows.Count; row++)
            {
                line = "";
                for (int col = 0; col < data.Rows[row].ItemArray.Length; col++)
                {
                    line += (col > 0 ? "\t" : "");
                    line += data.Rows[row].ItemArray[col].ToString();
                }

                dataWriter.WriteLine(line);
            }
            // Finalises the encrypted data before the memory stream is measured and copied into
            // the file.
            dataWriter.FlushFinal();
            CryptoWriter metaWriter = new CryptoWriter(getKey(SEED1), getVector(SEED2), metaStream);
            foreach (KeyValuePair<string, string> item in meta)
            {
                string v = item.Value.Replace('\n', NLCHAR);
                metaWriter.WriteLine(item.Key + "=" + v);
            }
            metaWriter.FlushFinal();

            {
                // Resulting layout is [8-byte length][data][8-byte length][meta]; a 48-byte data
                // block puts the second length at offset 56.
                Stream stream = File.Open(destination, FileMode.Create);
                StreamToFile(dataStream, stream);
                StreamToFile(metaStream, stream);
                metaStream.Close();
                dataStream.Close();
                dataWriter.Close();
                metaWriter.Close();
                stream.Close();
            }
        }

        internal static Dictionary<string, string> getDictionary(string destination)
        {
            Dictionary<string, string> meta = new Dictionary<string, string>();
            FileStream fs = null;
            try
            {
                MemoryStream stream = new MemoryStream();
                fs = File.Open(destination, FileMode.Open);
                // The first prefix is the data block's length, so seeking past that many bytes
                // lands on the metadata's own length prefix.
                long size = readLong(read(fs, 8));
                fs.Seek(size, SeekOrigin.Current);
                size = readLong(read(fs, 8));
                byte[] buffer = new byte[size];
                fs.Read(buffer, 0, buffer.Length);
                stream.Write(buffer, 0, buffer.Length);
                stream.Seek(0, SeekOrigin.Begin);
                CryptoReader metaReader = new CryptoReader(getKey(SEED1), getVector(SEED2), stream);
                string line = "";
                while ((line = metaReader.ReadLine()) != null)
                {
                    // Splits at the first '=', so a value may itself contain '='; a line without
                    // '=' gives index -1 and Substring throws.
                    int index = line.IndexOf('=');
                    string key = line.Substring(0, index);
                    string value = line.Substring(index + 1, line.Length - index - 1);
                    value = value.Replace(NLCHAR, '\n');
                    meta.Add(key, value);
                }
                stream.Close();
                fs.Close();
                metaReader.Close();
            }
            catch (Exception)
            {
                // Any failure, such as a missing file, a malformed line or a duplicate key
                // rejected by Add, yields a dictionary holding only STATUS=DEPRECATED.
                if (fs != null) { fs.Close(); }
                meta = new Dictionary<string, string>();
                meta.Add(KitFileManager.STATUS, "DEPRECATED");
            }
            return meta;
        }

        internal static IReader getKitReader(string destination)
        {
            MemoryStream stream = null;
            FileStream fs = null;
            CryptoReader metaReader = null;
            try
            {
                stream = new MemoryStream();
                fs = File.Open(destination, FileMode.Open);
                // Only the first prefix is read; the metadata block after the data is never
                // touched here.
                long size = readLong(read(fs, 8));
                byte[] buffer = new byte[size];
                fs.Read(buffer, 0, buffer.Length);
                stream.Write(buffer, 0, buffer.Length);
                stream.Seek(0, SeekOrigin.Begin);
                fs.Close();
                metaReader = new CryptoReader(getKey(SEED1), getVector(SEED2), stream);
                // The first decrypted line is read only as a probe: if it throws, control moves to
                // the fallback below.
                metaReader.ReadLine();
                // ToArray copies the whole buffer regardless of the current position, so the
                // returned reader starts again at the header line.
                MemoryStream newStream = new MemoryStream(stream.ToArray());
                metaReader.Close();
                metaReader = new CryptoReader(getKey(SEED1), getVector(SEED2), newStream);
                return metaReader;
            }
            catch
            {
                if (stream != null) { stream.Close(); }
                if (fs != null) { fs.Close(); }
                if (metaReader != null) { metaReader.Close(); }
            }

            try
            {
                // Fallback hands the file path straight to CryptoReader, reads one line as a probe
                // and calls Reset before returning it; null is returned when both attempts fail.
                metaReader = new CryptoReader(getKey(SEED1), getVector(SEED2), destination);
                metaReader.ReadLine();
                metaReader.Reset();
                return metaReader;
            }
            catch
            {
                if (metaReader != null) { metaReader.Close(); }
            }

            return null;
        }

        private static void StreamToFile(MemoryStream stream, Stream fileStream)
        {
            stream.Seek(0, SeekOrigin.Begin); // Move to beginning
            long size = stream.Length;
            // The length goes through toByte and back through readLong, giving the same value, and
            // is written ahead of the block bytes.
            byte[] b = toByte(size);
            size = readLong(b);
            fileStream.Write(b, 0, b.Length);
            b = new byte[size];
            stream.Read(b, 0, b.Length);
            fileStream.Write(b, 0, b.Length);
        }

        private static byte[] getKey(int seed)
        {
            byte[] key = new byte[32];
            // A seeded Random gives the same sequence for the same seed, so build and both readers
            // derive identical bytes; Next(255) keeps each byte in 0 to 254.
            Random random = new Random(seed);
            for (byte b = 1; b <= key.Length; b++)
            {
                key[b - 1] = (byte)random.Next(255);
            }
            return key;
        }

        private static byte[] getVector(int seed)
        {
            byte[] vector = new byte[16];
            Random random = new Random(seed);
            for (byte b = 1; b <= vector.Length; b++)
            {
                vector[b - 1] = (byte)random.Next(255);
            }
            return vector;
        }

        private static byte[] read(Stream stream, int size)
        {
            byte[] b = new byte[size];
            stream.Read(b, 0, b.Length);
            return b;
        }

        private static byte[] toByte(long i)
        {
            int size = sizeof(long); // size of long
            byte[] b = new byte[size];
            long[] value = { i };
            // BlockCopy keeps the machine's native byte order, and readLong reverses it the same
            // way.
            Buffer.BlockCopy(value, 0, b, 0, b.Length);
            return b;
        }

        private static long readLong(byte[] b)
        {
            int size = sizeof(long); // size of long
            long[] value = new long[1];
            Buffer.BlockCopy(b, 0, value, 0, size);
            return value[0];
        }
    }
}
