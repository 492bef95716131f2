/*
 * Writes every configured report for one SuperRun into an output directory and creates the
 * directory if it is missing. Each report is generated inside its own try block. A failing report
 * is logged as an error, and the loop goes on to the remaining reports.
 */
using System;
using System.IO;
using MessageLoggerNS;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Reporting;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.SuperRunPostProcesses
{
    class SuperRunOutput : ASuperRunPostProcess
    {
        private IReportGenerator[] reports;
        private string outputDestination;

        public SuperRunOutput(IReportGenerator[] reports, string outputDirectory)
        {
            this.reports = reports;
            this.outputDestination = outputDirectory;
        }

        internal override void executeSuperRun(ref SuperRun run, int runNr)
        {
            // With more than one SuperRun in the parent, each gets a subfolder named after its raw
            // file name so the reports do not overwrite each other.
            String dir = run.getParent().Count > 1 ? outputDestination + "/" + Path.GetFileName(run.rawFilePath) : outputDestination;
            // Creates the folder before any report writes into it.
            if (!Directory.Exists(dir)) { Directory.CreateDirectory(dir); }

            foreach (IReportGenerator report in reports)
            {
                try
                {
                    MessageLogger.getInstance().logLine("Generating " + report.GetName(), ErrorLevel.CRITICAL, MessageType.GENERAL, null, run.getChannel());
                    // A report receives only the directory and the run, and picks its own file
                    // names.
                    report.generate(dir, run);

                }catch(Exception e)
                {
                    // The exception is logged and swallowed, so one broken report does not stop
                    // the others or the pipeline.
                    MessageLogger.getInstance().logLine("Failed to generate " + report.GetName() + "!", ErrorLevel.ERROR, MessageType.GENERAL, e, run.getChannel());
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
