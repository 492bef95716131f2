using ReportManager.GUIElements.ReportView;

namespace ReportableInterface.Export
{
    /// <summary>
    /// Raised when the report panel starts writing an export.
    /// </summary>
    public delegate void DataExportingEventHandler(object sender, DataExportingEventArgs e);
}
