/*
 * Wraps a ThermoAPIHandler opened on an LcRun's raw file and forwards scan-level queries to it. If
 * the file is not found the handler stays null and IsValid is false. Methods that need the handler
 * then return a fallback (null, NaN, 0 or false) or do nothing. The later methods also swallow
 * exceptions and return the same fallbacks. loadRunData stores the full-range TIC on the run.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Genesis.TransferObjects;

namespace DataLayer.RawDAO.Thermo.DAO
{
    public class ThermoSG_DAO
    {
        private LcRun run;

        private ThermoAPIHandler thermoAPI;

        #region Constructors

        public ThermoSG_DAO(LcRun run)
        {
            this.run = run;

            try
            {
                String rawFileDirectoryPath = run.RawFileDirectoryPath;
                String rawFileName = run.RawFileName;
                String rawFile = run.RawFileDirectoryPath + "\\" + run.RawFileName + run.RawFileExtension;

                thermoAPI = new ThermoAPIHandler(rawFile);
            }
            catch (FileNotFoundException)
            {
                if (thermoAPI != null) thermoAPI.close();
            }
        }

        #endregion Constructors

        #region Properties

        public bool IsValid
        {
            get { return thermoAPI != null; }
        }

        #endregion Properties

        #region Methods

        public void loadRunData()
        {
            if (thermoAPI != null)
                run.TIC = thermoAPI.getFullRangeTic();
        }

        #endregion Methods

        #region Implementation Raw Data DAO

        public double getBackgroundNoiseLevel(bool isMS1)
        {
            // Always 2, whatever isMS1 is and whether or not a file is open.
            return 2;
        }

        public double[,] getCentroidedMS2Spectra(int scan)
        {
            if (thermoAPI != null)
                return thermoAPI.loadCentroidedMS2Spectra(scan);
            return null;
        }

        public double[,] getMS2Spectra(int scan)
        {
            if (thermoAPI != null)
                return thermoAPI.loadMS2Spectra(scan);
            return null;
        }

        public bool isCentroidedScan(int scan)
        {
            // False without a handler; otherwise the result of IsCentroidScan.
            return thermoAPI != null && thermoAPI.IsCentroidScan(scan);
        }

        public void close()
        {
            try
            {
                if (thermoAPI != null) thermoAPI.close();
            }
            catch (Exception)
            {
            }
        }

        public double getGradientLength()
        {
            if (thermoAPI != null)
                return thermoAPI.getGradientLength();
            return double.NaN;
        }

        public double getPrecursorMZ(int scan)
        {
            try
            {
                if (thermoAPI != null)
                    return thermoAPI.getPrecursorMassForMS2Scan(scan);
            }
            catch (Exception)
            {
            }
            return double.NaN;
        }

        /// <summary>
        /// With no handler the call throws a NullReferenceException, which is swallowed and leaves
        /// meta unchanged.
        /// </summary>
        public void getTrailerExtraForScanNum(int scanNum, ref Dictionary<string, string> meta)
        {
            try
            {
                thermoAPI.getTrailerExtraForScanNum(scanNum, ref meta);
            }
            catch (Exception)
            {
            }
        }

        public int getNumberOfScans()
        {
            try
            {
                // A missing handler surfaces as a caught NullReferenceException, so 0 means either
                // no scans or no open file.
                return thermoAPI.getNumberOfScans();
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public int getMsOrderForScanNumber(int i)
        {
            try
            {
                return thermoAPI.getMsOrderForScanNumber(i);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public float getRTFromScanNumber(int scanNumber)
        {
            try
            {
                return thermoAPI.getRTFromScanNumber(scanNumber);
            }
            catch (Exception)
            {
            }
            // 0 is returned on any failure, including when no file is open.
            return 0;
        }

        #endregion Implementation Raw Data DAO
    }
}
