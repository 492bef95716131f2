/*
 * Reads the instrument name, serial number and run date from an AB Sciex raw file into a MetaRun,
 * opening an ABSciexSG_DAO briefly and then closing it. close discards the MetaRun, so getMetaData
 * returns null afterwards.
 */
using ABSciexUtility;
using DataImportGridNS;
using DataLayer.RawDAO.ABSciex.DAO;
using Genesis.TransferObjects;
using System;

namespace DataLayer.RawDAO.ABSciex.MetaDAO
{
    public class AbSciexSG_MDAO : IRawMetaDAO
    {
        private String rawFile;
        private SynonymeHandler columnInfo;
        private MetaRun metaRun = new MetaRun();
        public MetaRun getMetaData()
        {
            return metaRun;
        }

        public void open(String rawFile)
        {
            ABSciexSG_DAO ad = new ABSciexSG_DAO(rawFile);
            var result = ad.Util.readMeta();
            metaRun.InstrumentName = result[ABSciexUtil.INSTRUMENT_NAME];
            metaRun.InstrumentSerialNumber = result[ABSciexUtil.INSTRUMENT_SN];
            metaRun.AcquisitionDate = result[ABSciexUtil.RUN_DATE];
            ad.close();
        }

        public void close()
        {
            metaRun = null;
        }
    }
}
