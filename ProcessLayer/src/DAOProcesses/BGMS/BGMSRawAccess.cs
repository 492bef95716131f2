/*
 * Serves RawAccess queries from a BGSRawFileReader opened on the run's raw file path. Each method
 * that receives a scan index adds ScanOffset to it before calling the reader, so callers can work
 * in a shifted numbering. close drops the reader, after which IsValid reports false.
 */
using BGSRawAPI;
using Genesis.TransferObjects;
using System.Collections.Generic;

namespace ProcessLayer.DAOProcesses.BGMS
{
    public class BGMSRawAccess : RawAccess
    {
        private BGSRawFileReader reader;
        /// <summary>
        /// Added to every incoming scan index before the reader sees it; for example, with an
        /// offset of 2, scan 10 reads reader scan 12.
        /// </summary>
        public int ScanOffset = 0;

        public BGMSRawAccess(LcRun run) : base(run)
        {
        }
        protected override void Initialize(LcRun run)
        {
            string directory = run.RawFileDirectoryPath;
            string filename = run.RawFileName;

            // Joins directory, a backslash, file name and extension as-is, so directory D, name A
            // and extension .raw give D\A.raw.
            string filepath = run.RawFileDirectoryPath+@"\" + run.RawFileName + run.RawFileExtension;

            reader = new BGSRawFileReader(filepath, -1);
        }
        public override bool IsValid
        {
            get
            {
                return reader != null;
            }
        }

        public override void close()
        {
            if (reader != null)
            {
                reader.Close();
                // Nulling the reader makes repeated close calls do nothing and turns IsValid
                // false.
                reader = null;
            }
        }

        public override double getBackgroundNoiseLevel(bool isMS1)
        {
            return 1;
        }

        public override double[,] getCentroidedMs2Spectra(int scanEvent, int scan)
        {
            return reader.getScanAsDouble(scan+ScanOffset);
        }

        public override double[,] getMS2Spectra(int scanEvent, int scan)
        {
           
            return reader.getScanAsDouble(scan+ScanOffset);
        }

        public override double getGradientLength()
        {         
            // Gradient length is the retention time of the last scan, read at the scan count minus
            // one and without ScanOffset.
            return reader.getRT(reader.getNrOfScans() - 1);
        }

        public override void getMetaInfoFromScanNum(int scanNum, ref Dictionary<string, string> meta)
        {
        }

        public override int getMsOrderForScanNumber(int i)
        {
            // Converts the reader's MSLevel to a 1-based order by adding one to its integer value;
            // isMS2Scan compares the enum directly instead.
            return ((int)reader.getMSLevel(i+ScanOffset)) + 1;
        }

        public override int getNumberOfScans()
        {
            return reader.getNrOfScans();
        }

        public override double getPrecursorMz(int scanEvent, int scan)
        {
            
            // Only the first precursor entry of the scan is used.
            return reader.getPrecursorInfo(scan + ScanOffset)[0].KeyMZ;
        }

        public override float getRTFromScanNumber(int i)
        {           
            return (float)reader.getRT(i+ScanOffset);
        }

        public override bool isCentroidedScan(int scan)
        {
            return reader.IsCentroidScan(scan + ScanOffset);
        }

        public override bool isMS2Scan(int i)
        {            
            return (reader.getMSLevel(i+ScanOffset) == MSLevel.MS2);
        }
    }
}
