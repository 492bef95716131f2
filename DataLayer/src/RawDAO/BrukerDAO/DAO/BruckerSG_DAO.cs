/*
 * Opens one Bruker raw file through BrukerUtilV2 and forwards scan, spectrum, retention-time,
 * noise and gradient queries to it. Either constructor sets Util, one from an LcRun's directory,
 * name and extension and the other from a full path. IsValid reports whether that succeeded. Each
 * data query checks Util first and returns a fallback (false, null, 0, 2 or NaN) when no file is
 * open. close releases the file and ignores any failure while doing so.
 */
using System;
using System.Data.SQLite;
using System.IO;
using BrukerUtility;
using Genesis.TransferObjects;

namespace DataLayer.RawDAO.BrukerDAO.DAO
{
    /// <summary>
    /// Wraps one Bruker raw file. Util is null when the file was not found.
    /// </summary>
    public class BruckerSG_DAO
    {
        private LcRun run;


        #region Constructors

        public BruckerSG_DAO(LcRun run)
        {
            this.run = run;

            // Only FileNotFoundException is caught; other open failures propagate.
            try
            {

                // The path joins directory, name and extension with a backslash. For example,
                // directory C:\x, name a and extension .b give C:\x\a.b.
                String rawFile = run.RawFileDirectoryPath + "\\" + run.RawFileName + run.RawFileExtension;
                Util = new BrukerUtility.BrukerUtilV2(rawFile);
            }
            catch (FileNotFoundException )
            {
                if (Util != null) Util.close();
            }
        }
        /// <summary>
        /// Only Util is set here, so run stays null for a DAO built from a path.
        /// </summary>
        public BruckerSG_DAO(String rawFile)
        {
            try
            {
                Util = new BrukerUtilV2(rawFile);
            }
            catch (FileNotFoundException )
            {
                if (Util != null) Util.close();
            }
        }

        #endregion Constructors

        #region Properties

        public bool IsValid
        {
            get { return Util != null;}
        }

        #endregion Properties

        #region Methods

        public void loadRunData()
        {
            if(IsValid)
                return;
        }

        #endregion Methods

        #region Implementation Raw Data DAO

        public BrukerUtilV2 Util { get; set; }

        public bool isCentroidedScan(int scan)
        {
            if (Util == null) return false;
            return Util.IsCentroidScan(scan);
        }

        public double[,] getMS2Spectra(int scan)
        {
            if (Util == null) return null;
            try
            {
                // Any exception from the library becomes null, which callers cannot tell apart
                // from having no file open.
                return Util.getSpectrum(scan);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public int getNumberOfScans()
        {
            if (Util == null) return 0;
            return Util.getNumberOfSpectra();
        }

        public int getMsOrderForScanNumber(int scan)
        {
            if (Util == null) return 0;
            return Util.getMSOrderForScanNumber(scan);
        }

        public double getBackgroundNoiseLevel(bool isMS1)
        {
            // 2 is the noise level used when no file is open or estimation throws.
            if(Util==null) return 2;
            try
            {
                // MS1 requests estimate on profile data and MS2 requests estimate on centroid
                // data.
                return Util.EstimateCutoff(isMS1== true ? BrukerUtilV2.SPECTRUM_TYPE.PROFILE : BrukerUtilV2.SPECTRUM_TYPE.CENTROID);
            }
            catch (Exception )
            {
                return 2;
            }
        }

        public float getRTFromScanNumber(int i)
        {
            // NaN signals that no file is open.
            if (Util == null) return float.NaN;
            // The library's retention time is narrowed to float.
            return (float)Util.getRTFromScanNumber(i);
        }

        public double getGradientLength()
        {
            // Gradient length uses the same NaN fallback as retention time.
            if (Util == null) return double.NaN;
            return Util.getGradientLength();
        }

        /// <summary>
        /// This can be called when Util is null, and exceptions thrown while closing are ignored.
        /// </summary>
        public void close()
        {
            try
            {
                if (Util != null) Util.close();
            }
            catch (Exception )
            {
            }
        }
        #endregion Implementation Raw Data DAO
    }
}
