using System.Collections.Generic;
using System.IO;
using ProteomicsTools.TransferObjects;

namespace ProteomicsTools.Parser.Fasta
{
    /// <summary>
    /// The managed protein databases: the .bgsfasta files in one folder, and the file of parsing
    /// rules beside them. Singleton; the first build wins.
    /// </summary>
    public class FASTADBManager
    {
        private static FASTADBManager instance;

        private readonly string databaseDirectory;
        private readonly string ruleDBPath;

        private FASTADBManager(string databaseDirectory, string ruleDBPath)
        {
            this.databaseDirectory = databaseDirectory;
            this.ruleDBPath = ruleDBPath;
            Directory.CreateDirectory(databaseDirectory);
        }

        /// <summary>
        /// Creates the database folder when it is missing. Later calls keep the first instance.
        /// </summary>
        public static void buildInstance(string databaseDirectory, string ruleDBPath)
        {
            if (instance == null)
            {
                instance = new FASTADBManager(databaseDirectory, ruleDBPath);
            }
        }

        public static FASTADBManager getInstance()
        {
            return instance;
        }

        /// <summary>
        /// The managed databases imported from a file of this name, with their headers only
        /// loaded; the case of the name is ignored.
        /// </summary>
        public List<ManagedFASTAFile> getFASTAByOriginalFileName(string originalFileName)
        {
            List<ManagedFASTAFile> found = new List<ManagedFASTAFile>();
            foreach (string path in Directory.GetFiles(databaseDirectory, "*" + ManagedFASTAFile.FASTAFILEEXTENSION))
            {
                ManagedFASTAFile fasta = new ManagedFASTAFile(path);
                if (string.Equals(fasta.OriginalFileName, originalFileName, System.StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(fasta);
                }
            }
            return found;
        }
    }
}
