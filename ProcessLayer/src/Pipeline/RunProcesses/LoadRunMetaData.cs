/*
 * Reads instrument metadata from the run's raw file into run.MetaData, picking a reader by file
 * type (RAW or WIFF). The path is directory, backslash, name and extension, and the file must
 * exist and pass FileUtil.checkResource. Otherwise nothing is read, and for a QC experiment a
 * warning says QC data will not be recorded.
 */
using Genesis.TransferObjects;
using EnvironmentVariables;
using DataLayer.RawDAO;

namespace ProcessLayer.Pipeline.RunProcesses
{
    public class LoadRunMetaData: AbstractRunProcess
    {
        internal override bool execute(ref LcRun run, int runNr)
        {
            string rawFile = run.RawFileDirectoryPath + "\\" + run.RawFileName + run.RawFileExtension;

            if(System.IO.File.Exists(rawFile) && FileUtil.checkResource(rawFile, false))
            {
                IRawMetaDAO dao = null;

                if (run.RawFileType == EnumMassSpecFileTypes.RAW_FILE)
                {
                    dao = new DataLayer.RawDAO.Thermo.MetaDAO.ThermoSG_MDAO();
                }
                else if (run.RawFileType == EnumMassSpecFileTypes.WIFF_FILE)
                {
                    dao = new DataLayer.RawDAO.ABSciex.MetaDAO.AbSciexSG_MDAO();
                }

                // Other file types leave MetaData as it was; the reader is opened, queried and
                // closed in that order.
                if (dao != null)
                {
                    dao.open(rawFile);
                    run.MetaData = dao.getMetaData();
                    dao.close();
                }
            }
            else if(run.getParent().IsQcExperiment)
            {
                MessageLoggerNS.MessageLogger.getInstance().logLine("Raw file not found: " + rawFile + ". QC data will not be recorded!", MessageLoggerNS.ErrorLevel.WARN, MessageLoggerNS.MessageType._FILE, null, run.getParent().getMessageChannel());
            }

            return !abortProcess;
        }

        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            return "Loading raw files...";
        }

        public override bool allowBroadcast()
        {
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= Genesis.TransferObjects.VERSION.RAW;
        }
    }
}
