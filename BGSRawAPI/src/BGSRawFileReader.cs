using System;
using System.IO;

namespace BGSRawAPI
{
    /// <summary>
    /// Reads a .bgms file written by BGSRawFileWriter. The index is read when the file is opened;
    /// the peaks of a scan are read from the file when asked for. Scans count from 0.
    /// </summary>
    public class BGSRawFileReader
    {
        private readonly string path;
        private readonly FileStream stream;
        private readonly BinaryReader reader;
        private readonly long[] peakPositions;
        private readonly double[] rts;
        private readonly MSLevel[] msLevels;
        private readonly bool[] centroided;
        private readonly PrecursorSelection[][] precursorSelections;

        /// <summary>
        /// Opens the file; only its first scanCount scans are read, all of them with -1.
        /// </summary>
        public BGSRawFileReader(string path, int scanCount)
        {
            this.path = path;
            stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            reader = new BinaryReader(stream);
            if (reader.ReadInt32() != BGSRawFileWriter.MAGIC)
            {
                stream.Close();
                throw new InvalidDataException(path + " is no .bgms file");
            }

            stream.Seek(-sizeof(long), SeekOrigin.End);
            stream.Seek(reader.ReadInt64(), SeekOrigin.Begin);
            int count = reader.ReadInt32();
            if (scanCount >= 0)
            {
                count = Math.Min(count, scanCount);
            }
            peakPositions = new long[count];
            rts = new double[count];
            msLevels = new MSLevel[count];
            centroided = new bool[count];
            precursorSelections = new PrecursorSelection[count][];
            for (int i = 0; i < count; i++)
            {
                peakPositions[i] = reader.ReadInt64();
                rts[i] = reader.ReadDouble();
                msLevels[i] = (MSLevel)reader.ReadByte();
                centroided[i] = reader.ReadBoolean();
                precursorSelections[i] = new PrecursorSelection[reader.ReadInt32()];
                for (int j = 0; j < precursorSelections[i].Length; j++)
                {
                    PrecursorSelection selection = new PrecursorSelection(reader.ReadSingle(), reader.ReadSingle());
                    selection.PrecursorMass = reader.ReadSingle();
                    selection.PrecursorCharge = reader.ReadUInt16();
                    precursorSelections[i][j] = selection;
                }
            }
        }

        public int getNrOfScans()
        {
            return rts.Length;
        }

        public double getRT(int scanIndex)
        {
            return rts[scanIndex];
        }

        public double[] getRTs()
        {
            return (double[])rts.Clone();
        }

        public MSLevel getMSLevel(int scanIndex)
        {
            return msLevels[scanIndex];
        }

        public bool IsCentroidScan(int scanIndex)
        {
            return centroided[scanIndex];
        }

        public PrecursorSelection[] getPrecursorInfo(int scanIndex)
        {
            return precursorSelections[scanIndex];
        }

        /// <summary>
        /// The precursor selections of every scan, by scan index.
        /// </summary>
        public PrecursorSelection[][] getPrecursorInfos()
        {
            return precursorSelections;
        }

        /// <summary>
        /// The peaks of the scan: row 0 m/z, row 1 intensity.
        /// </summary>
        public float[,] getScan(int scanIndex)
        {
            lock (stream)
            {
                stream.Seek(peakPositions[scanIndex], SeekOrigin.Begin);
                int count = reader.ReadInt32();
                float[,] scan = new float[2, count];
                for (int i = 0; i < count; i++)
                {
                    scan[0, i] = reader.ReadSingle();
                    scan[1, i] = reader.ReadSingle();
                }
                return scan;
            }
        }

        public double[,] getScanAsDouble(int scanIndex)
        {
            float[,] scan = getScan(scanIndex);
            double[,] result = new double[2, scan.GetLength(1)];
            for (int i = 0; i < scan.GetLength(1); i++)
            {
                result[0, i] = scan[0, i];
                result[1, i] = scan[1, i];
            }
            return result;
        }

        public void Close()
        {
            reader.Close();
        }

        /// <summary>
        /// Closes the file and deletes it, for the temporary files of a search.
        /// </summary>
        public void CloseAndDeleteBGMSFile()
        {
            Close();
            File.Delete(path);
        }
    }
}
