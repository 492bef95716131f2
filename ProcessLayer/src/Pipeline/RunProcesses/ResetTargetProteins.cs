using Genesis.TransferObjects;

namespace ProcessLayer.Pipeline.RunProcesses
{
    /// <summary>
    /// Resets the IsTarget flag on all target proteins in the run. This is used when a subset
    /// of data has been set to target, identified and reported, and the user changes the target
    /// designation. By calling this method before the IdentifiyTargetProteins RunProcess, the
    /// run can be reprocessed.
    /// </summary>
    public class ResetTargetProteins : AbstractRunProcess
    {
        /// <summary>
        /// Clears only protein-group flags; precursor IsTarget flags set by IdentifyTargetProteins
        /// stay as they are.
        /// </summary>
        internal override bool execute(ref LcRun run, int runNr)
        {
            foreach (Precursor precursor in run)
            {
                foreach (ProteinGroup group in precursor.getProteinGroupList(Precursor.defaultProteinGroupType))
                {
                    group.IsTarget = false;
                }
            }

            return !abortProcess;
        }


        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            return "Resetting any existing target proteins...";
        }

        public override bool allowBroadcast()
        {
            return false;
        }
    }
}
