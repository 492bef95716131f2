/*
 * Per-scan QC value that adds up row 1 of the scan matrix over all columns; an empty scan gives 0.
 */
namespace SearchEngineProcessLayer.RawFileAccess.QCCalculations
{
    public class TIC: IPlotIfoRT
    {
        public float getScanSummaryValue(float[,] scan)
        {
            float sum = 0;
            for (int i = 0; i < scan.GetLength(1); i++)
            {
                sum = sum + scan[1, i]; 
            }
            return sum; 
        }
    }
}
