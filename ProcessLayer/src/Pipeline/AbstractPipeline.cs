/*
 * Runs an experiment through three stages in a fixed order: preprocessors on the whole experiment,
 * then every registered run process on each run, then the experiment-level post processes. The
 * pipeline registers itself as observer of every process it is given. It forwards their messages
 * to its own observers and adopts any Experiment carried in a message as its current experiment.
 * Progress is reported as numProcessesFinished / numProcesses. A lock guards the references to the
 * executing step so that abort, called from another thread, can reach it. Because the pipeline is
 * itself an AbstractRunProcess, its execute can run all its run processes on one run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EnvironmentVariables;
using DataLayer;
using Genesis.TransferObjects;
using ProcessLayer.Pipeline.ExperimentProcesses;
using ProcessLayer.Pipeline.PreProcesses;
using ProcessLayer.Pipeline.RunProcesses;
using MessageLoggerNS;
using ObserverLib;
using ProcessLayer.ProteinInference;
using Util = EnvironmentVariables.Util;

namespace ProcessLayer.Pipeline
{
    public abstract class AbstractPipeline : AbstractRunProcess, IObserver
    {
        /// <summary>
        /// Guards currentRunProcess and currentExperimentProcess; abort holds it while calling
        /// abort on them, so a step cannot be swapped in halfway through an abort.
        /// </summary>
        private readonly object PROCESSLOCK = new object();
        private readonly List<AbstractRunProcess> runProcesses = new List<AbstractRunProcess>();
        private readonly List<AbstractExperimentProcess> experimentProcesses = new List<AbstractExperimentProcess>();
        private readonly List<AbstractPreprocessor> preProcesses = new List<AbstractPreprocessor>();

        private AbstractRunProcess currentRunProcess;
        private AbstractExperimentProcess currentExperimentProcess;

        /// <summary>
        /// Stays -1 until initializeProcessCount sets it; it is used only in progress message text.
        /// </summary>
        protected int numRuns = -1;
        protected bool isAborted;
        protected Experiment currentExperiment;

        /// <summary>
        /// When null, doRun fills it with every run of the experiment; otherwise only the runs in
        /// this list are processed.
        /// </summary>
        private List<LcRun> runs;

        /// <summary>
        /// Denominator of every progress fraction. numProcessesFinished counts run steps when they
        /// start and experiment steps when they succeed.
        /// </summary>
        protected int numProcesses;
        protected int numProcessesFinished;
        protected int processesCounterStart;


        public AbstractPipeline(Experiment exp)
        {
            currentExperiment = exp;
        }


        /// <summary>
        /// The threaded path sets the process count first so progress fractions have a denominator,
        /// then starts doRun as a long-running task attached to the parent. The task is not
        /// returned, so callers learn of completion from the finalizing observer message. The
        /// synchronous path calls doRun directly and does not initialize the count here.
        /// </summary>
        public void run(bool newThread = true)
        {
            if (newThread)
            {
                var n = runs == null ? currentExperiment.Count() : runs.Count;
                initializeProcessCount(n);
                Task.Factory.StartNew(doRun, TaskCreationOptions.AttachedToParent | TaskCreationOptions.LongRunning);
            }
            else
            {
                doRun();
            }
        }

        /// <summary>
        /// Example: 2 run processes, 3 runs and 5 post processes give 2 * 3 + 5 = 11.
        /// </summary>
        protected void initializeProcessCount(int n)
        {
            numRuns = n;
            numProcesses = (runProcesses.Count * numRuns) + experimentProcesses.Count();
        }

        public Experiment Experiment
        {
            get { return currentExperiment; }
        }


        /// <summary>
        /// The order matters: lock the experiment, preprocess, process runs until the first abort,
        /// run post processes, unlock, collect garbage, send the final message, then detach
        /// observers. Any exception is logged to the experiment's channel, and the steps after it
        /// in the try block are not reached.
        /// </summary>
        protected virtual void doRun()
        {
            try
            {
                // Takes a snapshot of the experiment's runs, so the loop below is not affected by
                // later changes to the experiment itself.
                if (runs == null)
                {
                    runs = new List<LcRun>();
                    runs.AddRange(currentExperiment);
                }

                currentExperiment.setLock(true);
                notifyAll(
                    new ProcessMessage(currentExperiment, "Initializing Pipeline...", this, 0));
                executePreProcesses();
                for (var i = 0; i < runs.Count; i++)
                {
                    var run = runs[i];
                    // The Abort flag is checked before each run, so an abort from another thread
                    // stops the loop at the next run boundary. A failing run also stops it,
                    // because execute then returns false.
                    if (currentExperiment.Abort || !execute(ref run, i))
                        break;
                }

                // This is called even after an abort; it then clears the experiment at its first
                // check instead of running any step.
                runExperimentProcesses();

                currentExperiment.setLock(false);

                EnvironmentVariables.Util.FlushFullGC(true);

                notifyAll(finalizingMessage());
                clearObservers();
            }
            catch (Exception e)
            {
                MessageLogger.getInstance().logLine(e.Message, ErrorLevel.ERROR, type: MessageType.GUI, e: e,
                    channel: currentExperiment.getMessageChannel());
                Console.WriteLine(e.StackTrace);
            }
        }



        /// <summary>
        /// A null process is ignored. Steps run in the order they are added, and their messages
        /// pass through notify.
        /// </summary>
        public void addPostProcess(AbstractExperimentProcess process)
        {
            if (process != null)
            {
                process.addObserver(this);
                experimentProcesses.Add(process);
            }
        }

        /// <summary>
        /// Each preprocessor receives the experiment by reference and so may replace
        /// currentExperiment. A failure is logged, and the remaining preprocessors still run.
        /// </summary>
        private void executePreProcesses()
        {
            foreach (var process in preProcesses)
            {
                try
                {
                    MessageLogger.getInstance().logLine(process.getName(), ErrorLevel.INFO, type: MessageType.GUI,
                        e: null, channel: currentExperiment.getMessageChannel());
                    process.execute(ref currentExperiment);
                }
                catch (Exception exc)
                {
                    MessageLogger.getInstance().logLine(exc.Message, ErrorLevel.ERROR, type: MessageType.GUI, e: exc,
                        channel: currentExperiment.getMessageChannel());
                }
            }
        }

        /// <summary>
        /// Applies each run process to the run in registration order. The counter is raised before
        /// the step runs, so a step counts as finished while it runs. Example: with numProcesses
        /// 11, the first step of the first run reports 1/11 ≈ 0.09. The method returns false and
        /// sets the experiment's Abort flag if a step returns false or throws; it returns true only
        /// after all steps succeed.
        /// </summary>
        internal override bool execute(ref LcRun run, int runNr)
        {
            foreach (var process in runProcesses)
            {
                try
                {
                    numProcessesFinished++;
                    if (process.allowBroadcast())
                        MessageLogger.getInstance().logLine(process.getName(), ErrorLevel.INFO, type: MessageType.GUI, e: null, channel: currentExperiment.getMessageChannel());
                    notifyAll(new ProcessMessage(null, "Run " + runNr + "/" + numRuns + ": " + process.getName(), this, numProcessesFinished / (double)numProcesses));
                    // Recorded under the lock so that abort can reach the step that is running
                    // now.
                    setCurrentRunProcess(process);
                    // abort() can also set isAborted from another thread.
                    isAborted = !process.execute(ref run, runNr);
                    if (isAborted)
                    {
                        notifyAll(new ProcessMessage(run, "Run " + runNr + "/" + numRuns + ": Aborted", this, numProcessesFinished / (double)numProcesses));
                        currentExperiment.Abort = true;
                        return false;
                    }
                    notifyAll(new ProcessMessage(run, "Run " + runNr + "/" + numRuns + ": Done", this, numProcessesFinished / (double)numProcesses));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.StackTrace);
                    MessageLogger.getInstance().logLine(e.Message, ErrorLevel.ERROR, type: MessageType.GUI, e: e, channel: currentExperiment.getMessageChannel());
                    notifyAll(new ProcessMessage(run, "Run " + runNr + "/" + numRuns + ": Aborted " + process + ": " + e.Message, this, numProcessesFinished / (double)numProcesses));
                    currentExperiment.Abort = true;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The Abort flag is checked before each step; once it is set, the experiment data is
        /// cleared and the loop stops. An exception is logged and the next step still runs. The
        /// counter advances only after a step succeeds.
        /// </summary>
        protected void runExperimentProcesses()
        {
            foreach (var process in experimentProcesses)
            {
                if (!currentExperiment.Abort)
                {
                    if (process.allowBroadcast())
                        MessageLogger.getInstance().logLine(process.getName(), ErrorLevel.INFO, type: MessageType.GUI, e: null, channel: currentExperiment.getMessageChannel());
                    try
                    {
                        notifyAll(new ProcessMessage(null, process.getName(), this, numProcessesFinished / (double)numProcesses));
                        setCurrentExperimentProcess(process);
                        process.execute(ref currentExperiment);
                        numProcessesFinished++;
                    }
                    catch (Exception e)
                    {
                        MessageLogger.getInstance().logLine(e.Message, ErrorLevel.ERROR, type: MessageType.GUI, e: e, channel: currentExperiment.getMessageChannel());
                    }
                }
                else
                {
                    currentExperiment.clearAll();
                    break;
                }
            }
        }

        /// <summary>
        /// Progress is capped at 0.99 and Done is marked; subclasses may replace this message.
        /// </summary>
        protected virtual ObserverMessage finalizingMessage()
        {
            return new ProcessMessage(currentExperiment, "done", this, 0.99) { Done = true };
        }

        /// <summary>
        /// A null process is ignored. The order of registration is the order in which steps run on
        /// each run.
        /// </summary>
        public void addRunProcess(AbstractRunProcess process)
        {
            if (process != null)
            {
                process.addObserver(this);
                runProcesses.Add(process);
            }
        }

        /// <summary>
        /// A null processor is ignored; preprocessors run once, before any run is processed.
        /// </summary>
        public void addPreProcessor(AbstractPreprocessor processor)
        {
            if (processor != null)
            {
                processor.addObserver(this);
                preProcesses.Add(processor);
            }
        }

        /// <summary>
        /// Sets the experiment's Abort flag first, so that the doRun and post-process loops stop at
        /// their next check. It then aborts whichever run and experiment process were last recorded
        /// as current.
        /// </summary>
        public override void abort()
        {
            currentExperiment.Abort = true;
            lock (PROCESSLOCK)
            {
                var rp = getCurrentRunProcess();
                isAborted = true;
                rp?.abort();
                var ep = getCurrentExperimentProcess();
                ep?.abort();
            }
        }

        /// <summary>
        /// This and the three accessors below read and write the current-step references only under
        /// PROCESSLOCK, the same lock abort uses.
        /// </summary>
        private void setCurrentExperimentProcess(AbstractExperimentProcess process)
        {
            lock (PROCESSLOCK)
            {
                currentExperimentProcess = process;
            }
        }

        private AbstractExperimentProcess getCurrentExperimentProcess()
        {
            var res = (AbstractExperimentProcess)null;
            lock (PROCESSLOCK)
            {
                res = currentExperimentProcess;
            }
            return res;
        }

        private void setCurrentRunProcess(AbstractRunProcess process)
        {
            lock (PROCESSLOCK)
            {
                currentRunProcess = process;
            }
        }

        private AbstractRunProcess getCurrentRunProcess()
        {
            AbstractRunProcess res = null;
            lock (PROCESSLOCK)
            {
                res = currentRunProcess;
            }
            return res;
        }

        /// <summary>
        /// Callback for every registered process. A message carrying an Experiment replaces
        /// currentExperiment, so later steps and abort act on it; the message is then forwarded
        /// unchanged.
        /// </summary>
        public void notify(ObserverMessage message)
        {
            if (message.Value is Experiment)
            {
                currentExperiment = (Experiment)message.Value;
            }
            notifyAll(message);
        }
    }
}
