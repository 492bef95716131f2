using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Reporting {
    /// <summary>
    /// Writes report output into a directory, for either a whole experiment or a single super run.
    /// </summary>
    public interface IReportGenerator {
        void generate(string outDirectory, Experiment exp);
        void generate(string outDirectory, SuperRun run);
        /// <summary>
        /// Display name of the report.
        /// </summary>
        string GetName();
    }

    /// <summary>
    /// Whether a report was requested from the GUI or produced automatically. Experiment and
    /// EXPERIMENT_FINISHED are the spellings of the automatic report at the end of an experiment.
    /// </summary>
    public enum ReportingTriggerType { FROM_GUI, AUTO, Experiment = AUTO, EXPERIMENT_FINISHED = AUTO };
}
