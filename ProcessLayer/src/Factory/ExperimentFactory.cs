/*
 * Builds an Experiment from search-engine output by choosing a reader for the given engine,
 * loading through it, then pointing each LC run at the raw-file directory. Callers reach it only
 * through the shared Instance.
 */
using DataLayer;
using DataLayer.MaxQuantDAO;
using DataLayer.ProteomeDiscovererDAO;
using DataLayer.ProteinPilotDAO;
using System.Collections.Generic;
using System.IO;
using Genesis.TransferObjects;
using ProteomicsTools.Data;

namespace ProcessLayer.Factory
{
    public class ExperimentFactory
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards; the private constructor
        /// leaves no other way to make one.
        /// </summary>
        private static ExperimentFactory instance;

        private ExperimentFactory() { }

        public static ExperimentFactory Instance
        {
            get
            {
                if ( instance == null )
                {
                    instance = new ExperimentFactory();
                }
                return instance;
            }
        }

        public Experiment getExperiment( string searchFilesPath, string rawRepositoryPath, SearchEngine engine )
        {
            Experiment experiment = null;
            
            if ( engine == SearchEngine.MAXQUANT )
            {
                ADAO maxQuantDao = new MaxQuant_DAO( searchFilesPath );
                // The experiment is named after the last path segment, so "C:\results\run1" gives
                // "run1".
                experiment = maxQuantDao.loadExperiment( Path.GetFileName( searchFilesPath ) );
            }
            else if ( engine == SearchEngine.PROTEOME_DISCOVERER )
            {
                // The Proteome Discoverer factory takes a list of paths, so the single path is
                // wrapped in one.
                List<string>  temp = new List<string>() { searchFilesPath };
                ADAO pdDao = DataLayer.ProteomeDiscovererDAO.PdDaoFactory.Instance.getDAO( temp );
                experiment = pdDao.loadExperiment( Path.GetFileName( searchFilesPath ) );
            }
            else if ( engine == SearchEngine.PROTEIN_PILOT )
            {
                ADAO ppDao = new PPilotExcelOutputReader( searchFilesPath );
                experiment = ppDao.loadExperiment( Path.GetFileName( searchFilesPath ) );
            }


            // Still null when the engine matches none of the three branches.
            if ( experiment != null )
            {
                foreach ( LcRun lcRun in experiment )
                {
                    // Every run gets the same raw-file directory, whichever engine produced it.
                    lcRun.RawFileDirectoryPath = rawRepositoryPath;
                }
            }

            return experiment;

        }
    }
}
