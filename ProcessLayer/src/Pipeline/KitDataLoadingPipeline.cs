/*
 * Runs the kit loading pipeline for one experiment. Kit files are loaded into the experiment, each
 * LC run then goes through the run processes in turn, and finally the experiment processes run
 * over the whole experiment. The experiment is locked from the start of doRun until just before
 * the final message. Observers receive a start message, an abort message when the pipeline was
 * aborted, and a finalizing message. The DAO is kept in a field only while loading, so that abort
 * can reach it during that step.
 */
using System;
using System.Linq;
using ObserverLib;
using Genesis.TransferObjects;
using EnvironmentVariables;
using System.Collections.Generic;
using TELVOTRORawAPI;
using ProcessLayer.Pipeline.RunProcesses;
using ProcessLayer.Pipeline.ExperimentProcesses;
using FragLib;
using MessageLoggerNS;
using DataLayer.KitDAO;
using KitFilePackageManagement;
using GenesisEnvironmentUtil;

namespace ProcessLayer.Pipeline
{
    public class KitDataLoadingPipeline : AbstractPipeline
    {
        /// <summary>
        /// allowBroadcast compares the software version with this value and returns true for any
        /// version at or above it.
        /// </summary>
        private const int NON_HRM_RUN_VERSION = -1;

        private List<KitFileManager> kits;
        private TelvotroKitDAO kitDao;

        public KitDataLoadingPipeline(Experiment exp, List<KitFileManager> kits)
            : base(exp)
        {
            this.kits = kits;
        }

        #region AbstractPipeline member functions


        protected override void doRun()
        {
            notifyAll(new ProcessMessage(currentExperiment, getName(), this, 0.0));
            MessageLogger.getInstance().logLine(getName(), ErrorLevel.STATUS, MessageType.CONSOLE, null, currentExperiment.getMessageChannel());
            // Locked before loading starts and released only near the end of doRun, on both the
            // finished and the aborted path.
            currentExperiment.setLock(true);

            loadRunData();

            // Progress is sized by the run count taken after loading has finished.
            initializeProcessCount(currentExperiment.Count());

            int runIndex = 0;

            if (!isAborted)
            {              
                //---------------------Execute Runs processes one by one---------------------------
                for (int iRuns = 0; iRuns < currentExperiment.Count(); iRuns++) //assuming all LCRuns of an Experiment have the same protease
                {
                    LcRun run = currentExperiment[iRuns];

                    // Null runs, runs flagged to abort, and every run after a pipeline abort are
                    // skipped without raising runIndex.
                    if ((run == null) || (run.Abort) || isAborted)
                        continue;

                    run.clearPrecursorDictionary();

                    MessageLogger.getInstance().logLine("", ErrorLevel.STATUS, MessageType.CONSOLE, null, currentExperiment.getMessageChannel());
                    MessageLogger.getInstance().logLine(@"Processing Run " + (iRuns + 1) + @"...", ErrorLevel.STATUS, MessageType.CONSOLE, null, currentExperiment.getMessageChannel());

                    // runIndex counts only runs that are actually executed, so skipped runs leave
                    // no gaps. A false result stops the remaining runs, but the experiment
                    // processes still run unless isAborted is set.
                    if (!execute(ref run, ++runIndex))
                    {
                        System.GC.Collect();
                        break;
                    }
                }
            }
            System.GC.Collect();

            //---------------------Execute Experiment processes on all at once.---------------------
            if (!isAborted)
            {
                MessageLogger.getInstance().logLine("", ErrorLevel.STATUS, MessageType.CONSOLE, null, currentExperiment.getMessageChannel());
                MessageLogger.getInstance().logLine("Processing Experiment... ", ErrorLevel.STATUS, MessageType.CONSOLE, null, currentExperiment.getMessageChannel());

                runExperimentProcesses();
            }
            else
            {
                // On abort the experiment's data is cleared and the experiment is marked aborted,
                // and observers get a Done message at 0.99 progress.
                currentExperiment.clearAll();
                currentExperiment.Abort = true;
                ProcessMessage pm = new ProcessMessage(currentExperiment, "Aborted", this, 0.99);
                pm.Done = true;
                notifyAll(pm);
            }

            // Checks the experiment's own flag, so an experiment marked aborted on the abort path
            // is reported as aborted here.
            if (!currentExperiment.Abort)
            {
                //---------------------Pipeline Executed---------------------------
                MessageLogger.getInstance().logLine("Pipeline Executed!", ErrorLevel.STATUS, MessageType.CONSOLE, null, currentExperiment.getMessageChannel());

            }
            else
            {
                MessageLogger.getInstance().logLine("Spectral Library Generation aborted", ErrorLevel.INFO, MessageType.CONSOLE, null, currentExperiment.getMessageChannel());
            }

            currentExperiment.setLock(false);
            notifyAll(finalizingMessage());
            System.GC.Collect();
            System.GC.WaitForFullGCApproach();
        }

        /// <summary>
        /// Kit Data loading takes place in this function.
        /// </summary>
        private void loadRunData()
        {
            // Stored in the field so that abort can forward to the DAO while loadKits is running.
            kitDao = new TelvotroKitDAO();
            kitDao.loadKits(currentExperiment, kits);
            // A loading error aborts the whole pipeline, and doRun then skips all run and
            // experiment processes.
            if (kitDao.pipelineError)
            {
                this.abort();
            }

            // After loading, abort only reaches the base class.
            kitDao = null; //Garbage collect

        }

        public override void abort()
        {
            if (kitDao != null)
                kitDao.abort();
            base.abort();
        }

        public override string getName()
        {
            return "Loading Kits...";
        }

        public override bool allowBroadcast()
        {
            //Check for Non-HRM version.
            int programVers = (int)GenesisEnvironmentUtil.Util.SOFTWAREVERSION;
            if (programVers >= NON_HRM_RUN_VERSION)
            {
                return true;
            }
            else
                return false;
        }
        #endregion
    }
}
