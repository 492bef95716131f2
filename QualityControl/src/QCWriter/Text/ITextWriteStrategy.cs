/*
 * Declares a text output contract: header, rows, row validation, row count, close.
 */
namespace QualityControl.QCWriter.Text
{
    public interface ITextWriteStrategy
    {
        int getRowsWritten();

        bool validateRow(string line);

        void writeRow(string line);

        void writeHeader(string line);

        void close();
    }
}
