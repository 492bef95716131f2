/*
 * Warns on the experiment's message channel about aborted runs and about precursors and fragments
 * that were skipped. It runs in two passes over the runs. The first pass collects every run whose
 * Abort flag is set, so that a header with the count can be logged before one line per run. The
 * precursor counter is read from the experiment. The two fragment counters are static fields on
 * FragmentIon, so they hold whatever counts earlier steps added. The delta-m/z warning is logged
 * only from AGENT_V8 onward.
 */
using EnvironmentVariables;
using Util = GenesisEnvironmentUtil.Util;
using GenesisEnvironmentUtil;
using Genesis.TransferObjects;
using MessageLoggerNS;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class FinalizePipelineMessages : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            var abortedRuns = new List<LcRun>();
            foreach (LcRun lcRun in e)
            {
                if (lcRun.Abort)
                {
                    abortedRuns.Add(lcRun);
                }
            }
            // For example, one aborted run logs "The following run was aborted: " and three log "3
            // runs were aborted: ". With none, no header is logged and the loop below logs
            // nothing.
            if (abortedRuns.Count == 1)
            {
                MessageLogger.getInstance().logLine("The following run was aborted: ", ErrorLevel.IRRECOVERABLE, MessageType.WARNING, null, e.getMessageChannel());
            }
            else if (abortedRuns.Count > 1)
            {
                MessageLogger.getInstance().logLine(abortedRuns.Count + " runs were aborted: ", ErrorLevel.IRRECOVERABLE, MessageType.WARNING, null, e.getMessageChannel());
            }
            foreach (var lcRun in abortedRuns)
            {
                // Each aborted run's line names its raw file and its iRT reference peptide count.
                MessageLogger.getInstance().logLine(lcRun.RawFileName + ", Number of iRT reference peptides: " + lcRun.ReferencePeptideDataCount, ErrorLevel.IRRECOVERABLE, MessageType.WARNING, null, e.getMessageChannel());
            }

            if (e.invalidPrecursorCount > 0)
                MessageLogger.getInstance().logLine(e.invalidPrecursorCount + " precursors skipped due to unrecognized modification(s)", ErrorLevel.IRRECOVERABLE, MessageType.WARNING, null, e.getMessageChannel());

            if (FragmentIon.invalidFragmentIonTypeCount > 0)
                MessageLogger.getInstance().logLine(FragmentIon.invalidFragmentIonTypeCount + " fragments skipped due to unsupported fragment type", ErrorLevel.IRRECOVERABLE, MessageType.WARNING, null, e.getMessageChannel());

            // Both conditions must hold: a nonzero count alone is not reported on versions older
            // than AGENT_V8.
            if (FragmentIon.invalidFragmentDeltaMzCount > 0 && Util.SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8)
                MessageLogger.getInstance().logLine(FragmentIon.invalidFragmentDeltaMzCount + " fragments skipped due to Abs(Theoretical-Measured) mz being greater than " + GenesisEnvironmentUtil.Util.FRAGMENT_DELTA_MZ_PPM_TOLERANCE + " ppm tolerance", ErrorLevel.IRRECOVERABLE, MessageType.WARNING, null, e.getMessageChannel());
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            // The name is empty.
            return "";
        }

        public override bool allowBroadcast()
        {
            return true;
        }
    }
}
