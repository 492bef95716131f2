/*
 * Builds a summary text for each LC run in the experiment and stores it on that run's Summary. For
 * each run, the protein group counts and accession ID counts are each paired as strings. The pairs
 * go to the spectral library helper together with the run's sequence, PICMID, fragment, protease,
 * search engine and q-value details. The loop ends early once the experiment's Abort flag is set.
 */
using KitFilePackageManagement;
using Genesis.TransferObjects;
using ObserverLib;
using System;
using System.Data.SqlClient;
using System.Data.SQLite;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class GenerateRunSummaryInfo : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            foreach (LcRun run in e)
            {
                // The flag is tested before each run, so runs after an abort keep whatever Summary
                // they already had.
                if (e.Abort)
                    break;
                // Each pair holds the TELVOTRO count first and the search-engine count second.
                Tuple<string, string> runProteinGroupCount = new Tuple<string, string>(run.bgsUniqueProteinGroupCount.ToString(), run.SEUniqueProteinGroupCount.ToString());
                Tuple<string, string> runAccessionIdCount = new Tuple<string, string>(run.bgsUniqueAccessionIdCount.ToString(), run.SEUniqueAccessionIdCount.ToString());
                string summary = SpectralLibraryExtension.getGenesisRunSummaryInfo(runProteinGroupCount, runAccessionIdCount, run.UniqueStrippedSequenceCount,
                    run.UniquePICMIDCount, run.UniquePICMIDWithChargeCount, run.FragmentCount, run.MainSearchProtease, run.SearchEngine.ToString(), run.HasQValue());
                run.Summary = summary;
            }
        }

        /// <summary>
        /// Does nothing, so stopping this process depends only on the experiment's Abort flag
        /// checked in execute.
        /// </summary>
        public override void abort()
        {
        }

        public override string getName()
        {
            return "Generating spectral library summary...";
        }

        public override bool allowBroadcast()
        {
            return true;
        }
    }
}
