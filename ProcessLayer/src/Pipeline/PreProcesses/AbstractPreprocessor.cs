/*
 * Base for pipeline preprocessing steps: each subclass names itself, says whether it broadcasts,
 * can be aborted and runs against the whole experiment, reporting success as a bool.
 */
namespace ProcessLayer.Pipeline.PreProcesses
{
    using ObserverLib;
    using DataLayer;
    using Genesis.TransferObjects;

    public abstract class AbstractPreprocessor : Observable
    {
        /// <summary>
        /// Set only through the write-only RunNr and TotalNrOfRuns properties; subclasses read the
        /// fields directly.
        /// </summary>
        protected int runNr;
        protected int totalNrOfRuns;

        public AbstractPreprocessor()
        {
        }

        public abstract void abort();
        public abstract bool allowBroadcast();
        internal abstract bool execute(ref Experiment ext);
        public abstract string getName();

        public int RunNr
        {
            set
            {
                this.runNr = value;
            }
        }

        public int TotalNrOfRuns
        {
            set
            {
                this.totalNrOfRuns = value;
            }
        }
    }
}
