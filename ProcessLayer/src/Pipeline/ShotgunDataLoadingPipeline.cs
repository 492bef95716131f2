/*
 * Loads search-engine results into the experiment's runs through a DAO chosen from the results
 * info. It then runs the registered run processes on each usable run and, unless aborted, the
 * experiment processes, logging progress to the experiment's message channel. The DAO is held only
 * while loading so that abort can cancel it. The overridden doRun replaces the base sequence: it
 * runs no preprocessors, has no exception handling and does not detach observers.
 */
using DataLayer;
using Genesis.TransferObjects;
using MessageLoggerNS;
using ObserverLib;
using ProteomicsTools.Molecule;
using System;
using System.Collections.Generic;
using System.Linq;
using ErrorEventArgs = EnvironmentVariables.ErrorEventArgs;
using Util = EnvironmentVariables.Util;

namespace ProcessLayer.Pipeline
{
    public class ShotgunDataLoadingPipeline : AbstractPipeline
    {
        /// <summary>
        /// Describes where the search results are, and selects the DAO in loadRunData.
        /// </summary>
        private SearchEngineResultsInfo resultsInfo;
        private readonly bool loadAdditionalQcData;
        Dictionary<string, Protein> peptideProteinMap = new Dictionary<string, Protein>();

        //used so that we can abort a load pipeline..
        private ADAO sgResultsDAO;

        /// <summary>
        /// The caching flag is read from the analysis profile of the experiment stored by the base
        /// constructor.
        /// </summary>
        public ShotgunDataLoadingPipeline(Experiment exp, SearchEngineResultsInfo results, bool loadAdditionalQcData) : base(exp)
        {
            if (exp == null)
            {
                exp = new Experiment();
            }
            exp.doCaching = ((AnalysisProperties.AnalysisPropertiesProfile)currentExperiment.AnalysisProfile).getUseCaching();
            resultsInfo = results;
            this.loadAdditionalQcData = loadAdditionalQcData;
        }

        /// <summary>
        /// The process count is taken after loading, from the experiment's run count, not from a
        /// runs list.
        /// </summary>
        protected override void doRun()
        {
            notifyAll(new ProcessMessage(currentExperiment, getName(), this, 0));
            MessageLogger.getInstance().logLine(getName(), ErrorLevel.INFO, type: MessageType.GUI, e: null,
                currentExperiment.getMessageChannel());
            currentExperiment.setLock(true);

            //because we need to load runs first before the pipeline executes the list of 'preprocesses'
            loadRunData();

            initializeProcessCount(currentExperiment.Count());
            var r = 0;
            // An experiment that is not valid after loading counts as aborted, so no run is
            // processed and the abort branch below runs.
            isAborted = !currentExperiment.Valid;
            for (var i = 0; i < currentExperiment.Count() && !isAborted; i++)
            {
                var run = currentExperiment[i];
                // Null or aborted runs are skipped and get no run number.
                if (run == null || run.Abort)
                    continue;
                run.clearPrecursorDictionary();
                MessageLogger.getInstance().logLine("", ErrorLevel.INFO, type: MessageType.GUI, e: null,
                currentExperiment.getMessageChannel());
                MessageLogger.getInstance().logLine("Processing Run " + (i + 1) + "...", ErrorLevel.INFO, type: MessageType.GUI, e: null,
                    currentExperiment.getMessageChannel());
                // Run numbers count only processed runs. Example: if run 1 of runs 0 to 2 is
                // aborted, runs 0 and 2 are numbered 1 and 2. A false return ends the loop, and
                // isAborted may also be set by abort from another thread.
                if (!execute(ref run, ++r))
                {
                    break;
                }
                if (isAborted)
                    break;
            }

            // A run step that throws sets Experiment.Abort but not isAborted. That case still
            // takes this branch, and runExperimentProcesses clears the experiment at its first
            // check.
            if (!isAborted)
            {
                MessageLogger.getInstance().logLine("", ErrorLevel.INFO, type: MessageType.GUI, e: null,
                    currentExperiment.getMessageChannel());
                MessageLogger.getInstance().logLine("Processing Experiment... ", ErrorLevel.INFO, type: MessageType.GUI, e: null,
                    currentExperiment.getMessageChannel());

                runExperimentProcesses();
            }
            else
            {
                currentExperiment.clearAll();
                currentExperiment.Abort = true;
                // Observers receive this Done message and then the finalizing message below, so
                // there are two Done messages on abort.
                var message = new ProcessMessage(currentExperiment, "Aborted", this, 0.99);
                message.Done = true;
                notifyAll(message);
            }

            // This checks the experiment's Abort flag rather than isAborted, so failures raised
            // inside execute also produce the failure log line.
            if (!currentExperiment.Abort)
                MessageLogger.getInstance().logLine("Experiment processed!", ErrorLevel.INFO, type: MessageType.GUI, e: null,
                    currentExperiment.getMessageChannel());
            else
                MessageLogger.getInstance().logLine("Library generation pipeline failed. Click here to view the log.",
                    ErrorLevel.ERROR, type: MessageType.GUI, e: null,
                    currentExperiment.getMessageChannel());
            currentExperiment.setLock(false);
            notifyAll(finalizingMessage());
            Util.FlushFullGC();
        }

        /// <summary>
        /// prepares a list of all runs and loads run data into each run
        /// </summary>
        private void loadRunData()
        {
            // An experiment with no runs creates no DAO and loads nothing.
            if (currentExperiment.Count() > 0)
            {

                // A null DAO means nothing is loaded, and the runs stay as they were.
                sgResultsDAO = DAOFactory.getDao(resultsInfo);
                if (sgResultsDAO != null)
                {
                    // Removing before adding keeps the handler attached exactly once; it is
                    // detached again as soon as loading returns.
                    sgResultsDAO.RunDataLoadingProgressChanged -= SgResultsDAO_RunDataLoadingProgressChanged;
                    sgResultsDAO.RunDataLoadingProgressChanged += SgResultsDAO_RunDataLoadingProgressChanged;
                    sgResultsDAO.loadRunData(currentExperiment, loadAdditionalQcData);
                    sgResultsDAO.RunDataLoadingProgressChanged -= SgResultsDAO_RunDataLoadingProgressChanged;
                    //do not want to try and abort a task that is not running, but the pipeline is still holding onto the process
                    sgResultsDAO = null;
                }

            }
        }


        /// <summary>
        /// Progress stays 0 during loading, and only the text carries the counts. Example: Done 2
        /// and Total 5 give "Run 2/5: Loading Search Results...".
        /// </summary>
        private void SgResultsDAO_RunDataLoadingProgressChanged(object sender, ADAO.ProgressEventArgs e)
        {
            notifyAll(new ProcessMessage(currentExperiment, "Run " + e.Done + "/" + e.Total + ": " + getName(), this, 0));
        }

        public override string getName()
        {
            return "Loading Search Results...";
        }

        /// <summary>
        /// The DAO is aborted only while loading is in progress, because the field is null
        /// otherwise; the base abort then stops the processing steps.
        /// </summary>
        public override void abort()
        {
            sgResultsDAO?.abort();
            base.abort();
        }

        public override bool allowBroadcast()
        {
            // Returns true only when the configured software version compares at or above the
            // named release value.
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= GenesisEnvironmentUtil.SoftwareVersion.BETA_TEST_RELEASE_01_20_2018_BUILD_1;
        }
    }
}
