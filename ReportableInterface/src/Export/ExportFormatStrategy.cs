using System.IO;

namespace ReportableInterface.Export
{
    /// <summary>
    /// The format chosen by the file's extension: ".csv" files are comma-separated, all others
    /// (".xls", ".tsv", ".txt") tab-separated.
    /// </summary>
    public class ExportFormatStrategy : AFormatStrategy
    {
        public ExportFormatStrategy(string destination) : base(destination)
        {
        }

        public override string getSeparator()
        {
            return Path.GetExtension(destination).ToLowerInvariant() == ".csv" ? "," : "\t";
        }
    }
}
