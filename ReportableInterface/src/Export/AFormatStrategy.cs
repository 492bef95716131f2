using System.IO;

namespace ReportableInterface.Export
{
    /// <summary>
    /// The files of an export to one chosen destination: the data file itself and a summary file
    /// beside it ("report.xls" gives "report_summary.txt").
    /// </summary>
    public abstract class AFormatStrategy : IFlatFileExportParameters
    {
        protected readonly string destination;

        protected AFormatStrategy(string destination)
        {
            this.destination = destination;
        }

        public abstract string getSeparator();

        public string getDatFileDestination()
        {
            return destination;
        }

        public string getSummaryFileDestination()
        {
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(destination)), Path.GetFileNameWithoutExtension(destination) + "_summary.txt");
        }

        public bool isKitFormat()
        {
            return Path.GetExtension(destination).ToLowerInvariant() == ".kit";
        }

        public string TemporaryKitFileDestination { get; set; }
    }
}
