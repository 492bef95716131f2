/*
 * Wraps a COM MSFileReader IXRawfile5 object and turns its ref-parameter calls into plain return
 * values for the rest of the data layer. The path constructor creates and opens the COM reader and
 * selects a controller, while the other constructor adopts an existing reader object. The
 * instrument getters and the chromatogram, spectrum and scan lookups all read the shared xFile, so
 * they need an open handler. close closes the file, releases the COM object and sets xFile to
 * null; after that, getters without a null check throw NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using MSFileReaderLib;

namespace DataLayer.RawDAO.Thermo
{
    /// <summary>
    /// Main data access object (DAO) to the underlying MSFileReader library.
    /// </summary>
    public class ThermoAPIHandler
    {
        //--------------------------------------------------------------
        // Start of variable declarations
        //--------------------------------------------------------------

        // Reference to the x raw file object
        protected MSFileReaderLib.IXRawfile5 xFile;

        #region Constructors
        /// <summary>
        /// The path must exist, or FileNotFoundException is thrown before any COM object is
        /// created.
        /// </summary>
        public ThermoAPIHandler(string rawFile)
        {
            if (File.Exists(rawFile))
            {
                open(rawFile);
                // Runs before any scan, chromatogram or retention-time call, because those calls
                // read from the current controller.
                xFile.SetCurrentController(0, 1);
            }
            else
            {
                throw new FileNotFoundException("File: " + rawFile + " does not exist");
            }
        }

        /// <summary>
        /// Adopts an already created reader without opening it or selecting a controller, so the
        /// caller owns that setup; close on this handler still releases the reader.
        /// </summary>
        public ThermoAPIHandler(IXRawfile5 xFile)
        {
            this.xFile = xFile;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Creates and opens a reader only when none is held, so a second call keeps the file
        /// already open; it returns true when the library error code reads 0 afterwards.
        /// </summary>
        protected bool open(String filename)
        {
            
            if (xFile == null)
            {
                MSFileReader_XRawfile fileReader;

                // Get new xRawfile type object which is defined in a visual studio type library
                fileReader = new MSFileReader_XRawfile();
                
                // Cast to IXRawfile5 which is declared in the type library as a ComImport interface
                xFile = (IXRawfile5)fileReader;

                // Open the RAW file
                xFile.Open(filename);                
            }
            // Check if the file is open
            return getErrorCode() == 0;
        }

        public void close()
        {
            if (xFile != null)
            {
                // Close the RAW file
                xFile.Close();

                // Sets the xFile to null and releases memory and file lock
                try
                {
                    // Releasing the runtime-callable wrapper frees the COM reader and its lock on
                    // the file without waiting for garbage collection. Any failure here is
                    // swallowed, and xFile is nulled either way, so a second close does nothing.
                    Marshal.ReleaseComObject(xFile);
                }
                catch { } finally { 
                    xFile = null; 
                }

            }
        }


        public double getPrecursorMassForMS2Scan(int scan)
        {
            // NaN is returned when no reader is open, letting callers tell a missing value from a
            // real mass.
            double mass = Double.NaN;
            if (xFile != null)
            {


                // The 2 is passed as the MS order for the precursor lookup.
                xFile.GetPrecursorMassForScanNum(scan, 2, ref mass);
            }
            return mass;
        }


        #endregion

        #region Inst methods
        protected int getErrorCode()
        {
            // Requires an open reader; with xFile null this throws NullReferenceException.
            int err = 0;
            // Check to see if there was an error during the call
            xFile.GetErrorCode(ref err);
            return err;
        }
        public DateTime getRunDate()
        {
            // If the library leaves the value unset, the default DateTime (MinValue) is returned.
            DateTime dt = new DateTime();
            xFile.GetCreationDate(ref dt);
            return dt;
        }

        public string getInstName()
        {
            string name = null;
            xFile.GetInstName(ref name);
            return name;
        }

        public string getInstModel()
        {
            string model = null;
            xFile.GetInstModel(ref model);
            return model;
        }

        

        public string getSoftwareVersion()
        {
            string x = null;
            xFile.GetInstSoftwareVersion(ref x);
            return x;
        }

        public string getHardwareVersion()
        {
            string x = null;
            xFile.GetInstHardwareVersion(ref x);
            return x;
        }

        public double getResolution()
        {
            double val = 0;
            xFile.GetMassResolution(ref val);
            return val;
        }

        public double getInjectionVolume()
        {
            double val = 0;
            xFile.GetInjectionVolume(ref val);
            return val;
        }

        public string getInjectionUnit()
        {
            string uom = null;
            xFile.GetInjectionAmountUnits(ref uom);
            return uom;
        }

        public double getSampleVolume()
        {
            double val = 0;
            xFile.GetSampleVolume(ref val);
            return val;
        }

        public string getSampleUnit()
        {
            string uom = null;
            xFile.GetSampleVolumeUnits(ref uom);
            return uom;
        }

        public string getInstDescription()
        {
            string desc = null;
            xFile.GetInstrumentDescription(ref desc);
            return desc;
        }
        public string getInstSerialNumber()
        {
            string x = null;
            xFile.GetInstSerialNumber(ref x);
            return x;
        }


        #endregion

        #region MS functions

        public double[,] getFullRangeTic()
        {
            double txtStoptime = 0;
            double txtStarttime = 0;
            object dataPeaks = null;
            object flags = null;
            int nsize = -1;
            // Both time bounds are passed as 0 and the output variants start null; the library
            // returns the points boxed in dataPeaks and their count in nsize.
            xFile.GetChroData(1, 0, 0, null, null, null, 0, ref txtStarttime, ref txtStoptime, 0, 0, ref dataPeaks, ref flags, ref nsize);
            if (dataPeaks != null)
            {
                return (double[,])dataPeaks;
            }
            // null means the library returned no data, so callers must check for it before
            // indexing.
            return null;
        }

        /// <summary>
        /// This attribute lets the catch below see corrupted-state exceptions, such as access
        /// violations raised in the native reader, which .NET Framework otherwise does not pass to
        /// managed catch blocks. Any failure reports the scan as not centroided.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool IsCentroidScan(int scan)
        {
            int centroidScan = 0;
            try
            {
                xFile.IsCentroidScanForScanNum(scan, ref centroidScan);
                // Only a value of exactly 1 counts as centroid; 0 left by a call that set nothing
                // also gives false.
                return centroidScan == 1;
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Native access violations and all other exceptions become an empty array with 2 rows and
        /// 0 columns rather than null, so callers can test GetLength(1) == 0.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public Double[,] loadMS2Spectra(int scan)
        {
            double[,] scanData = null;
            try
            {
                object pvarMassList = null;
                object pvarPeakFlags = null;
                int pnArraySize = 0;
                double dCentroid = 0;
                // Called with a null option string and zero for the remaining numeric inputs; the
                // mass list comes back boxed in pvarMassList.
                xFile.GetMassListFromScanNum(ref scan, null, 0, 0, 0, 0, ref dCentroid, ref pvarMassList, ref pvarPeakFlags, ref pnArraySize);
                // If the library leaves pvarMassList null, the cast yields null, so a call that
                // throws nothing can still return null.
                scanData = (Double[,])pvarMassList;
            }
            catch (AccessViolationException e)
            {
                scanData = new double[2, 0];
            }
            catch (Exception e)
            {
                // The exception is only written to the console and is not rethrown.
                Console.WriteLine(e);
                Console.WriteLine(e.StackTrace);
                scanData = new double[2, 0];
            }
            return scanData;

        }

        internal double[,] loadCentroidedMS2Spectra(int scan)
        {
            // Stays null, and null is returned, when no reader is open.
            object pvar = null;
            if (xFile != null)
            {
                int num = -1;
                double d = 0.1;                
                object pvarPeakFlags = null;
                string massOptions = null;
                int width = 0;
                int numPeaks = 0;
                int maxPeaks = 0;
                int reserved = 1;
                int start = 0;
                int end = 500;
                // start and end are overwritten from width and numPeaks, so the call receives 0
                // for both.
                start = width;
                end = numPeaks;


                xFile.GetMassListFromScanNum(ref scan, massOptions, start, end, maxPeaks, reserved, ref d, ref pvar, ref pvarPeakFlags, ref num);
            }
            return (double[,])pvar;

        }

        internal double getGradientLength()
        {
            double start = 0;
            double end = 0;
            xFile.GetStartTime(ref start);
            xFile.GetEndTime(ref end);
            // The difference between the run's end and start times as reported by the library; for
            // example, start 0.5 and end 60.5 give 60.
            return end - start;
        }

        internal int getNumberOfScans()
        {
            double start = 0;
            double end = 0;
            int startScan=0;
            int endScan = 0;
            xFile.GetStartTime(ref start);
            xFile.GetEndTime(ref end);
            xFile.ScanNumFromRT(start, ref startScan);
            xFile.ScanNumFromRT(end, ref endScan);
            // The difference between the scan numbers at the first and last retention times; for
            // example, first scan 1 and last scan 5000 give 4999.
            return endScan-startScan;
        }
        #endregion


    

        /// <summary>
        /// Copies a scan's trailer-extra header/value pairs into meta. Nothing is copied when
        /// either array is missing or their lengths differ, and any exception is swallowed, leaving
        /// meta as filled up to that point.
        /// </summary>
        internal void getTrailerExtraForScanNum(int scanNum, ref Dictionary<String, String> meta)
        {
            try
            {
                object headers = null;
                object values = null;
                int nArraySize = 0;
                this.xFile.GetTrailerExtraForScanNum(scanNum, ref headers, ref values, ref nArraySize);
                if (headers != null && values != null)
                {
                    String[] strHeader, strValue;
                    strHeader = (String[])headers;
                    strValue = (String[])values;
                    if (strHeader.Length == strValue.Length)
                    {
                        for (int i = 0; i < strHeader.Length; i++)
                        {
                            // Indexer assignment overwrites existing keys, so a repeated header
                            // keeps its last value instead of throwing as Add would.
                            meta[strHeader[i]] = strValue[i];
                        }
                    }

                }
            }
            catch (Exception e)
            {

            }
           
        }

        internal int getMsOrderForScanNumber(int scan)
        {
            int msOrder = 0;
            this.xFile.GetMSOrderForScanNum(scan, ref msOrder);
            return msOrder;
        }

        internal float getRTFromScanNumber(int scanNumber)
        {
            double rt = 0;
            this.xFile.RTFromScanNum(scanNumber, ref rt);
            // The retention time is narrowed from double to float, so digits beyond about seven
            // significant figures are lost.
            return (float) rt;
        }


    }

}
