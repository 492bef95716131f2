/*
 * Checks, before exporting, whether any report file name that the given generators expect would
 * exceed 250 characters.
 */
using ReportableInterface;

namespace ProcessLayer.Reporting
{
    using System;

    public class ReportProcessValidation
    {
        public static bool hasTooLongReportExportPath(IReportGenerator[] reports, Genesis.TransferObjects.Experiment experiment, string destination,ReportingTriggerType triggerType)
        {
            int longestPath = 0;
            if (reports != null)
            {
                foreach (IReportGenerator i in reports)
                {
                    string[] reportNames = i.expectedReportNames(experiment, destination, triggerType);
                    foreach (var item in reportNames)
                    {
                        longestPath = Math.Max(longestPath, item.Length);
                    }
                }
            }
            // A null generator array yields false. Example: a longest name of 251 characters
            // returns true, and one of exactly 250 returns false.
            return longestPath > 250;
        }
    }
}
