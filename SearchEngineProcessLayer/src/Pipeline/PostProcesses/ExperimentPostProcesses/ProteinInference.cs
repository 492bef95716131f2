/*
 * Collects, for every superrun in the experiment, its main search FASTA database and a digestion
 * setup built from its main search settings, then passes both lists with the experiment's
 * precursors grouped by stripped sequence to the protein inference routine. The global protein FDR
 * version picks the call: V2 passes an extra true flag to both the grouping and the inference. The
 * elapsed time is stored on the experiment, and observers then get a summary-updated message.
 */
using System.Collections.Generic;
using SearchEngine_TransferObjects;
using ObserverLib;
using CustomDataStructures;
using SearchEngine_TransferObjects.CachingObjects;
using Digestion;
using MessageLoggerNS;
using SearchEngineProcessLayer;
using SearchEngineProcessLayer.Settings;
using QualityControl.QCWriter;
using SearchEngineProcessLayer.ProteinGrouping;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    public class ProteinInference : AExperimentPostProcess
    {
        internal override void execute(ref Experiment exp)
        {
            MessageLogger.getInstance().logLine("PROTEIN INFERENCE", ErrorLevel.FIVE, MessageType.INFO, null, exp.getChannel());

            //Measure execution time
            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

            //First collect all the Fasta databases that have been used in the different superruns
            List<Fasta> fastas = new List<Fasta>();
            // DOs and fastas are filled in the same loop, so entry n of each list belongs to the
            // same superrun; keep the two lists parallel when changing this loop.
            List<DigestOptions> DOs = new List<DigestOptions>();
            foreach (SuperRun superRun in exp)
            {
                // The cast expects the main search profile to be a SearchEngineAnalysisSettings;
                // any other profile type throws InvalidCastException here and stops the inference.
                SearchEngineAnalysisSettings settings = (SearchEngineAnalysisSettings)superRun.mainSearchAnalysisProfile;
                DigestOptions digestOptions = new DigestOptions(settings.getEnzymeList(), settings.getDigestionMode(), settings.getMissedCleavages(), settings.getMinLength(), settings.getMaxLength(), settings.getToggleMethionine());
                DOs.Add(digestOptions);
                fastas.Add(superRun.mainSearchFasta);
            }

            //Do the actual protein inference
            if (SearchEngineGlobalSettings.getInstance().getProteinFDRVersion() == ProteinFDRType.V2)
                PerformProteinInference.DoProteinInferenceAndFillInPrecursor(exp.groupPrecursorsByStrippedSequence(false, true), fastas, DOs, true);
            else
                PerformProteinInference.DoProteinInferenceAndFillInPrecursor(exp.groupPrecursorsByStrippedSequence(false), fastas, DOs);

            //Measure execution time
            stopwatch.Stop();
            exp.ExecutionTimeProteinInference = stopwatch.Elapsed.TotalSeconds;

            //Notify all observers
            notifyAll(new SearchEngineProcessLayer.Pipeline.CustomObserverMessages.ExperimentSummaryUpdatedMessage(exp, this));
        }

        public override string getName()
        {
            return "Performing protein inference...";
        }

        public override void abort()
        {
        }
    }
}
