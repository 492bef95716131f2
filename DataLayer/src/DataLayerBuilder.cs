/*
 * Chooses a concrete ADAO reader from the search engine named in a SearchEngineResultsInfo and the
 * result files it lists. SearchEngineResultsInfo is a plain settings holder that the factory only
 * reads.
 */
using DataLayer.MaxQuantDAO;
using DataLayer.ProteomeDiscovererDAO;
using DataLayer.ProteinPilotDAO;
using DataLayer.GenericSearchResultDAO;

namespace DataLayer
{
    public class DAOFactory
    {
        /// <summary>
        /// Returns null when the file list is empty or the engine matches none of the four
        /// branches. Only the Proteome Discoverer branch receives the whole file list; the other
        /// readers get just the first file. Only the generic text reader uses the column map and
        /// delimiter.
        /// </summary>
        public static ADAO getDao(SearchEngineResultsInfo resultInfo)
        {
            if (resultInfo.SearchResultsFiles.Count > 0)
            {
                if(resultInfo.SearchEngineUsed == ProteomicsTools.Data.SearchEngine.MaxQuant)
                    return new MaxQuant_DAO(resultInfo.SearchResultsFiles[0]);
                else if (resultInfo.SearchEngineUsed == ProteomicsTools.Data.SearchEngine.ProteomeDiscoverer)
                    return PdDaoFactory.Instance.getDAO(resultInfo.SearchResultsFiles);
                else if (resultInfo.SearchEngineUsed == ProteomicsTools.Data.SearchEngine.ProteinPilot)
                    return new PPilotExcelOutputReader(resultInfo.SearchResultsFiles[0]);
                else if (resultInfo.SearchEngineUsed == ProteomicsTools.Data.SearchEngine.GenericText)
                    return new GenericSearchResultDAO.GenericSearchResultDAO(resultInfo.SearchResutlsColumnMap, resultInfo.SearchResultsDelimiter,  resultInfo.SearchResultsFiles[0]);
            }
            return null;

        }
    }

    public class SearchEngineResultsInfo
    {
        public System.Collections.Generic.List<string> SearchResultsFiles { get; set; }
        public ProteomicsTools.Data.SearchEngine SearchEngineUsed { get; set; }
    
        /// <summary>
        /// Maps column key names to field positions in each split row; the generic text reader
        /// treats a key missing from this map as an absent column.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> SearchResutlsColumnMap { get; set; }
        public char SearchResultsDelimiter { get; set; }
    }

}
