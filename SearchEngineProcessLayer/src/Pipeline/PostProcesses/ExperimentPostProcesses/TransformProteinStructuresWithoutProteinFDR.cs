/*
 * Gathers the target (non-decoy) precursors of every SuperRun in the experiment and passes them in
 * one list to TransformProteinObjects.doTransform, which builds the protein groups and the
 * protein-to-precursor map. Afterwards every experiment-wide precursor meta entry is flagged as
 * within protein FDR, since this variant applies no protein-level FDR cut.
 */
using MessageLoggerNS;
using SearchEngine_TransferObjects;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngineProcessLayer.ProteinGrouping;
using System.Collections.Generic;
using System.Linq;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    public class TransformProteinStructuresWithoutProteinFDR : AExperimentPostProcess
    {
        public override void abort()
        {
        }

        public override string getName()
        {
            return "Transform protein structures...";
        }

        internal override void execute(ref Experiment exp)
        {
            //Transform proteins
            MessageLogger.getInstance().logLine("TRANSFORMING PROTEIN STRUCTURES", ErrorLevel.IMPORTANT, MessageType.GENERAL, null, exp.getChannel());

            List<Precursor> precursorsExp = new List<Precursor>();
            foreach (SuperRun run in exp)
            {
                Precursor[] precursors = run.getPrecursors().ToArray();
                // Decoys are dropped here, so only target precursors reach the protein transform.
                precursorsExp.AddRange(precursors.Where(x => x.IsDecoy == false));
            }

            Dictionary<string, ProteinGroup> groups;
            Dictionary<AProtein, List<Precursor>> peps2prots;
            TransformProteinObjects.doTransform(precursorsExp, out groups, out peps2prots);

            //Set attribute in PrecursorMeta
            foreach (PrecursorMeta meta in exp.ExperimentWidePrecursorMeta.Values)
            {
                // With no protein FDR filtering, every precursor counts as passing.
                meta.WithinProteinFDR = true;
            }
        }
    }
}
