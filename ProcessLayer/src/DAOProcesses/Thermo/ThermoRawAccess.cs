/*
 * Forwards RawAccess queries to a ThermoSG_DAO built from the run during base construction.
 * Spectrum and precursor calls pass only the scan number and ignore scanEvent.
 * getMetaInfoFromScanNum hands the caller's dictionary to the DAO's trailer-extra lookup, and
 * isMS2Scan is derived from the MS order.
 */
using Genesis.TransferObjects;
using System.Collections.Generic;
using DataLayer.RawDAO.Thermo.DAO;

namespace ProcessLayer.DAOProcesses.Thermo
{
    public class ThermoRawAccess : RawAccess
    {
        private ThermoSG_DAO dao;

        public ThermoRawAccess(LcRun run) : base(run)
        {
        }

        protected override void Initialize(LcRun run)
        {
            dao = new ThermoSG_DAO(run);
        }

        public override bool IsValid
        {
            get
            {
                return dao.IsValid;
            }
        }

        public override double[,] getMS2Spectra(int scanEvent, int scan)
        {
            return dao.getMS2Spectra(scan);
        }

        public override double getGradientLength()
        {
            return dao.getGradientLength();
        }

        /// <summary>
        /// Unlike getMS2Spectra, this asks the DAO for its centroided spectrum of the scan.
        /// </summary>
        public override double[,] getCentroidedMs2Spectra(int scanEvent, int scan)
        {
            return dao.getCentroidedMS2Spectra(scan);
        }

        public override void close()
        {
            // Skips closing when no DAO exists.
            if (dao != null)
            {
                dao.close();
            }
        }

        public override double getBackgroundNoiseLevel(bool isMS1)
        {
            return dao.getBackgroundNoiseLevel(isMS1);
        }

        public override double getPrecursorMz(int scanEvent, int scan)
        {
            return dao.getPrecursorMZ(scan);
        }

        public override void getMetaInfoFromScanNum(int scanNum, ref Dictionary<string, string> meta)
        {
            // meta is passed on by reference, so the DAO works on the caller's dictionary rather
            // than a new one.
            dao.getTrailerExtraForScanNum(scanNum, ref meta);
        }

        public override int getNumberOfScans()
        {
            return dao.getNumberOfScans();
        }

        public override int getMsOrderForScanNumber(int scanNumber)
        {
            return dao.getMsOrderForScanNumber(scanNumber);
        }

        public override float getRTFromScanNumber(int scanNumber)
        {
            return dao.getRTFromScanNumber(scanNumber);
        }

        public override bool isCentroidedScan(int scan)
        {
            return dao.isCentroidedScan(scan);
        }

        public override bool isMS2Scan(int i)
        {
            // True only for MS order 2; other orders, including MS1, give false.
            return getMsOrderForScanNumber(i)==2;
        }
    }
}
