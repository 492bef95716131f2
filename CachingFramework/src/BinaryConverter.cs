using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace CachingFramework
{
    /// <summary>
    /// Turns values into bytes and back for the program's binary files and caches. Numbers are
    /// little-endian as BitConverter gives them; strings are UTF-16 (two bytes per character)
    /// without a length, so writers put the byte length in front; objects go through the
    /// BinaryFormatter.
    /// </summary>
    public static class BinaryConverter
    {
        public static byte[] toByte(this int value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] toByte(this uint value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] toByte(this long value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] toByte(this ushort value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] toByte(this float value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] toByte(this double value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] toByte(this bool value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// One byte.
        /// </summary>
        public static byte[] toByte(this byte value)
        {
            return new byte[] { value };
        }

        /// <summary>
        /// UTF-16, two bytes per character.
        /// </summary>
        public static byte[] toByte(this string value)
        {
            return Encoding.Unicode.GetBytes(value);
        }

        /// <summary>
        /// The object as the BinaryFormatter writes it; it must be serializable.
        /// </summary>
        public static byte[] objectToByte(this object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return stream.ToArray();
            }
        }

        public static void write(this Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Reads length bytes into the front of buffer and returns buffer. A null or shorter
        /// buffer is replaced by a new one of that length. Throws EndOfStreamException if the
        /// stream ends first.
        /// </summary>
        public static byte[] read(Stream stream, ref byte[] buffer, int length)
        {
            if (buffer == null || buffer.Length < length)
            {
                buffer = new byte[length];
            }
            int done = 0;
            while (done < length)
            {
                int n = stream.Read(buffer, done, length - done);
                if (n <= 0)
                {
                    throw new EndOfStreamException("Expected " + length + " bytes, the stream ended after " + done);
                }
                done += n;
            }
            return buffer;
        }

        public static int readInt(this Stream stream)
        {
            return BitConverter.ToInt32(readBytes(stream, sizeof(int)), 0);
        }

        /// <summary>
        /// From the first four bytes.
        /// </summary>
        public static int readInt(this byte[] data)
        {
            return BitConverter.ToInt32(data, 0);
        }

        public static uint readUInt(this Stream stream)
        {
            return BitConverter.ToUInt32(readBytes(stream, sizeof(uint)), 0);
        }

        public static long readLong(this Stream stream)
        {
            return BitConverter.ToInt64(readBytes(stream, sizeof(long)), 0);
        }

        /// <summary>
        /// From the first eight bytes.
        /// </summary>
        public static long readLong(this byte[] data)
        {
            return BitConverter.ToInt64(data, 0);
        }

        public static ushort readUShort(this Stream stream)
        {
            return BitConverter.ToUInt16(readBytes(stream, sizeof(ushort)), 0);
        }

        public static float readFloat(this Stream stream)
        {
            return BitConverter.ToSingle(readBytes(stream, sizeof(float)), 0);
        }

        public static double readDouble(this Stream stream)
        {
            return BitConverter.ToDouble(readBytes(stream, sizeof(double)), 0);
        }

        public static bool readBool(this Stream stream)
        {
            return BitConverter.ToBoolean(readBytes(stream, sizeof(bool)), 0);
        }

        public static byte readByte(this Stream stream)
        {
            return readBytes(stream, 1)[0];
        }

        /// <summary>
        /// Reads a string of length bytes (twice its character count).
        /// </summary>
        public static string readString(this Stream stream, int length)
        {
            return Encoding.Unicode.GetString(readBytes(stream, length));
        }

        /// <summary>
        /// The string in the first length bytes.
        /// </summary>
        public static string readString(this byte[] data, int length)
        {
            return Encoding.Unicode.GetString(data, 0, length);
        }

        public static string readString(this byte[] data)
        {
            return Encoding.Unicode.GetString(data);
        }

        /// <summary>
        /// Reads an object of length bytes that objectToByte wrote.
        /// </summary>
        /// <param name="type">The type expected, or null for any.</param>
        public static object readObject(this Stream stream, int length, Type type)
        {
            return readObject(readBytes(stream, length), type);
        }

        /// <summary>
        /// Reads an object that objectToByte wrote from the stream's current position.
        /// </summary>
        /// <param name="type">The type expected, or null for any.</param>
        public static object readObject(this Stream stream, Type type)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new BindChanger();
            return checkType(formatter.Deserialize(stream), type);
        }

        /// <summary>
        /// The object that objectToByte wrote; null for no data. Types that have moved to another
        /// assembly since writing are found by BindChanger.
        /// </summary>
        /// <param name="type">The type expected, or null for any. An object of another type
        /// throws an InvalidCastException.</param>
        public static object readObject(byte[] data, Type type)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream(data))
            {
                return readObject(stream, type);
            }
        }

        private static object checkType(object value, Type type)
        {
            if (type != null && value != null && !type.IsInstanceOfType(value))
            {
                throw new InvalidCastException("Expected " + type.FullName + " but read " + value.GetType().FullName);
            }
            return value;
        }

        private static byte[] readBytes(Stream stream, int length)
        {
            byte[] buffer = null;
            return read(stream, ref buffer, length);
        }
    }
}
