/*
 * Writes lines to the .dat file named by the export parameters and counts the data rows; headers
 * are written but not counted.
 */
namespace QualityControl.QCWriter.Text
{
    using EnvironmentVariables;
    using ReportableInterface.Export;
    using System;
    using System.IO;

    /// <summary>
    /// The class used to write .dat files
    /// </summary>
    public class QcTextWriter : ITextWriteStrategy
    {
        private StreamWriter dataFileStream;
        private IFlatFileExportParameters exportParams;
        private int numRowsWritten = 0;

        public QcTextWriter(IFlatFileExportParameters exportParams)
        {
            if (exportParams != null)
            {
                this.exportParams = exportParams;
                string dataFilePath = exportParams.getDatFileDestination();
                // If the parameters are null or checkResource fails, no stream is opened, and
                // every later write and close does nothing.
                if (FileUtil.checkResource(dataFilePath, false))
                {
                    this.dataFileStream = new StreamWriter(dataFilePath);
                }
            }
        }

        public int getRowsWritten()
        {
            return this.numRowsWritten;
        }

        public bool validateRow(string line)
        {
            // Every line is accepted, so each row that reaches an open stream is written.
            return true;
        }

        public void writeRow(string line)
        {
            try
            {
                if (this.dataFileStream != null && validateRow(line))
                {
                    this.dataFileStream.WriteLine(line);
                    this.numRowsWritten++;
                }
            }
            catch (IOException e)
            {
                // IO errors are printed to the console and not rethrown, so a failed row is
                // dropped and not counted.
                Console.WriteLine("QCWriter: " + e.Message);
            }
        }

        public void writeHeader(string line)
        {
            try
            {
                if (this.dataFileStream != null)
                {
                    this.dataFileStream.WriteLine(line);
                }
            }
            catch (IOException e)
            {
                Console.WriteLine("QCWriter: " + e.Message);
            }
        }

        public void close()
        {
            try
            {
                if (this.dataFileStream != null)
                {
                    // StreamWriter buffers its writes, so lines are only sure to reach the file
                    // once close is called.
                    this.dataFileStream.Close();
                }
            }
            catch (IOException e)
            {
                Console.WriteLine("QCWriter: " + e.Message);
            }
        }
    }
}
