using PropertiesManagerNS;

namespace DataLayer.RawDAO
{
    /// <summary>
    /// The "Data Extraction" settings of the library generation: the folder in which the raw
    /// files of a search result are looked for when the environment names none.
    /// </summary>
    public class DAOProperties
    {
        private static DAOProperties instance;

        private DirectoryProperty rawFileDirectory = new DirectoryProperty("", "Raw File Directory",
            "Folder holding the raw files of the search results");

        public static DAOProperties getInstance()
        {
            if (instance == null)
            {
                instance = new DAOProperties();
            }
            return instance;
        }

        public string getRawFileDirectory()
        {
            return rawFileDirectory.get();
        }
    }
}
