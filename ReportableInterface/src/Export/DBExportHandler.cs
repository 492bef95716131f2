using ReportManager.GUIElements.ReportView;

namespace ReportableInterface.Export
{
    /// <summary>
    /// Raised when the report panel asks for the database export form.
    /// </summary>
    public delegate void DBExportHandler(object sender, DBExportEventArgs e);
}
