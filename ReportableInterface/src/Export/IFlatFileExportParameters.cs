namespace ReportableInterface.Export
{
    /// <summary>
    /// The files an export writes and the separator of their columns.
    /// </summary>
    public interface IFlatFileExportParameters
    {
        string getDatFileDestination();

        string getSummaryFileDestination();

        string getSeparator();

        bool isKitFormat();

        /// <summary>
        /// The local file a kit is written to before it is packed at its destination.
        /// </summary>
        string TemporaryKitFileDestination { get; set; }
    }
}
