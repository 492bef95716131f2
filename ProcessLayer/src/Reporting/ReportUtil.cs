/*
 * Builds report file names for a single run or for a whole experiment. An AUTO trigger adds a
 * timestamp and the shortened experiment name in front, and every result goes through
 * FileUtil.toValidFileName.
 */
namespace ProcessLayer.Reporting
{
    using Genesis.TransferObjects;
    using ProcessLayer.AnalysisProperties;
    using EnvironmentVariables;
    using System;
    using ProcessLayer.ProteinInference;
    using ReportableInterface;

    public class ReportUtil
    {

        public static string getRunReportName(Experiment exp, LcRun run, string reportType, ReportingTriggerType trigger, string typeEntity, string fileSuffixWithDot)
        {
            string name = "";
            if (ReportingTriggerType.AUTO == trigger)
            {
                name = Util.getTimeStampString() + "_" + autoTrim(exp.getExperimentName(), 30) + "_";
            }
            // Example: raw file SampleA as the first run of the experiment, type Peptides, no
            // entity, suffix .csv and a non-AUTO trigger give SampleA_, then position 1 as
            // formatted by printIntWithLeadingZeros with width 3, then _Peptides.csv.
            name += autoTrim(run.RawFileName, 30) + "_" + Util.printIntWithLeadingZeros(exp.IndexOf(run) + 1, 3)
                + "_" + reportType;
            if (typeEntity != null)
            {
                name += "_" + typeEntity;
            }

            return FileUtil.toValidFileName(name + fileSuffixWithDot);
        }

        public static string getExperimentReportName(Experiment exp, string reportType, ReportingTriggerType trigger, string typeEntity, string fileSuffixWithDot)
        {
            string name = "";
            if (ReportingTriggerType.AUTO == trigger)
            {
                name = Util.getTimeStampString() + "_" + autoTrim(exp.getExperimentName(), 30) + "_";
            }
            name += reportType;
            if (typeEntity != null)
            {
                name += "_" + typeEntity;
            }

            return FileUtil.toValidFileName(name + fileSuffixWithDot);
        }
        private static string autoTrim(string name, int maxLength)
        {
            string s = name;
            // Trims only when the text exceeds maxLength + 5, so the result is never longer than
            // that. With 30, a 36-character name becomes 30 characters plus "[...]" (35), while a
            // 35-character name stays as it is.
            if (s.Length > maxLength + 5)
            {
                s = s.Substring(0, maxLength) + "[...]";
            }
            return s;
        }

    }
}
