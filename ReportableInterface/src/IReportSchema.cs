namespace ReportableInterface
{
    /// <summary>
    /// A report schema: one saved with its columns and filters, or one named only by its file.
    /// </summary>
    public interface IReportSchema
    {
    }
}
