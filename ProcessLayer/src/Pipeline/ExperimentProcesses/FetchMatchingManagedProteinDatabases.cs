/*
 * Looks up each protein sequence file of the experiment in the managed FASTA database by its file
 * name and stores the matches on the experiment; the manager instance is built from the
 * environment's FASTA directory and rule database before it is fetched.
 */
using System.Collections.Generic;
using System.IO;
using Genesis.TransferObjects;
using GenesisEnvironmentUtil;
using ProteomicsTools.Parser.Fasta;
using ReaderInterface;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class FetchMatchingManagedProteinDatabases : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            List<string> databases = e.getProteinSequenceFileName();
            Dictionary<string, string> rawFileToModel = new Dictionary<string, string>();
            List<ProteomicsTools.TransferObjects.ManagedFASTAFile> ManagedFASTAFiles = new List<ProteomicsTools.TransferObjects.ManagedFASTAFile>();
            FASTADBManager.buildInstance(Util.getFastaDBDirPath(), Util.getFastaRuleDBPath());
            FASTADBManager fasta = FASTADBManager.getInstance();
            foreach (string db in databases)
            {
                List<ProteomicsTools.TransferObjects.ManagedFASTAFile> dbs = fasta.getFASTAByOriginalFileName(Path.GetFileName(db));
                // Names with no managed match, or with more than one, are skipped, so the stored
                // list can be shorter than the input or empty.
                if (dbs != null && dbs.Count == 1)
                {
                    ManagedFASTAFiles.Add(dbs[0]);
                }
            }
            e.ManagedFastaFiles = ManagedFASTAFiles;
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Fetching Managed Protein Databases";
        }

        public override bool allowBroadcast()
        {
            return true;
        }
    }
}
