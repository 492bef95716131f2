using EnvironmentVariables;
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Reporting
{
    public class ReportUtil
    {
        public static string getRunReportName(Experiment exp, SuperRun run, string reportType, ReportingTriggerType trigger, string typeEntity, string fileSuffixWithDot)
        {
            string name = "";

            if (trigger == ReportingTriggerType.Experiment)
            {
                name = Util.getTimeStampString() + "_" + autoTrim(exp.ExperimentName, 30) + "_";
            }

            // The run number is its 1-based position in the experiment, padded to three digits, so
            // the first run becomes "001".
            name += autoTrim(run.RawFileName, 30) + "_" + Util.printIntWithLeadingZeros(exp.IndexOf(run) + 1, 3) + "_" + reportType;

            if (typeEntity != null)
                name += "_" + typeEntity;

            return name + fileSuffixWithDot;
        }

        public static string getExperimentReportName(Experiment exp, string reportType, ReportingTriggerType trigger, string typeEntity, string fileSuffixWithDot)
        {
            string name = "";

            if (trigger == ReportingTriggerType.Experiment)
            {
                name = Util.getTimeStampString() + "_" + autoTrim(exp.ExperimentName, 30) + "_";
            }

            name += reportType;

            if (typeEntity != null)
                name += "_" + typeEntity;

            return name + fileSuffixWithDot;
        }

        /// <summary>
        /// This method creates a cut-off of the given String to be used as a file-Name (or filePath) in the export module.
        /// </summary>
        /// <param name="name">The name that should be cut-off in a specified length</param>
        /// <param name="maxLength">The maximum length that should be cut-off</param>
        /// <returns>String that is cut-off </returns>
        private static string autoTrim(string name, int maxLength)
        {
            string trimmedName = name;

            // Names up to maxLength+5 characters stay whole, so cutting never makes them longer.
            // With maxLength 30, a 36-character name becomes its first 30 characters plus "[...]".
            if (trimmedName.Length > maxLength + 5)
            {
                trimmedName = trimmedName.Substring(0, maxLength) + "[...]";
            }

            return trimmedName;
        }
    }
}
