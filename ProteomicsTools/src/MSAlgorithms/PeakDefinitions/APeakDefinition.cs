namespace ProteomicsTools.MSAlgorithms.PeakDefinitions
{
    /// <summary>
    /// The shape of a profile peak of one kind of instrument: it places the top of a peak from the
    /// points that make it up.
    /// </summary>
    public abstract class APeakDefinition
    {
        /// <summary>
        /// The m/z of the top of the peak made of the scan points first to last (row 0 m/z, row 1
        /// intensity), whose highest point is apex.
        /// </summary>
        public abstract double getApexMZ(double[,] scan, int first, int apex, int last);
    }
}
