using System;
using System.Collections.Generic;
using System.Linq;
using SearchEngine_TransferObjects;
using CustomDataStructures;

namespace SearchEngineProcessLayer.RawFileAccess.FileReaders {
    /// <summary>
    /// Requests that a raw file reader must implement. See ThermoFileReader.cs and ABSciexWiffReader.cs for an example implementation.
    /// </summary>
    public interface IFileReader {
        /// <summary>
        /// Fetches the path to the raw file.
        /// </summary>
        /// <returns>Path to raw file including the raw file name but no extension</returns>
        string getPathWithFileName();
        /// <summary>
        /// Closes the raw file and releases necessary locks
        /// </summary>
        void Close();
        /// <summary>
        /// Gets the number of scans in the raw file
        /// </summary>
        /// <returns>The number of scans</returns>
        int getNumberOfScans();
        /// <summary>
        /// Returns the MS stage order for the specified scan. MS2 = 2, MS3 = 3, etc.
        /// </summary>
        /// <param name="scanIndex">The scan index position for the scan of interest, from 0 to length-1</param>
        /// <returns>The MS stage order, MS1 = 1 and MS2 = 2, etc.</returns>
        int getMSOrder(int scanIndex);
        /// <summary>
        /// Fetches one spectrum from the raw file, containing a fragment mass with associated intensity.
        /// </summary>
        /// <param name="scanIndex">The scan index position for the scan of interest, from 0 to length-1</param>
        /// <param name="scanEvent">For the ABSciex data, indicate an optional scan event to return. Default is -1</param>
        /// <returns>Two dimensional array containing fragment mass with accompanying intensity</returns>
        double[,] getSpectrum(int scanIndex, int scanEvent = -1);
        /// <summary>
        /// Returns the retention time for the specified scan index position
        /// </summary>
        /// <param name="scanIndex">The scan index position for the scan of interest, from 0 to length-1</param>
        /// <returns>Retention time in minutes</returns>
        double getRT(int scanIndex);
        /// <summary>
        /// Given a scan index, returns the precursor mass range at which MS2 or higher scans were performed.
        /// </summary>
        /// <param name="scanIndex">The scan index position for the scan of interest, from 0 to length-1</param>
        /// <param name="scanEvent">For the ABSciex data, indicate an optional scan event to return. Default is -1</param>
        /// <returns>The lower mass window and the upper mass window</returns>
        double[,] getPrecursorMassRange(int scanIndex, int scanEvent = -1);
        /// <summary>
        /// Fetches the scan at MS1 stage according the the based scan index
        /// </summary>
        /// <param name="scanIndex">The scan index position for the scan of interest, from 0 to length-1</param>
        /// <param name="scanEvent">For the ABSciex data, indicate an optional scan event to return. Default is -1</param>
        /// <returns>The MS1 spectrum as a two dimensional array, containing mass and intensity</returns>
        double[,] getAccordingMS1Scan(int scanIndex, int scanEvent = -1);
        /// <summary>
        /// Returns the vendor of the raw file
        /// </summary>
        /// <returns>string containing the vendor</returns>
        string getVendor();
        /// <summary>
        /// Gets the instrument with which the raw file was aquired
        /// </summary>
        /// <returns>Instrument</returns>
        string getInstrument();
        /// <summary>
        /// Gets the instrument serial number
        /// </summary>
        /// <returns>Instrument number</returns>
        string getInstrumentSerialNumber();
        /// <summary>
        /// Gets the creation date of the raw file
        /// </summary>
        /// <returns>Creation date</returns>
        DateTime getRunDate();
        /// <summary>
        /// Returns the path of the raw file
        /// </summary>
        /// <returns>Raw file path</returns>
        string getRawPath();
        /// <summary>
        /// Returns the scan index at which the first MS2 scan occured
        /// </summary>
        /// <returns></returns>
        int getInitialScanIndex();
        /// <summary>
        /// Feature detector used for DDA MS1 data from this raw file.
        /// </summary>
        ProteomicsTools.MSAlgorithms.DDAMS1FeatureDetector getFeatureDetector();
        /// <summary>
        /// Peak detector applied to spectra from this raw file.
        /// </summary>
        ProteomicsTools.MSAlgorithms.DoubleMSPeakDetector getPeakDetector();
        /// <summary>
        /// Identifier of the precursor isolation window for the given scan index.
        /// </summary>
        double GetPrecursorWindowID(int scanIndex);
        /// <summary>
        /// Returns the original scan index based on the linear scan index
        /// </summary>
        /// <param name="linearScanIndex">The linear scan index in the linear data</param>
        /// <returns></returns>
        List<int> getOriginalIndex(int linearScanIndex);
        /// <summary>
        /// Switches the peak detector depending on whether centroided peak picking is wanted.
        /// </summary>
        void ChangePeakDetector(bool centroidedPeakPicking);
        /// <summary>
        /// Whether the spectrum at this scan index is centroided rather than profile data.
        /// </summary>
        bool isCentroided(int scanIndex);
        /// <summary>
        /// Whether the file comes from an ABSciex instrument. The scanEvent parameters above only
        /// apply to that data.
        /// </summary>
        bool isAbSciex();
        /// <summary>
        /// Mass analyzer used for the given scan.
        /// </summary>
        MassAnalyzerType getMassAnalyzerType(int scannr);
        /// <summary>
        /// Whether the run is shotgun data.
        /// </summary>
        bool isShotgun();
        bool isMRM(); //is this raw data in MRM mode
    }
}
