/*
 * Writes an experiment's results through each configured report generator into one output
 * directory. For benchmark experiments it first records peak memory and stops the experiment, so
 * that stop comes before any report is generated. Reports run one after another in array order,
 * and a report that throws is logged as a warning without stopping the rest.
 */
using System;

using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Reporting;

using MessageLoggerNS;
using ObserverLib;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using EnvironmentVariables;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    /// <summary>
    /// This post process creates the result objects after search results of an experiment are available.
    /// </summary>
    public class ExperimentOutput : AExperimentPostProcess
    {
        private IReportGenerator[] reports;
        /// <summary>
        /// Passed unchanged to every report's generate call.
        /// </summary>
        private String outputDestination;

        public ExperimentOutput(IReportGenerator[] reports, String outputDirectory)
            : base()
        {
            this.reports = reports;
            this.outputDestination = outputDirectory;
        }

        internal override void execute(ref Experiment exp)
        {
            if (exp.IsBenchmark)
            {
                exp.PeakWorkingSetMemory = Util.getPeakWorkingSetMemory();
                exp.StopExp();
            }

            foreach (IReportGenerator report in reports)
            {
                // Catching per report lets later reports still run after one fails; the exception
                // is passed to the logger with the warning.
                try
                {
                    MessageLogger.getInstance().logLine("Generating " + report.GetName(), ErrorLevel.VERBOSE, MessageType.PERMANENT, null, exp.getChannel());
                    report.generate(outputDestination, exp);
                }
                catch (Exception e)
                {
                    MessageLogger.getInstance().logLine("Failed to generate " + report.GetName() +"!", ErrorLevel.WARNING, MessageType.PERMANENT, e, exp.getChannel());
                }
            }
        }

        public override string getName()
        {
 	        return "Generating Output";
        }

        public override void abort()
        {
        }
    }
}
