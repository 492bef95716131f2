using ReportManager.GUIElements.ReportView;

namespace ReportableInterface.Export
{
    /// <summary>
    /// Raised when a kit file has been exported.
    /// </summary>
    public delegate void KitExportedHandler(object sender, KitExportFinishedEventArgs e);
}
