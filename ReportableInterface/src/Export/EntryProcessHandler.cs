using ReportManager.GUIElements.ReportView;

namespace ReportableInterface.Export
{
    /// <summary>
    /// Raised when an entry of the data tree is processed (or initialized) by an export.
    /// </summary>
    public delegate void EntryProcessHandler(object sender, EntryProcessEventArgs e);
}
