/*
 * Annotates an experiment's peptide sequences by running one experiment-level post-process while
 * the experiment is locked, and reports progress to observers.
 */
namespace ProcessLayer.Pipeline
{
	using Genesis.TransferObjects;
	using ObserverLib;
	using ProcessLayer.Pipeline.ExperimentProcesses;
	using System.Linq;
	using System;
    using GenesisEnvironmentUtil;

	public class LoadProteinDatabasePipeline : AbstractPipeline
	{
		public LoadProteinDatabasePipeline(Experiment exp)
			: base(exp)
		{
		}

		public override string getName()
		{
			return "Loading Fasta Database";
		}

		protected override void doRun()
		{
            notifyAll(new ProcessMessage(currentExperiment, "Annotating Peptide Sequences...", this));
            // The experiment stays locked only while the annotation process runs.
            currentExperiment.setLock(true);

            addPostProcess(new AnnotatePeptideSequence());

            // Progress is measured against the number of items in the experiment.
            initializeProcessCount(currentExperiment.Count());

            runExperimentProcesses();
            currentExperiment.setLock(false);


            notifyAll(finalizingMessage());
            // Observers are dropped after the final message, so later notifications reach no
            // earlier listener.
            clearObservers();
        }

        public override bool allowBroadcast()
		{
            return (int)GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= -1;
		}


	}
}
