/*
 * Stamps every modification used in the experiment with the current time and saves it to the
 * modification registry. The registry is flushed once, after all saves.
 */
namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    using Genesis.TransferObjects;
    using ModificationDesigner;
    using ProcessLayer.Pipeline;
    using ProteomicsTools.TransferObjects.SearchEngine.Modification;
    using System;
    using System.Collections.Generic;

    public class UpdateRecentlyUsedModifications : AbstractExperimentProcess
    {
        public override void abort()
        {
        }

        public override bool allowBroadcast()
        {
            return false;
        }

        public override string getName()
        {
            return "Updating Modifications Registry...";
        }

        internal override void execute(ref Experiment e)
        {
            List<ModificationObject> allModifications = e.getAllModifications();
            foreach (ModificationObject modification in allModifications)
            {
                // DateTime.Now is local time and is read per item, so the stamps can differ
                // slightly between modifications.
                modification.LastUsed = DateTime.Now;
                ModificationManager.getInstance().saveModification(modification, false);
            }
            // Called once after the loop, so it follows every saveModification call.
            ModificationManager.getInstance().flush();
        }
    }
}
