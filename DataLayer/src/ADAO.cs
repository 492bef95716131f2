/*
 * Defines the abstract base for search-result readers. Subclasses implement experiment loading,
 * run data loading, empty-run lookup, the external-annotation flag and abort, and report newly
 * found runs and loading progress through three events. The protected On helpers raise those
 * events only when a handler is attached, so subclasses can call them without checking.
 */
using System;
using System.Collections.Generic;
using Genesis.TransferObjects;

namespace DataLayer
{
    public abstract class ADAO
    {
        public abstract void loadRunData(Experiment exp, bool loadAdditionalQcData);
        
        /// <summary>
        /// Carries a done and total count for both progress events; the fields are readonly and set
        /// once in the constructor.
        /// </summary>
        public class ProgressEventArgs 
        {
            public ProgressEventArgs(int done, int total)
            {
                Done = done;
                Total = total;
            }

            public readonly int Done;
            public readonly int Total;
        }

        public event EventHandler<ProgressEventArgs> EmptyRunsLoadingProgressChanged;

        public event EventHandler<LcRun> RunAdded;

        public event EventHandler<ProgressEventArgs> RunDataLoadingProgressChanged;
        
        protected void OnRunAdded(LcRun run)
        {
            // The null check is needed because invoking an event that has no subscribers would
            // throw on the null delegate; the two progress helpers below follow the same pattern.
            if (RunAdded != null)
            {
                RunAdded(this, run);
            }
        }

        protected void OnRunDataLoadingProgressChanged(int done, int total)
        {
            if (RunDataLoadingProgressChanged != null)
            {
                RunDataLoadingProgressChanged(this, new ProgressEventArgs(done, total));
            }
        }

        protected void OnEmptyRunsLoadingProgressChanged(int done, int total)
        {
            if (EmptyRunsLoadingProgressChanged != null)
            {
                EmptyRunsLoadingProgressChanged(this, new ProgressEventArgs(done, total));
            }
        }

        public abstract Dictionary<string, LcRun> getEmptyRuns(bool collectRunQcData);

        public abstract Experiment loadExperiment(string name);

        public abstract bool allowExternaProteinAnnotation();

        public abstract void abort();
    }
}
