using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BGSRawAPI
{
    /// <summary>
    /// Writes a .bgms file (outputPath + ".bgms"): a header with the run's meta data, the peaks of
    /// each scan as they are flushed, and at Finalize an index of the scans (position of the
    /// peaks, retention time, MS level, centroid flag, precursor selections) followed by the
    /// position of the index. The index follows CustomOrder when one is set, so precursor
    /// selections changed before Finalize are the ones written.
    /// </summary>
    public class BGSRawFileWriter
    {
        internal const int MAGIC = 0x534D4742;

        /// <summary>
        /// The scans added, in index order once the file is finalized.
        /// </summary>
        public readonly List<ScanEvent> scanEvents = new List<ScanEvent>();

        private readonly List<ScanEvent> pending = new List<ScanEvent>();
        private readonly Dictionary<ScanEvent, long> peakPositions = new Dictionary<ScanEvent, long>();
        private readonly BinaryWriter writer;
        private readonly bool keepPeaksInMemory;
        private readonly bool buffered;

        public BGSRawFileWriter(string vendor, string instrument, string serialNumber, DateTime runDate, BGMSMethodType methodType,
            string rawFilePath, string outputPath, bool keepPeaksInMemory, bool buffered)
        {
            this.keepPeaksInMemory = keepPeaksInMemory;
            this.buffered = buffered;
            writer = new BinaryWriter(new FileStream(outputPath + ".bgms", FileMode.Create, FileAccess.Write));
            writer.Write(MAGIC);
            writer.Write(vendor ?? "");
            writer.Write(instrument ?? "");
            writer.Write(serialNumber ?? "");
            writer.Write(runDate.Ticks);
            writer.Write((int)methodType);
            writer.Write(rawFilePath ?? "");
        }

        /// <summary>
        /// The order of the scans in the finished file; the order of adding when null.
        /// </summary>
        public IComparer<ScanEvent> CustomOrder { get; set; }

        /// <summary>
        /// Keeps the scan until the next Flush, or writes its peaks at once when the writer is not
        /// buffered.
        /// </summary>
        public void AddScan(ScanEvent scanEvent)
        {
            scanEvents.Add(scanEvent);
            pending.Add(scanEvent);
            if (!buffered)
            {
                Flush();
            }
        }

        /// <summary>
        /// Writes the peaks (count, then m/z and intensity of each) of the scans added since the
        /// last flush; the scans let go of their peaks unless the writer keeps them in memory.
        /// </summary>
        public void Flush()
        {
            foreach (ScanEvent scanEvent in pending)
            {
                peakPositions[scanEvent] = writer.BaseStream.Position;
                int count = scanEvent.Scan.GetLength(1);
                writer.Write(count);
                for (int i = 0; i < count; i++)
                {
                    writer.Write(scanEvent.Scan[0, i]);
                    writer.Write(scanEvent.Scan[1, i]);
                }
                if (!keepPeaksInMemory)
                {
                    scanEvent.Scan = null;
                }
            }
            pending.Clear();
            writer.Flush();
        }

        /// <summary>
        /// Writes the remaining peaks and the index, and closes the file. With
        /// keepAcquisitionOrder the scans stay in the order they were added whatever CustomOrder
        /// says.
        /// </summary>
        public void Finalize(bool keepAcquisitionOrder)
        {
            Flush();
            if (CustomOrder != null && !keepAcquisitionOrder)
            {
                List<ScanEvent> sorted = scanEvents.OrderBy(e => e, CustomOrder).ToList();
                scanEvents.Clear();
                scanEvents.AddRange(sorted);
            }
            long indexPosition = writer.BaseStream.Position;
            writer.Write(scanEvents.Count);
            foreach (ScanEvent scanEvent in scanEvents)
            {
                writer.Write(peakPositions[scanEvent]);
                writer.Write(scanEvent.RT);
                writer.Write((byte)scanEvent.MSLevel);
                writer.Write(scanEvent.IsCentroid);
                PrecursorSelection[] selections = scanEvent.PrecusorSelection ?? new PrecursorSelection[0];
                writer.Write(selections.Length);
                foreach (PrecursorSelection selection in selections)
                {
                    writer.Write(selection.StartMZ);
                    writer.Write(selection.EndMZ);
                    writer.Write(selection.PrecursorMass);
                    writer.Write(selection.PrecursorCharge);
                }
            }
            writer.Write(indexPosition);
            writer.Close();
        }
    }
}
