using EnvironmentVariables;
using MessageLoggerNS;
using ObserverLib;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses;
using SearchEngineProcessLayer.Pipeline.PostProcesses.SuperRunPostProcesses;
using SearchEngineProcessLayer.Pipeline.PreProcesses.ExperimentPreProcesses;
using SearchEngineProcessLayer.Pipeline.PreProcesses.SuperRunPreProcesses;
using SearchEngineProcessLayer.Pipeline.Processes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace SearchEngineProcessLayer.Pipeline
{
    /// <summary>
    /// main class of the type pipeline pattern 
    /// </summary>
    public abstract class AbstractPipeline : AbstractSuperRunPreProcess, IObserver
    {
        /// <summary>
        /// List with all the processes that will be run on the Experiment
        /// </summary>
        #region Datamembers
        protected List<AbstractExperimentPreProcess> experimentPreProcesses = new List<AbstractExperimentPreProcess>();

        /// <summary>
        /// List with all the processes that will be run on each SuperRun
        /// </summary>
        protected List<ASuperRunProcess> superRunPreProcesses = new List<ASuperRunProcess>();

        /// <summary>
        /// Ordered list of the processes executed on every run of a SuperRun, in the order they
        /// were added.
        /// </summary>
        protected List<AbstractProcess> runProcesses = new List<AbstractProcess>();

        /// <summary>
        /// Processes run on each SuperRun after all of its runs are done; these are counted twice
        /// in nrOfTotalProcesses.
        /// </summary>
        protected List<ASuperRunProcess> superRunPostProcesses = new List<ASuperRunProcess>();

        protected List<AExperimentPostProcess> experimentPostProcesses = new List<AExperimentPostProcess>();

        /// <summary>
        /// The current process, when not using several threads
        /// </summary>
        private AbstractProcess current;

        /// <summary>
        /// Set by abort(); checked between processes, so the process that is running when it is set
        /// is allowed to return first.
        /// </summary>
        protected bool isAborted = false;

        protected Experiment currentExperiment;

        protected List<SuperRun> runs;

        /// <summary>
        /// Guards current so abort() reads and aborts the same process that setCurrentProcess
        /// stored.
        /// </summary>
        private object PROCESSLOCK = new object();

        /// <summary>
        /// Progress counters; progress is nrOfFinishedProcesses / nrOfTotalProcesses * 100.
        /// </summary>
        protected int nrOfTotalProcesses = 0;
        protected int nrOfFinishedProcesses = 0;
        protected int nrOfRunProcesses = 0;
        protected int nrOfFinishedRunProcesses = 0;

        /// <summary>
        /// Stays -1 until the constructor sets it from the given list or from the experiment.
        /// </summary>
        protected int nrOfSuperRuns = -1;
        protected int nrOfRuns = -1;
        #endregion Datamembers

        /// <summary>
        /// Constructs a pipeline for an experiment
        /// With this pipeline all SuperRuns from the experiment will be used, unless a list of SuperRuns is given
        /// </summary>
        /// 
        /// <param name="exp">
        /// The experiment that holds all the superruns
        /// </param>
        /// <param name="runs">
        /// Optional list of superruns to process
        /// </param>
        public AbstractPipeline(Experiment exp, List<SuperRun> runs = null)
        {
            this.currentExperiment = exp;
            this.runs = runs;
            // With no list given, the count comes from the experiment itself; doExperiment fills
            // runs the same way later.
            nrOfSuperRuns = runs == null ? this.currentExperiment.Count : runs.Count;
        }
        
        public void run(bool newThread = true)
        {
            nrOfTotalProcesses = experimentPreProcesses.Count;
            // Each SuperRun adds its pre-processes, one step for all runs together and its
            // post-processes. Example: 2 SuperRuns, 4 pre and 2 post give 2*(4+1+2)=14.
            nrOfTotalProcesses += nrOfSuperRuns * (superRunPreProcesses.Count + 1 /*this is the runprocess step*/ + superRunPostProcesses.Count);
            // Post-processes are added a second time here, so the percentage shown may never reach
            // 100.
            nrOfTotalProcesses += superRunPostProcesses.Count * nrOfSuperRuns;
            nrOfTotalProcesses += experimentPostProcesses.Count;

            // Totals must be computed before starting, because processes are only added through
            // the add methods, before run is called.
            if (newThread)
            {
                //run the experiment on a new thread
                //enabling aborting during processes execution
                Task.Factory.StartNew(doExperiment, TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent);
            }
            else
            {
                doExperiment();
            }
        }

        /// <summary>
        /// Any exception is logged with its stack trace; the experiment lock is then not released
        /// and observers are not cleared.
        /// </summary>
        protected virtual void doExperiment()
        {
            try
            {
                currentExperiment.StartExp();

                MessageLogger.getInstance().logLine("Initialize Pipeline...", ErrorLevel.Normal, MessageType.User, null, currentExperiment.getChannel());

                // Filled lazily so the SuperRuns are taken from the experiment as it is at run
                // time.
                if (this.runs == null)
                {
                    this.runs = new List<SuperRun>();
                    this.runs.AddRange(currentExperiment);
                }

                // The experiment stays locked from the first SuperRun until all experiment
                // post-processes have run.
                currentExperiment.setLock(true);

                for (int i = 0; i < this.runs.Count; i++)
                {
                    SuperRun run = this.runs[i];

                    Stopwatch sw = Stopwatch.StartNew();
                    // Passed by ref, so a process may replace the SuperRun; run then holds the
                    // replacement for the timing and messages.
                    executeSuperRun(ref run, i);
                    sw.Stop();

                    // Stored in minutes, e.g. 90 s becomes 1.5.
                    run.executionTime = sw.Elapsed.TotalSeconds / 60;
                    Console.WriteLine("Total execution time for this superrun [min]: " + run.executionTime);

                    notifyAll(new SuperRunSummaryUpdatedMessage(run, this));
                    notifyAll(new UpdateGUIMessage(run, "SuperRun done", this));
                }

                // Runs even when SuperRuns were aborted; removing them is left to the
                // post-processes.
                doExperimentPostProcesses();
                Console.WriteLine("Total execution time of whole experiment [min]: " + currentExperiment.TotalExecutionTime);

                notifyAll(new UpdateGUIMessage(currentExperiment, "Experiment done", this));

                currentExperiment.setLock(false);

                MessageLogger.getInstance().logLine("Pipeline executed...", ErrorLevel.Normal, MessageType.User);
                notifyAll(new ExperimentSummaryUpdatedMessage(currentExperiment, this));

                notifyAll(finalizingMessage());
                // Done last so observers still receive the finalizing message.
                clearObservers();
            }
            catch (Exception e)
            {
                MessageLogger.getInstance().logLine(e.StackTrace, ErrorLevel.Error, MessageType.User, e, currentExperiment.getChannel());
            }
        }

        /// <summary>
        /// Override to send a different last message to observers.
        /// </summary>
        protected virtual ObserverMessage finalizingMessage()
        {
            return new ProcessMessage(currentExperiment, "Done", this);
        }

        /// <summary>
        /// Add a new IProcessPart. Using this method the pipeline initiator can customize the pipeline to his/her needs.
        /// </summary>
        /// <param name="process">
        /// The process that has to be added
        /// </param>
        public void addExperimentPreProcess(AbstractExperimentPreProcess process)
        {
            // Null is ignored; each process added reports to this pipeline, which forwards its
            // messages.
            if (process != null)
            {
                process.addObserver(this);
                experimentPreProcesses.Add(process);
            }
        }
        
        /// <summary>Add a new IProcessPart. Using this method the pipeline initiator can customize the pipeline to his/her needs.</summary>
        /// <param name="process">The process that has to be added</param>
        public void addSuperRunPreProcess(AbstractSuperRunPreProcess process)
        {
            if (process != null)
            {
                process.addObserver(this);
                superRunPreProcesses.Add(process);
            }
        }

        /// <summary>Add a new IProcessPart. Using this method the pipeline initiator can customize the pipeline to his/her needs.</summary>
        /// <param name="process">The process that has to be added</param>
        public void addRunProcess(AbstractProcess process)
        {
            if (process != null)
            {
                process.addObserver(this);
                runProcesses.Add(process);
            }
        }

        /// <summary>Add a new IProcessPart. Using this method the pipeline initiator can customize the pipeline to his/her needs.</summary>
        /// <param name="process">The process that has to be added</param>
        public void addSuperRunPostProcess(ASuperRunPostProcess process)
        {
            if (process != null)
            {
                process.addObserver(this);
                superRunPostProcesses.Add(process);
            }
        }

        /// <summary>Add a new IProcessPart. Using this method the pipeline initiator can customize the pipeline to his/her needs.</summary>
        /// <param name="process">The process that has to be added</param>
        public void addExperimentPostProcess(AExperimentPostProcess process)
        {
            if (process != null)
            {
                process.addObserver(this);
                experimentPostProcesses.Add(process);
            }
        }

        /// <summary>
        /// An exception is logged and the loop goes on; only an aborted experiment stops it. A
        /// failing process is not counted as finished.
        /// </summary>
        protected void doExperimentPostProcesses()
        {
            foreach (AExperimentPostProcess process in this.experimentPostProcesses)
            {
                notifyAll(new ProcessMessage(currentExperiment, process.getName(), this, nrOfFinishedProcesses / (double)nrOfTotalProcesses * 100));

                MessageLogger.getInstance().logLine(process.getName(), ErrorLevel.Normal, MessageType.User);

                try
                {
                    // Passed by ref; the process may replace currentExperiment.
                    process.execute(ref currentExperiment);
                    nrOfFinishedProcesses++;

                    if (currentExperiment.Aborted)
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    MessageLogger.getInstance().logLine(e.Message, ErrorLevel.Error, MessageType.User, e, currentExperiment.getChannel());
                }
            }
        }

        #region AbstractSuperRunPreProcess implementation
        /// <summary>
        /// Does nothing when there are no run processes, not even the pre- and post-processes, and
        /// nothing is counted.
        /// </summary>
        internal override void executeSuperRun(ref SuperRun superRun, int superNr)
        {
            if (runProcesses.Count > 0)
            {
                DateTime startTime = DateTime.Now;

                int channel = superRun.getChannel();

                notifyAll(new ProcessMessage(superRun, "SuperRun " + (superNr + 1) + "/" + nrOfSuperRuns + ": Initializing", this, nrOfFinishedProcesses / (double)nrOfTotalProcesses * 100));
                MessageLogger.getInstance().logLine("SuperRun " + (superNr + 1) + "/" + nrOfSuperRuns + ": Initializing", ErrorLevel.Normal, MessageType.User);
                executeSuperRunProcesses(superRun, this.superRunPreProcesses, superNr);

                notifyAll(new ProcessMessage(superRun, "SuperRun " + (superNr + 1) + "/" + nrOfSuperRuns + ": Processing runs", this, nrOfFinishedProcesses / (double)nrOfTotalProcesses * 100));
                this.nrOfRuns = superRun.runPerMZRange.Count;
                // One run step per search beyond the first, e.g. 5 processes and 3 searches give
                // 7.
                this.nrOfRunProcesses = runProcesses.Count + superRun.nrOfSearches - 1;
                for (int i = 0; i < superRun.runPerMZRange.Count && !isAborted; i++)
                {
                    // Reset for each run, so the run progress counts from zero every time.
                    nrOfFinishedRunProcesses = 0;
                    executeRunProcesses(superRun.runPerMZRange[i], i);
                }

                //Remove progress bar in main GUI window
                notifyAll(new StatusBarMessage("", this));

                executeSuperRunProcesses(superRun, this.superRunPostProcesses, superNr);

                notifyAll(new ProcessMessage(superRun, "SuperRun " + (superNr + 1) + "/" + nrOfSuperRuns + ": Done", this, nrOfFinishedProcesses / (double)nrOfTotalProcesses * 100));
                MessageLogger.getInstance().logLine(getName() + " processed in " + DateTime.Now.Subtract(startTime).TotalSeconds + " s", ErrorLevel.Normal, MessageType.User, null, currentExperiment.getChannel());
            }
        }

        /// <summary>
        /// Skipped as a whole when the SuperRun was already aborted; then nothing is counted as
        /// finished.
        /// </summary>
        private void executeSuperRunProcesses(SuperRun superRun, List<ASuperRunProcess> superRunProcesses, int superNr)
        {
            if (!superRun.Aborted)
            {
                foreach (ASuperRunProcess process in superRunProcesses)
                {
                    try
                    {
                        notifyAll(new ProcessMessage(superRun, "SuperRun " + (superNr + 1) + "/" + nrOfSuperRuns + ": " + process.getName(), this, nrOfFinishedProcesses / (double)nrOfTotalProcesses * 100));

                        MessageLogger.getInstance().logLine("SuperRun " + (superNr + 1) + "/" + nrOfSuperRuns + ": " + process.getName(), ErrorLevel.Normal, MessageType.User);

                        process.executeSuperRun(ref superRun, superNr);

                        Console.WriteLine("Peak memory working set: " + Util.getPeakWorkingSetMemory() + " MB");

                        // Aborting the pipeline marks the SuperRun aborted so later stages skip
                        // it.
                        if (isAborted)
                        {
                            superRun.Abort();
                            break;
                        }
                        else if (superRun.Aborted)
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions thrown during an abort are logged as a normal user abort, not
                        // as errors.
                        if (!isAborted)
                        {
                            MessageLogger.getInstance().logLine(e.Message, ErrorLevel.Error, MessageType.User, e, superRun.getChannel());
                        }
                        else
                        {
                            MessageLogger.getInstance().logLine("Process Aborted by User", ErrorLevel.Normal, MessageType.User, e, superRun.getChannel());
                        }
                    }
                    finally
                    {
                        // Counted in finally, so a failed process still moves the progress on.
                        nrOfFinishedProcesses++;
                    }
                }
            }
        }

        /// <summary>Do all that need to be done on a run level</summary>
        /// <param name="run">The run that has to be processed</param>
        /// <param name="runNr">The number of the run</param>
        private void executeRunProcesses(Run run, int runNr)
        {
            foreach (AbstractProcess process in runProcesses)
            {
                try
                {
                    MessageLogger.getInstance().logLine("Run " + (runNr + 1) + "/" + nrOfRuns + ": " + process.getName(), ErrorLevel.Normal, MessageType.User);

                    // Recorded so abort() can stop this process while it is running.
                    setCurrentProcess(process);
                    process.execute(ref run, runNr, this.nrOfRunProcesses, ref this.nrOfFinishedRunProcesses);

                    Console.WriteLine("Peak memory working set: " + Util.getPeakWorkingSetMemory() + " MB");
                    if (isAborted)
                    {
                        // Aborts the parent SuperRun, so its post-processes are skipped.
                        run.getParent().Abort();
                        break;
                    }
                }
                catch (Exception e)
                {
                    if (!isAborted)
                    {
                        MessageLogger.getInstance().logLine(e.Message, ErrorLevel.Error, MessageType.User, e, run.getChannel());
                    }
                    else
                    {
                        MessageLogger.getInstance().logLine("Process Aborted by User", ErrorLevel.Normal, MessageType.User, e, run.getChannel());
                    }
                }
                finally
                {
                    nrOfFinishedRunProcesses++;
                }
            }
        }
        #endregion

        #region IAbortable Members
        /// <summary>
        /// Abort the pipeline
        /// </summary>
        public override void abort()
        {
            lock (PROCESSLOCK)
            {
                AbstractProcess process = getCurrentProcess();
                isAborted = true;
                if (process != null)
                {
                    process.abort();
                }
            }
        }
        #endregion IAbortable Members

        /// <summary>
        /// last method to be called when the pipeline is not used anymore
        /// System.GC (the garbage collector) will then do the garbage collection 
        /// on the complex datastructures created and used by this pipeline
        /// </summary>
        public void close()
        {
            runs.Clear();
            runs = null;
            currentExperiment = null;
        }

        public Experiment Experiment
        {
            get
            {
                return currentExperiment;
            }
        }

        private void setCurrentProcess(AbstractProcess process)
        {
            lock (PROCESSLOCK)
            {
                current = process;
            }
        }

        private AbstractProcess getCurrentProcess()
        {
            AbstractProcess result = null;
            lock (PROCESSLOCK)
            {
                result = current;
            }
            return result;
        }

        #region IObserver Members
        /// <summary>
        /// Forwards messages from child processes to this pipeline's observers; after an abort all
        /// are dropped.
        /// </summary>
        public virtual void notify(ObserverMessage message)
        {
            if (!isAborted)
            {
                // A process that sends an Experiment replaces the one the pipeline works on.
                if (message.Value is Experiment)
                {
                    currentExperiment = (Experiment)message.Value;
                }

                notifyAll(message);
            }
        }
        #endregion
    }
}
