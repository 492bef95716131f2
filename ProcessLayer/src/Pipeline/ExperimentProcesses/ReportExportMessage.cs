using ObserverLib;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    /// <summary>
    /// Messages about reports being exported.
    /// </summary>
    public class ReportExportMessage : ObserverMessage
    {
        /// <summary>
        /// Number of precursors exported.
        /// </summary>
        private int precursor;
        /// <summary>
        /// Number of peptides exported.
        /// </summary>
        private int peptide;
        /// <summary>
        /// Number of proteins exported.
        /// </summary>
        private int protein;

        /// <summary>
        /// Building an exported message.
        /// </summary>
        public ReportExportMessage(int precursor, int peptide, int protein, object sender) : base(null, "", sender)
        {
            // The counts are stored as given; the base message gets no subject and an empty text.
            this.precursor = precursor;
            this.peptide = peptide;
            this.protein = protein;
        }
    }
}
