/*
 * Splits one run into temporary per-window files: for one window index it owns one MS1 file and
 * nrOfSearches MS2 files, each with a writer and, later, a reader. The expected order is write,
 * flush, FinalizeFiles, set bucket boundaries, read, then Close. While writing, each ScanEvent's
 * original index is recorded in tempDictScanToOriginalIndex. FinalizeFiles maps final file
 * positions back to original indices and opens the readers, and Close deletes the files. Scans
 * without features or peaks are recorded by original index and translated later through the first
 * MS2 file's index map.
 */
using System.Collections.Generic;
using BGSRawAPI;
using ProteomicsTools;
using ProteomicsTools.TransferObjects.BasicObjects;
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.MSAlgorithms.PeakDefinitions;
using SearchEngineProcessLayer.RawFileAccess.FileReaders;
using ProteomicsTools.MSAlgorithms.Resolution;

namespace SearchEngineProcessLayer.RawFileAccess
{
    public class SeparatedRunData
    {
        /// <summary>
        /// Original scan indices recorded by the Add methods; they are translated only when the
        /// matching getter is called.
        /// </summary>
        private List<int> OriginalScansWOFeatureAndPeak = new List<int>();
        private List<int> OriginalScansWOFeature = new List<int>();
        public MS1File ms1File;
        public MS2File[] ms2files;
        public double precWindowCenter;
        private int index;
        public ResolutionBasedPPMTolerancePredictor ppmTolPredictor = new ResolutionBasedPPMTolerancePredictor();

        /// <summary>
        /// File names are the reader's path plus the window index and a suffix; index 3 gives
        /// ..._3_MS1 and ..._3_MS2_0 up to ..._3_MS2_{nrOfSearches-1}. Every writer gets the same
        /// vendor, instrument and run metadata and the DDA method type.
        /// </summary>
        public SeparatedRunData(IFileReader fileReader, int nrOfSearches, double precWindowCenter, int index)
        {
            this.precWindowCenter = precWindowCenter;
            this.index = index;

            ms1File = new MS1File(fileReader.getPathWithFileName() + "_" + index + "_" + "MS1");
            ms2files = new MS2File[nrOfSearches];

            for (int i = 0; i < ms2files.Length; i++)
            {
                ms2files[i] = new MS2File(fileReader.getPathWithFileName() + "_" + index + "_" + "MS2_" + i);

                ms2files[i].SetWriter(new BGSRawFileWriter(fileReader.getVendor(), fileReader.getInstrument(),
                    fileReader.getInstrumentSerialNumber(), fileReader.getRunDate(), BGMSMethodType.FILE_DDA, fileReader.getRawPath(),
                    ms2files[i].bgmsMS2FilePath
                , false, true));
            }

            ms1File.fileWriterMS1 = new BGSRawFileWriter(fileReader.getVendor(), fileReader.getInstrument(),
                    fileReader.getInstrumentSerialNumber(), fileReader.getRunDate(), BGMSMethodType.FILE_DDA, fileReader.getRawPath(),
                    ms1File.bgmsMS1FilePath
                , false, true);
        }

        /// <summary>
        /// Reads the boundaries from each MS2 file's finished .bgms file and only stores them; the
        /// readers themselves are opened by FinalizeFiles.
        /// </summary>
        public void OpenFileReaderAndSetBucketBoundaries(IBucketStrategy bucketStrategy)
        {
            foreach (MS2File ms2file in this.ms2files)
            {
                ms2file.SetBucketBoundaries(bucketStrategy.getBucketBoundaries(ms2file.bgmsMS2FilePath + ".bgms"));
            }
        }

        public void FlushMS2Writers()
        {
            foreach (MS2File ms2file in this.ms2files)
            {
                ms2file.MS2writer.Flush();
            }
        }

        /// <summary>
        /// Deletes the files through their readers, which exist only after FinalizeFiles; called
        /// earlier, it dereferences a null reader.
        /// </summary>
        public void Close()
        {
            this.ms1File.CloseFileReader();
            foreach (MS2File ms2file in this.ms2files)
            {
                ms2file.CloseFileReader();
            }
        }

