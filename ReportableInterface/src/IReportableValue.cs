using EnvironmentVariables;

namespace ReportableInterface
{
    /// <summary>
    /// The attribute that marks a reportable value, filter or initializer.
    /// </summary>
    public interface IReportableValue
    {
        string getReportableId();

        bool isACollection();

        bool isCached();

        ReportFormat ReportFormat { get; }

        SoftwareVersionType getVersionNumber();

        int getWorkflow();

        string Category { get; }
    }
}
