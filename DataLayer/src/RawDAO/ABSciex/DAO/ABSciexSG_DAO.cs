/*
 * Opens an AB Sciex raw file through ABSciexUtil and exposes spectra, noise level and gradient
 * length from it. Both constructors leave Util null when the file is not found, which IsValid
 * reports. The accessors then return fixed values (null, 20 or NaN), and close releases the
 * utility while ignoring errors.
 */
using System;
using System.Data.SQLite;
using System.IO;
using ABSciexUtility;
using Genesis.TransferObjects;

namespace DataLayer.RawDAO.ABSciex.DAO
{
    public class ABSciexSG_DAO
    {
        private LcRun run;
        #region Constructors

        public ABSciexSG_DAO(LcRun run)
        {
            this.run = run;

            try
            {
                // The path is directory, backslash, name and extension, so dir, A and .raw give
                // dir\A.raw.
                String rawFile = run.RawFileDirectoryPath + "\\" + run.RawFileName + run.RawFileExtension;
                Util = new ABSciexUtility.ABSciexUtil(rawFile);
            }
            catch (FileNotFoundException)
            {
                // Only FileNotFoundException is caught; other errors from opening escape the
                // constructor.
                if (Util != null) Util.close();
            }
        }
        public ABSciexSG_DAO(String rawFile)
        {
            try
            {
                Util = new ABSciexUtility.ABSciexUtil(rawFile);
            }
            catch (FileNotFoundException)
            {
                if (Util != null) Util.close();
            }
        }

        #endregion Constructors

        #region Properties

        public bool IsValid
        {
            get { return Util != null; }
        }

        #endregion Properties

        #region Methods

        public void loadRunData()
        {
            if(!IsValid) return;
        }

        #endregion Methods

        #region Implementation Raw Data DAO

        public ABSciexUtil Util { get; set; }

        public double[,] getMS2Spectra(int scanEvent, int scan)
        {
            if (Util == null)
                return null;
            try
            {
                return Util.getSpectrum(scanEvent, scan);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 20 is the fallback cutoff when no file is open or estimation fails.
        /// </summary>
        public double getBackgroundNoiseLevel(bool isMS1)
        {
            if (Util == null)
                return 20;
            try
            {
                return Util.EstimateCutoff(isMS1);
            }
            catch (Exception)
            {
                return 20;
            }
        }

        public double getGradientLength()
        {
            if (Util == null)
                return double.NaN;
            // Only the null check guards this; exceptions from the RT calls propagate.
            return Util.getEndRT() - Util.getStartRT();
        }

        public void close()
        {
            try
            {
                if (Util != null)
                    Util.close();
            }
            catch (Exception)
            {
            }
        }
        #endregion Implementation Raw Data DAO
    }
}
