/*
 * Copies the apex-only PSM setting from the experiment's analysis profile onto the run, so later
 * per-run code can read it from the run; always reports success.
 */
namespace ProcessLayer.Pipeline.RunProcesses
{
    using Genesis.TransferObjects;
    using ProcessLayer.AnalysisProperties;
    using ProcessLayer.Pipeline;

    public class InitializePerformanceParameters : AbstractRunProcess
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
            return "";
        }

        internal override bool execute(ref LcRun run, int runNr)
        {
            // The parent's AnalysisProfile must be an AnalysisPropertiesProfile, or the cast
            // throws InvalidCastException.
            bool useOnlyApexPSM = ((AnalysisPropertiesProfile)run.getParent().AnalysisProfile).getUseOnlyApexPSM();
            bool useCaching = ((AnalysisPropertiesProfile)run.getParent().AnalysisProfile).getUseCaching();
            run.useOnlyApexPSM = useOnlyApexPSM;
            return true;
        }
    }
}
