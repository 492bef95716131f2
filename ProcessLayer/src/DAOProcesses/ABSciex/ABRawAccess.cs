/*
 * Adapts an ABSciexSG_DAO to the RawAccess interface. The DAO is created from the run during base
 * construction, and spectrum, validity, gradient and noise queries are forwarded to it. Both
 * spectrum methods make the same DAO call with the scan event and scan, scan classification
 * answers are fixed constants, and close releases the DAO if one exists.
 */
using System;
using ProcessLayer.DAOProcesses.ABSciex;
using Genesis.TransferObjects;
using DataLayer.RawDAO.ABSciex.DAO;
using System.Collections.Generic;
using System.Linq;

namespace ProcessLayer.DAOProcesses.ABSciex
{
    public class ABRawAccess : RawAccess
    {
        private ABSciexSG_DAO dao;

        public ABRawAccess(LcRun run) : base(run)
        {
        }

        /// <summary>
        /// Runs from the base constructor, before this class's own constructor body.
        /// </summary>
        protected override void Initialize(LcRun run)
        {
            dao = new ABSciexSG_DAO(run);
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
            return dao.getMS2Spectra(scanEvent, scan);

        }

        public override double[,] getCentroidedMs2Spectra(int scanEvent, int scan)
        {
            return dao.getMS2Spectra(scanEvent, scan);
        }

        public override void close()
        {
            if (dao != null)
            {
                dao.close();
            }
        }

        /// <summary>
        /// Doubles the DAO's noise level and caps the result at 60. For example, a DAO value of 25
        /// gives 50, while 40 gives 80, which is capped to 60. With no DAO, the fixed fallback 20
        /// is returned.
        /// </summary>
        public override double getBackgroundNoiseLevel(bool isMS1)
        {
            if (dao != null)
            {
                return Math.Min(dao.getBackgroundNoiseLevel(isMS1) * 2, 60);
            }
            return 20;
        }

        public override double getGradientLength()
        {
            return dao.getGradientLength();
        }

        public override double getPrecursorMz(int scanEvent, int scan)
        {
            throw new NotImplementedException();
        }

        public override void getMetaInfoFromScanNum(int scanNum, ref Dictionary<string, string> meta)
        {
            throw new NotImplementedException();
        }

        public override int getNumberOfScans()
        {
            throw new NotImplementedException();
        }

        public override int getMsOrderForScanNumber(int i)
        {
            throw new NotImplementedException();
        }

        public override float getRTFromScanNumber(int i)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Fixed answers whatever index is passed: no scan is reported as centroided, and isMS2Scan
        /// below reports every scan as MS2.
        /// </summary>
        public override bool isCentroidedScan(int scan)
        {
            return false;
        }

        public override bool isMS2Scan(int i)
        {
            return true;
        }
    }
}
