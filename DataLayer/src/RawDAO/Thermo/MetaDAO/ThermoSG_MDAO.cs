/*
 * Reads run-level instrument and sample metadata from a Thermo raw file into a single MetaRun.
 * open checks the path and immediately calls parse, which opens a ThermoAPIHandler, copies each
 * field into the MetaRun as text and closes the handler. getMetaData returns that same object, and
 * close drops it, so getMetaData returns null after close.
 */
using Genesis.Extensions.MassConvertor.Algorithm;
using System.IO;
using System.Linq;
using Genesis.TransferObjects;
namespace DataLayer.RawDAO.Thermo.MetaDAO
{
    /// <summary>
    /// Reader to pull meta information from Thermo file using ThermoAPIHandler.
    /// </summary>
    public class ThermoSG_MDAO: IRawMetaDAO
    {
        string rawFile;
        /// <summary>
        /// Created once per instance, so calling open a second time overwrites fields on the same
        /// object rather than building a new one.
        /// </summary>
        MetaRun metaRun = new MetaRun();
        public  ThermoSG_MDAO()
        {            
        }
        public void open(string file)
        {
            if(file!=null && File.Exists(file))
            {
                rawFile = file;
                parse();
            }
            else
            {
                // A null path also lands here, giving a message with an empty file name.
                throw new FileNotFoundException("File: " + file + " does not exist");
            }  
        }
        private void parse()
        {
            // If FileNotFoundException is thrown partway, fields set before it stay filled and the
            // remaining fields keep their previous values.
            try
            {
                ThermoAPIHandler api = new ThermoAPIHandler(rawFile);
                metaRun.InstrumentName = api.getInstName();
                metaRun.InstrumentModel = api.getInstModel();
                metaRun.InstrumentSerialNumber = api.getInstSerialNumber();
                metaRun.AcquisitionDate = api.getRunDate().ToString();
                metaRun.HardwareVersion = api.getHardwareVersion();
                metaRun.SoftwareVersion = api.getSoftwareVersion();
                metaRun.InstrumentResolution = api.getResolution().ToString();
                // Amount and unit are joined with a single space, so the value 2.5 and a unit text
                // u become "2.5 u".
                metaRun.InjectionVolume = api.getInjectionVolume().ToString()+" "+ api.getInjectionUnit();
                metaRun.SampleVolume = api.getSampleVolume().ToString()+" "+api.getSampleUnit();
                api.close();
            }
            catch (FileNotFoundException e)
            { }

            
        }
        public MetaRun getMetaData()
        {
            return metaRun;
        }

        private double? parseString2Double(string s)
        {
            double val;
            if (EnvironmentVariables.Util.TrySafeParse(s, true, out val))
            {
                return val;
            }
            else
                return null;
        }
        public void close()
        {
            metaRun = null;
        }
        
    }
}