        /// <summary>
        /// After each writer finalizes, scanEvents lists the scans in stored order. Position i
        /// becomes a scan's new index, and its original index comes from the ScanEvent recorded
        /// during writing. Example: if the scan written for original index 42 ends up third, MS1
        /// maps 42 to 2. Each original index gets its non-linear list from the file reader only
        /// once.
        /// </summary>
        public void FinalizeFiles(IFileReader fileReader)
        {
            this.ms1File.fileWriterMS1.Finalize(false);

            for (int i = 0; i < ms1File.fileWriterMS1.scanEvents.Count; i++)
            {
                // MS1 maps original to new index; AddIndex throws if the same original index
                // appears twice.
                this.ms1File.AddIndex(ms1File.tempDictScanToOriginalIndex[ms1File.fileWriterMS1.scanEvents[i]], i);

                if (!this.ms1File.CheckKeyInNonLinearDict(ms1File.tempDictScanToOriginalIndex[ms1File.fileWriterMS1.scanEvents[i]]))
                {
                    this.ms1File.AddNonLinearIndex(ms1File.tempDictScanToOriginalIndex[ms1File.fileWriterMS1.scanEvents[i]],fileReader.getOriginalIndex(ms1File.tempDictScanToOriginalIndex[ms1File.fileWriterMS1.scanEvents[i]]));
                }
            }
            // Clean nulls the temporary map and the writer, so FinalizeFiles can only run once per
            // file.
            ms1File.Clean();

            foreach (MS2File ms2file in this.ms2files)
            {
                // MS2 writers sort scans with MassSort, so stored order can differ from write
                // order; this mapping is what recovers the original indices.
                ms2file.MS2writer.Finalize(false);

                for (int i = 0; i < ms2file.MS2writer.scanEvents.Count; i++)
                {
                    // MS2 maps the other way, new to original, keyed by position i, so its keys
                    // are unique.
                    ms2file.AddIndex(ms2file.tempDictScanToOriginalIndex[ms2file.MS2writer.scanEvents[i]], i);

                    if (!ms2file.CheckKeyInNonLinearDict(ms2file.tempDictScanToOriginalIndex[ms2file.MS2writer.scanEvents[i]]))
                    {
                        ms2file.AddNonLinearIndex(ms2file.tempDictScanToOriginalIndex[ms2file.MS2writer.scanEvents[i]],fileReader.getOriginalIndex(ms2file.tempDictScanToOriginalIndex[ms2file.MS2writer.scanEvents[i]]));
                    }
                }
                ms2file.Clean();
            }
        }

        public void AddOriginalScanWithoutFeature(int index)
        {
            this.OriginalScansWOFeature.Add(index);
        }
        public void AddOriginalScanWithoutFeatureAndPeak(int index)
        {
            this.OriginalScansWOFeatureAndPeak.Add(index);
        }

        /// <summary>
        /// Each recorded index is looked up only in the first MS2 file's non-linear map, which
        /// FinalizeFiles fills; an index missing there throws KeyNotFoundException.
        /// </summary>
        public List<List<int>> getOriginalScanIndicesWOFeature()
        {
            List<List<int>> indicesWOFeature = new List<List<int>>();
            foreach (int index in this.OriginalScansWOFeature)
            {
                indicesWOFeature.Add(ms2files[0].getOriginalNonLinearScanIndex(index));
            }
            return indicesWOFeature;
        }
        /// <summary>
        /// Same lookup as above, for scans recorded without both feature and peak.
        /// </summary>
        public List<List<int>> getOriginalScanIndicesWOPeak()
        {
            List<List<int>> indicesWOFeatureAndPeak = new List<List<int>>();
            foreach (int index in this.OriginalScansWOFeatureAndPeak)
            {
                indicesWOFeatureAndPeak.Add(ms2files[0].getOriginalNonLinearScanIndex(index));
            }
            return indicesWOFeatureAndPeak;
        }
    }

    /// <summary>
    /// Holds one MS1 temp file: the path, the writer while writing, then the reader and retention
    /// times. Its original-to-new index map is used to find the MS1 scan that precedes a given MS2
    /// scan.
    /// </summary>
    public class MS1File
    {
        //Helper object to hold Indentification (Eval) ScansData. 
        public string bgmsMS1FilePath;
        public BGSRawFileReader fileReaderMS1;
        public BGSRawFileWriter fileWriterMS1;
        public int scanCounter;
        private double[] rtIndex;
        public Dictionary<ScanEvent, int> tempDictScanToOriginalIndex = new Dictionary<ScanEvent, int>();
        private Dictionary<int, int> originalIndexToNewIndex = new Dictionary<int, int>();
        private Dictionary<int, List<int>> OriginalLinearIndexToOriginalIndex = new Dictionary<int, List<int>>();

