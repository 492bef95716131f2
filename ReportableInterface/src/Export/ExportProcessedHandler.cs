using ReportManager.GUIElements.ReportView;

namespace ReportableInterface.Export
{
    /// <summary>
    /// Raised when an export has written another share of its rows.
    /// </summary>
    public delegate void ExportProcessedHandler(object sender, ExportProcessedEventArgs e);
}
