/*
 * Fills in SSRCalc retention time predictions for the precursors of a run. A precursor whose
 * SSRCalcRt is 0 gets calcRT of its stripped sequence with the flag false stored in SSRCalcRt, and
 * with the flag true stored in SSRCalciRT. A failure on one precursor is logged and the loop
 * continues. Once abort is called, the remaining precursors are skipped and execute returns false.
 */
namespace ProcessLayer.Pipeline.RunProcesses
{
    using EnvironmentVariables;
    using Genesis.TransferObjects;
    using Genesis.TransferObjects.Enums;
    using MessageLoggerNS;
    using System;

    public class SsrcalcCalculator : AbstractRunProcess
    {
        internal override bool execute(ref LcRun run, int runNr)
        {
            SSRCalc.SSRCalculator cal = new SSRCalc.SSRCalculator();
            foreach (Precursor p in run)
            {
                if (!abortProcess)
                    try
                    {
                        // Nonzero values are kept. If the second call throws, the first value
                        // stays written, and later passes skip this precursor because SSRCalcRt is
                        // no longer 0.
                        if (p.PrecursorMeta.SSRCalcRt == 0)
                        {
                            p.PrecursorMeta.SSRCalcRt = (float)cal.calcRT(p.StrippedSequence, false);
                            p.PrecursorMeta.SSRCalciRT = (float)cal.calcRT(p.StrippedSequence, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageLogger.getInstance().logLine(p.StrippedSequence + ": " + ex.Message, ErrorLevel.ERROR, MessageType.EXCEPTION, ex, run.getParent().getMessageChannel());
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
            return "Predicting SSRCalc retention time";
        }

        public override bool allowBroadcast()
        {
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
        }
    }
}
