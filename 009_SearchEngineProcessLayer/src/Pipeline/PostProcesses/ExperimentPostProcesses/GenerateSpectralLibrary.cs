using MessageLoggerNS;
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    /// <summary>
    /// Builds a spectral library (.kit) from the experiment's results, from the precursors within
    /// protein FDR or from all of them. Not written yet: the run only logs that the step is
    /// missing.
    /// </summary>
    public class GenerateSpectralLibrary : AExperimentPostProcess
    {
        private bool withinProteinFDR;
        private string benchmarkFolder;

        public GenerateSpectralLibrary(bool withinProteinFDR, string benchmarkFolder)
        {
            this.withinProteinFDR = withinProteinFDR;
            this.benchmarkFolder = benchmarkFolder;
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Generating spectral library...";
        }

        internal override void execute(ref Experiment exp)
        {
            MessageLogger.getInstance().logLine("SPECTRAL LIBRARY GENERATION IS MISSING: no library written", ErrorLevel.POLITE, MessageType.PERMANENT, null, exp.getChannel());
        }
    }
}
