/*
 * Base for per-run pipeline steps: execute receives the run by ref and a shared finished-process
 * counter that each shown implementation increments.
 */
using EnvironmentVariables;
using ObserverLib;
using System;
using System.Collections.Concurrent;
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Pipeline.Processes
{
    public abstract class AbstractProcess : Observable
    {
        internal abstract void execute(ref Run run, int runNr, int nrOfProcesses, ref int nrOfFinishedProcesses);

        public abstract void abort();

        public abstract String getName();
    }
}
