/*
 * Report generators write output for an experiment or for one run into a directory, can abort, and
 * predict the expected report names.
 */
using Genesis.TransferObjects;

namespace ProcessLayer.Reporting
{
    public enum ReportingTriggerType { FROM_GUI, AUTO }

    public interface IReportGenerator
    {
        void generate(string outDirectory, Experiment exp);
        void generate(string outDirectory, LcRun run);
        string GetName();
        void abort();
        string[] expectedReportNames(Experiment exp, string outputDir, ReportingTriggerType triggerType);
    }
}
