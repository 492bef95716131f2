using System.Collections.Generic;

namespace ReportableInterface
{
    /// <summary>
    /// An object of the data tree that reports walk: it names its children, parent and id, and
    /// says whether it is shown to a consumer.
    /// </summary>
    public interface IReportable
    {
        List<object> getChildren(ReportableConsumer consumer);

        object getReportableParent();

        bool showInReport(ReportableConsumer consumer);

        bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer);

        bool allowGrouping(ReportableConsumer consumer);

        string getReportableContainerId(ReportableConsumer consumer);

        Dictionary<string, string> getMetaInfo();

        void preApplyFilter(IValidateReportableFilter filters);
    }
}
