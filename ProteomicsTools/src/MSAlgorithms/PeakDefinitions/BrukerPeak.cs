namespace ProteomicsTools.MSAlgorithms.PeakDefinitions
{
    /// <summary>
    /// A time-of-flight peak: the top lies at the intensity-weighted mean m/z of the points at or
    /// above half the height of the highest point.
    /// </summary>
    public class BrukerPeak : APeakDefinition
    {
        public override double getApexMZ(double[,] scan, int first, int apex, int last)
        {
            double half = scan[1, apex] / 2, sum = 0, weightedSum = 0;
            for (int i = first; i <= last; i++)
            {
                if (scan[1, i] >= half)
                {
                    sum += scan[1, i];
                    weightedSum += scan[0, i] * scan[1, i];
                }
            }
            return weightedSum / sum;
        }
    }
}
