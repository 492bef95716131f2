/*
 * Checks whether enough iRT reference peptides were identified and aborts the experiment if too
 * few were. It reads the peptide list from the search space of the first super run, groups the
 * experiment's precursors by stripped sequence, and runs one irtPeptideTask per peptide in
 * parallel. Each task marks matching precursors as QC peptides and records whether its peptide was
 * found. The fraction found decides whether the experiment continues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using MessageLoggerNS;
using SearchEngineProcessLayer.Pipeline;
using EnvironmentVariables;
using SearchEngine_TransferObjects.CachingObjects;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    class IrtPeptideIdentificationPercentage : AExperimentPostProcess
    {
        public IrtPeptideIdentificationPercentage()
        {

        }
       
                                  
        public override void abort()
        {
        }

        public override string getName()
        {
            return "irt peptide identification";
        }

        internal override void execute(ref Experiment exp)
        {
            // Throws InvalidCastException if the first super run's search space manager is not
            // CreateSearchSpaceFromSpeclib.
            string[] irtPeptides = ((CreateSearchSpaceFromSpeclib)SearchSpaceManagerStrategy.getSearchSpaceManager(exp[0].searchSpaceID)).getIRTPeptides();
            irtPeptideTask[] peptideTasks = new irtPeptideTask[irtPeptides.Length];

            for (int i = 0; i < peptideTasks.Length; i++)
            {
                peptideTasks[i] = new irtPeptideTask(irtPeptides[i]);
            }

            Dictionary<String, List<Precursor>> expPrecByStrippedSeq = exp.groupPrecursorsByStrippedSequence(true, false);

            System.Threading.Tasks.Parallel.ForEach(peptideTasks, (task) => { task.doTask(expPrecByStrippedSeq); });
                       
            // Each task counts at most one, so the sum is the number of distinct iRT peptides
            // found.
            int irtPeptidesIdentified = peptideTasks.Select( x => x.Found).Sum();

            // With 10 iRT peptides, 3 found gives 0.3 and aborts, while 4 found gives 0.4 and
            // continues; with no iRT peptides the ratio is NaN, the comparison is false and
            // nothing is aborted.
            if (irtPeptidesIdentified / (double)irtPeptides.Length < 0.4)
            {
                exp.PeakWorkingSetMemory = Util.getPeakWorkingSetMemory();
                exp.StopExp();
                exp.Abort();
                MessageLogger.getInstance().logLine("No iRT peptides were detected.", ErrorLevel.WARNING, MessageType.HIGH_PRIORITY, null, exp.getChannel());
            }
        }

        /// <summary>
        /// Holds one iRT sequence and whether it matched, so each parallel task writes only its own
        /// counter.
        /// </summary>
        private class irtPeptideTask
        {
            private String irtPeptide;
            private int found = 0;

            public irtPeptideTask(String irtPeptide)
            {
                this.irtPeptide = irtPeptide;
            }

            public void doTask(Dictionary<String, List<Precursor>> expPrecByStrippedSeq)
            {
                // Needs an exact key match on the stripped sequence; every precursor under that
                // key is flagged.
                if(expPrecByStrippedSeq.ContainsKey(irtPeptide))
                {
                    found++;
                    foreach(Precursor prec in expPrecByStrippedSeq[irtPeptide])
                    {
                        prec.Meta.IsQCPeptide = true;
                    }
                }
            }

            public int Found
            {
                get
                {
                    return found;
                }
            }
        }
    }
}
