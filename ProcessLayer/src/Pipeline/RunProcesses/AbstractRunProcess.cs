/*
 * Base for Observable pipeline steps that act on one LC run. execute takes the run by reference
 * and returns success, and abortProcess is available to subclasses for abort handling.
 */
using Genesis.TransferObjects;
using ObserverLib;

namespace ProcessLayer.Pipeline.RunProcesses
{
    public abstract class AbstractRunProcess : Observable
    {
        protected bool abortProcess;

        internal abstract bool execute(ref LcRun run, int runNr);

        public abstract void abort();

        public abstract string getName();

        public abstract bool allowBroadcast();
    }
}