        public MS1File(string bgmsMS1FilePath)
        {
            this.bgmsMS1FilePath = bgmsMS1FilePath;
        }

        private void OpenFileReader()
        {
            // The .bgms extension is appended here and in MS2File, so the stored paths carry no
            // extension.
            fileReaderMS1 = new BGSRawFileReader(bgmsMS1FilePath + ".bgms", -1);
            rtIndex = fileReaderMS1.getRTs();
        }

        public void CloseFileReader()
        {
            this.fileReaderMS1.CloseAndDeleteBGMSFile();
            this.fileReaderMS1 = null;
        }

        /// <summary>
        /// Steps down from one below the given original index until it reaches an original index
        /// held by this MS1 file, then returns that scan's retention time. Example: with MS1 scans
        /// at original 10 and 20, index 15 checks 14 down to 10 and returns the time of scan 10.
        /// Requires an MS1 scan at a lower original index and an open reader, since rtIndex is set
        /// only in OpenFileReader.
        /// </summary>
        public double getRetentionTime(int originalMS2scanIndex)
        {
            int newIndex;

            do
            {
                originalMS2scanIndex--;
            }
            while (!originalIndexToNewIndex.TryGetValue(originalMS2scanIndex, out newIndex));
            return rtIndex[newIndex];
        }

        /// <summary>
        /// scanCounter counts successful adds; a duplicate original index throws before the counter
        /// moves.
        /// </summary>
        public void AddIndex(int originalIndex, int newIndex)
        {
            this.originalIndexToNewIndex.Add(originalIndex, newIndex);
            this.scanCounter++;
        }

        public bool CheckKeyInNonLinearDict(int originalIndex)
        {
            if (this.OriginalLinearIndexToOriginalIndex.ContainsKey(originalIndex))
                return true;
            else return false;
        }

        public void AddNonLinearIndex(int originalIndex, List<int> nonLinearIndex)
        {
            this.OriginalLinearIndexToOriginalIndex.Add(originalIndex, nonLinearIndex);
        }

        /// <summary>
        /// Ends the writing phase: the temporary map and the writer are released, and the finished
        /// file is opened for reading.
        /// </summary>
        public void Clean()
        {
            this.tempDictScanToOriginalIndex = null;
            this.fileWriterMS1 = null;
            this.OpenFileReader();
        }

    }

    /// <summary>
    /// Holds one MS2 temp file: the writer, then a reader with cached precursor selections and
    /// retention times. It also keeps the bucket ranges that split its scans into blocks and the
    /// maps from stored positions back to original scan indices.
    /// </summary>
    public class MS2File
    {
        //Helper object to hold Identification (Search) ScansData and bucket boundaries. 

        public string bgmsMS2FilePath;

        private BucketObject[] buckets;
        public BGSRawFileReader fileReaderMS2;
        public int scanCounter;
        public BGSRawFileWriter MS2writer;

        private double[] rtIndex;
        private PrecursorSelection[][] precursorSelection;
        public Dictionary<ScanEvent, int> tempDictScanToOriginalIndex = new Dictionary<ScanEvent, int>();
        private Dictionary<int, int> newIndexToOriginalIndex = new Dictionary<int, int>();
        private Dictionary<int, List<int>> OriginalLinearIndexToOriginalIndex = new Dictionary<int, List<int>>();
        private Dictionary<int, float> selectedPrecursorIntensities = new Dictionary<int, float>();

        public MS2File(string bgmsMS2FilePath)
        {
            this.bgmsMS2FilePath = bgmsMS2FilePath;
        }

        /// <summary>
        /// Every writer gets MassSort as its custom order, which sets the stored scan order at
        /// finalization.
        /// </summary>
        public void SetWriter(BGSRawFileWriter MS2writer)
        {
            this.MS2writer = MS2writer;
            this.SetCustomOrder();
        }

        public void SetCustomOrder()
        {
            this.MS2writer.CustomOrder = new MassSort();
        }

        public void Clean()
        {
            this.tempDictScanToOriginalIndex = null;
            this.MS2writer = null;
            this.OpenFileReader();
        }

        public void AddIndex(int originalIndex, int newIndex)
        {
            this.newIndexToOriginalIndex.Add(newIndex, originalIndex);
            this.scanCounter++;
        }

