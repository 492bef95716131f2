// Stand-in for the usage reporting of an outside obfuscator suite (not served by any registry).
// The program reports which features were used; nothing is collected or sent.
namespace SmartAssembly.ReportUsage
{
    /// <summary>
    /// Feature usage counter; a report is accepted and dropped.
    /// </summary>
    public static class UsageCounter
    {
        public static void ReportUsage(string featureName)
        {
        }
    }
}
