using Genesis.TransferObjects;

namespace DataLayer.RawDAO
{
    /// <summary>
    /// Interface for reading meta information from the raw file
    /// </summary>
    public interface IRawMetaDAO
    {
        /// <summary>
        /// Meta Information stored in the raw file
        /// </summary>
        MetaRun getMetaData();

        /// <summary>
        /// Open the raw file
        /// </summary>
        /// <param name="file">Filename</param>
        void open(string file);

        /// <summary>
        /// Close the raw file
        /// </summary>
        void close();
    } 
}
