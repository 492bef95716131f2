/*
 * Reduces a two-dimensional float scan to a single summary value.
 */
namespace SearchEngineProcessLayer.RawFileAccess.QCCalculations {
    public interface IPlotIfoRT {
        float getScanSummaryValue(float[,] scan);
    }
}
