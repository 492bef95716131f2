/*
 * Loads the run's raw data through ThermoSG_DAO, but only for QC experiments or when the analysis
 * profile turns optimized TIC loading off; the profile must be an AnalysisPropertiesProfile or the
 * cast throws.
 */
using Genesis.TransferObjects;
using ProcessLayer.AnalysisProperties;
using DataLayer.RawDAO;
using DataLayer.RawDAO.Thermo.DAO;

namespace ProcessLayer.Pipeline.RunProcesses
{
    public class LoadTIC: AbstractRunProcess
    {
        internal override bool execute(ref LcRun run, int runNr)
        {
            bool optimizeTicLoading = ((AnalysisPropertiesProfile)run.getParent().AnalysisProfile).optimizeTICLoading();

            if (run.getParent().IsQcExperiment || (!optimizeTicLoading))
            {
                ThermoSG_DAO dao = new ThermoSG_DAO(run);
                dao.loadRunData();
                dao.close();
            }

            return !abortProcess;
        }

        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            return "Loading raw data";
        }

        public override bool allowBroadcast()
        {
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= Genesis.TransferObjects.VERSION.RAW;
        }
    }
}
