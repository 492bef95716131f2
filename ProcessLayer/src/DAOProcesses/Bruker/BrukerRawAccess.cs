/*
 * Wraps a BruckerSG_DAO created from the run during base construction and forwards RawAccess
 * queries to it. For spectra the scanEvent argument is ignored, and only the scan number reaches
 * the DAO. isMS2Scan is derived from getMsOrderForScanNumber rather than from a separate DAO call.
 */
using Genesis.TransferObjects;
using System;
using System.Collections.Generic;
using DataLayer.RawDAO.BrukerDAO.DAO;

namespace ProcessLayer.DAOProcesses.Bruker
{
    public class BrukerRawAccess : RawAccess
    {
        BruckerSG_DAO dao;
        public BrukerRawAccess(LcRun run) : base(run)
        {
        }
        /// <summary>
        /// Called from the RawAccess constructor, so the DAO exists before any query; a constructor
        /// body in this class would run only afterward.
        /// </summary>
        protected override void Initialize(LcRun run)
        {
           dao = new BruckerSG_DAO(run);
            
        }
        public override bool IsValid
        {
            get
            {
                return dao.IsValid;
            }
        }

        /// <summary>
        /// Skips the close call when no DAO was created.
        /// </summary>
        public override void close()
        {
            if (dao != null)
            {
                dao.close();
            }
        }

        public override double getBackgroundNoiseLevel(bool isMS1)
        {
            return dao.getBackgroundNoiseLevel(isMS1);
        }

        public override double[,] getCentroidedMs2Spectra(int scanEvent, int scan)
        {
            return null;
        }

        public override double getGradientLength()
        {
            return dao.getGradientLength();
        }

        public override void getMetaInfoFromScanNum(int scanNum, ref Dictionary<string, string> meta)
        {
        }

        public override double[,] getMS2Spectra(int scanEvent, int scan)
        {
            return dao.getMS2Spectra(scan);
        }

        public override int getMsOrderForScanNumber(int i)
        {
            return dao.getMsOrderForScanNumber(i);
        }

        public override int getNumberOfScans()
        {
            return dao.getNumberOfScans();
        }

        public override double getPrecursorMz(int scanEvent, int scan)
        {
            throw new NotImplementedException();
        }

        public override float getRTFromScanNumber(int i)
        {
            return dao.getRTFromScanNumber(i);
        }

        public override bool isCentroidedScan(int scan)
        {
            return dao.isCentroidedScan(scan);
        }

        public override bool isMS2Scan(int i)
        {
            // MS2 means an MS order of exactly 2; for example, order 1 or 3 gives false.
            return getMsOrderForScanNumber(i) == 2;
        }
    }
}
