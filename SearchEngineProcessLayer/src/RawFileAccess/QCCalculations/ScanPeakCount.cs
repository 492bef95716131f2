/*
 * Gives a per-scan QC value: the number of peaks a detector finds in the scan. The detector is
 * built once, with the file reader's own tolerance, cutoff and peak definition, so counts follow
 * that reader's settings.
 */
using ProteomicsTools.MSAlgorithms;
using SearchEngineProcessLayer.RawFileAccess.FileReaders;

namespace SearchEngineProcessLayer.RawFileAccess.QCCalculations
{
    public class ScanPeakCount: IPlotIfoRT
    {
        private FloatMSPeakDetector peakDetector; 
        public ScanPeakCount(IFileReader fileReader)
        {
            this.peakDetector = new FloatMSPeakDetector(fileReader.getPeakDetector().peakToleranceRegression, fileReader.getPeakDetector().cutoffThreshold, fileReader.getPeakDetector().peakDefinition);
        }

        public float getScanSummaryValue(float[,] scan)
        {
            return (float)peakDetector.detect(scan).Count; 
        }

    }
}
