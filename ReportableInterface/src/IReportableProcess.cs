using System;
using System.Collections.Generic;
using EnvironmentVariables;

namespace ReportableInterface
{
    /// <summary>
    /// An advanced filter of the report pipeline: it reworks the rows of one report group. Its
    /// parameters are the arguments of its process type's constructor.
    /// </summary>
    public interface IReportableProcess
    {
        bool Active { get; set; }

        List<object> getParameters();

        string getProcessId();

        string getProcessLabel();

        string getToolTip();

        SoftwareVersionType getVersion();

        ReportFormat getReportFormat();

        ReportValueType getReportValueType();

        Type getProcessType();

        List<Dictionary<object, object>[]> process(List<Dictionary<object, object>[]> rows, Type reportType);
    }
}