        public bool CheckKeyInNonLinearDict(int originalIndex)
        {
            if (this.OriginalLinearIndexToOriginalIndex.ContainsKey(originalIndex))
                return true;
            else return false;
        }

        public void AddNonLinearIndex(int originalIndex, List<int> nonLinearIndex)
        {
            this.OriginalLinearIndexToOriginalIndex.Add(originalIndex, nonLinearIndex); 
        }

        public void SetBucketBoundaries(BucketObject[] buckets)
        {
            this.buckets = buckets;
        }

        /// <summary>
        /// Precursor selections and retention times are read once and cached, so later lookups by
        /// scan index use the arrays rather than the reader.
        /// </summary>
        private void OpenFileReader()
        {
            this.fileReaderMS2 = new BGSRawFileReader(bgmsMS2FilePath + ".bgms", -1);
            this.precursorSelection = fileReaderMS2.getPrecursorInfos();
            this.rtIndex = fileReaderMS2.getRTs();
        }

        public BucketObject[] Buckets
        {
            get { return this.buckets; }
        }

        /// <summary>
        /// Bucket start and end are both inclusive: start 5 and end 9 give 5 scans, stored indices
        /// 5 to 9. Needs SetBucketBoundaries and an open reader, and each scan is read fresh from
        /// the reader.
        /// </summary>
        public ScanEvent[] getScansOfBlock(int block)
        {
            ScanEvent[] scanEvent = new ScanEvent[buckets[block].endScanIndex - buckets[block].startScanIndex + 1];

            for (int i = 0; i < scanEvent.Length; i++)
            {
                int index = buckets[block].startScanIndex + i;
                scanEvent[i] = new ScanEvent(fileReaderMS2.getScanAsDouble(index),
                    fileReaderMS2.getRT(index), fileReaderMS2.getMSLevel(index),
                    fileReaderMS2.IsCentroidScan(index), fileReaderMS2.getPrecursorInfo(index));
            }
            return scanEvent;
        }

        public PrecursorSelection[] getPrecursorSelection(int scanIndex)
        {
            PrecursorSelection[] precSel = this.precursorSelection[scanIndex];
            return precSel;
        }

        public double getRetentionTime(int scanIndex)
        {
            return this.rtIndex[scanIndex];
        }

        /// <summary>
        /// A later value for the same original index overwrites the earlier one.
        /// </summary>
        public void addPrecursorIntensity(int originalIndex, float intensity)
        {
            selectedPrecursorIntensities[originalIndex] = intensity; 
        }

        /// <summary>
        /// Returns 1 when no intensity was recorded for the index.
        /// </summary>
        public float getPrecursorIntensity(int originalIndex)
        {
            float intensity = 1; 
            if(selectedPrecursorIntensities.TryGetValue(originalIndex, out intensity))
            {
                return intensity;
            }
            return 1; 
        }

        public ScanEvent getScan(int scanIndex)
        {
            ScanEvent scanEvent = new ScanEvent(fileReaderMS2.getScanAsDouble(scanIndex),
                    fileReaderMS2.getRT(scanIndex), fileReaderMS2.getMSLevel(scanIndex),
                    fileReaderMS2.IsCentroidScan(scanIndex), fileReaderMS2.getPrecursorInfo(scanIndex));
            return scanEvent;
        }

        /// <summary>
        /// Maps a stored position to its original index; an unknown position throws
        /// KeyNotFoundException.
        /// </summary>
        public int getOriginalScanIndex(int scanIndex)
        {
           return this.newIndexToOriginalIndex[scanIndex];
        }

        public List<int> getOriginalNonLinearScanIndex(int originalScanIndex)
        {
            return this.OriginalLinearIndexToOriginalIndex[originalScanIndex];
        }

        /// <summary>
        /// Asks the reader on each call, so it fails before FinalizeFiles and after Close, while
        /// the reader is null.
        /// </summary>
        public int NrOfScans
        {
            get { return fileReaderMS2.getNrOfScans(); }
        }

        /// <summary>
        /// Deletes the .bgms file and drops the reader; any later read then fails on the null
        /// reader.
        /// </summary>
        public void CloseFileReader()
        {
            this.fileReaderMS2.CloseAndDeleteBGMSFile();
            this.fileReaderMS2 = null;
        }

    }




}
