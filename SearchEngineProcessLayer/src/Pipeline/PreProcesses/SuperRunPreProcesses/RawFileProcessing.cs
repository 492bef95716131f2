/*
 * Opens the SuperRun's raw file through the DataManager and stores its raw file results on the run
 * for later steps, then calls Util.FlushFullGC. The memory restriction from the global settings is
 * passed to the DataManager before any file is opened. A NotSupportedException raised while
 * opening or reading is logged as a fatal file error and aborts the run, so no raw file results
 * are set.
 */
using System;
using EnvironmentVariables;
using MessageLoggerNS;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using SearchEngineProcessLayer.RawFileAccess;

namespace SearchEngineProcessLayer.Pipeline.PreProcesses.SuperRunPreProcesses
{
    /// <summary>
    /// The raw file of a given run will be processed and splitted into parts, represented as separate Run(s).
    /// </summary>
    public class RawFileProcessing : AbstractSuperRunPreProcess
    {
        public RawFileProcessing()
        {
        }

        internal override void executeSuperRun(ref SuperRun run, int runNr)
        {
            Console.WriteLine("\nREAD RAW FILE");
            MessageLogger.getInstance().logLine("Reading RAW data...", ErrorLevel.IMPORTANT, MessageType.GENERAL, null, run.getChannel());

            // The restriction must be set before the first callOpenManager so that opening uses
            // it.
            DataManager.setMemoryRestrictrion(SearchEngineProcessLayer.Settings.SearchEngineGlobalSettings.getInstance().getMemoryRestrictionRW());
            try
            {
                DataManager.callOpenManager(run, DataManagerLoadingType.FULL);
                run.rawFileResults = DataManager.callOpenManager(run, DataManagerLoadingType.FULL).GetRawFileResults();
                // Called after the results are stored.
                Util.FlushFullGC(true, true);
                // The GUI message is sent only when reading succeeded.
                notifyAll(new UpdateGUIMessage(run, "Raw file processed", this));
            }catch(NotSupportedException e)
            {
                MessageLogger.getInstance().logLine(e.Message, ErrorLevel.FATAL_ERROR, MessageType.FILE_ERROR, null, run.getChannel());
                // Only NotSupportedException is caught here; any other exception leaves this
                // method.
                run.Abort();
            }
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Process RAW file...";
        }
    }
}
