/*
 * Ends an experiment by dropping each super run's main search FASTA, stopping non-benchmark
 * experiments after recording peak memory, and telling the GUI the experiment is done.
 */
using EnvironmentVariables;
using MessageLoggerNS;
using ObserverLib;

using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    public class CleanUpExperiment : AExperimentPostProcess
    {
        public override void abort()
        {
        }

        public override string getName()
        {
 	        return "Cleaning up experiment...";
        }

        internal override void execute(ref Experiment exp)
        {
            MessageLogger.getInstance().logLine("CLEANING UP EXPERIMENT", ErrorLevel.POLITE, MessageType.PERMANENT, null, exp.getChannel());
            // The FASTA reference is cleared on every super run, so later steps must not read
            // mainSearchFasta.
            foreach (SuperRun run in exp) run.mainSearchFasta = null;
            
            // Benchmark experiments are stopped in ExperimentOutput instead, before their reports
            // are written.
            if (!exp.IsBenchmark)
            {
                exp.PeakWorkingSetMemory = Util.getPeakWorkingSetMemory();
                exp.StopExp();
            }

            notifyAll(new UpdateGUIMessage(exp, "Experiment done", this));
        }

    }
}
