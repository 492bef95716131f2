/*
 * Declares the quality-control plots of the search engine GUI by overriding initialize with a
 * fixed sequence of Add calls on the AQCGuiCompiler base. Each call pairs a category (generic or
 * search), a QcXmlKeyValuePair holding the plot title and sometimes a description or key metric,
 * and a plot element naming the QcEnum metrics it shows. Entries are registered in the order of
 * the calls.
 */
using QualityControl.Enums;
using QualityControl.GUI;
using QualityControl.GUI.PlotElements;

namespace SearchEngine_GUI.QC_Perspective
{
    public class QCPerspective : AQCGuiCompiler
    {
        /// <summary>
        /// Override of the base hook; it only registers entries and stores no state of its own.
        /// </summary>
        protected override void initialize()
        {
            unchecked
            {
                // Run-based line plots take an array of QcEnum metrics shown together in one plot,
                // and here a label string such as "Count" or "Time".
                Add(QCCategory.generic, new QcXmlKeyValuePair("Scans"), new QCRunBasedLinePlot(new System.Enum[] { QcEnum.MS1, QcEnum.MS2 }, "Count"));

                Add(QCCategory.generic, new QcXmlKeyValuePair("Gradient length"), new QCRunBasedLinePlot(new System.Enum[] { QcEnum.Gradient_Length }, "Time"));

                // Groups the 5, 10, 20 and 30 minute MS1 event counts into one plot; the MS2 entry
                // below mirrors it.
                Add(QCCategory.generic, new QcXmlKeyValuePair("MS1 events per RT-duration"), new QCRunBasedLinePlot(new System.Enum[] { 
                    QcEnum.MS1_Events_5_Minutes, QcEnum.MS1_Events_10_Minutes, QcEnum.MS1_Events_20_Minutes, QcEnum.MS1_Events_30_Minutes }, "Count"));

                Add(QCCategory.generic, new QcXmlKeyValuePair("MS2 events per RT-duration"), new QCRunBasedLinePlot(new System.Enum[] { 
                    QcEnum.MS2_Events_5_Minutes, QcEnum.MS2_Events_10_Minutes, QcEnum.MS2_Events_20_Minutes, QcEnum.MS2_Events_30_Minutes }, "Count"));

                Add(QCCategory.generic, new QcXmlKeyValuePair("Max scan frequency"), new QCRunBasedLinePlot(new System.Enum[] { 
                    QcEnum.MS1_Max_Scan_Freq, QcEnum.MS2_Max_Scan_Freq }, "Count"));

                // TIC is the only dot plot here: Intensity against RT with the two axis titles
                // given next, while four booleans and 100 go to QCDotPlot unchanged.
                Add(QCCategory.generic, new QcXmlKeyValuePair("TIC"), new QCDotPlot(QcEnum.RT, QcEnum.Intensity, "Retention Time",
                    "Intensity", true, false, false, false, 100));

                // This entry and the ratio and density entries after it pass no label string,
                // unlike the count plots above.
                Add(QCCategory.generic, new QcXmlKeyValuePair("TIC per RT-duration"), new QCRunBasedLinePlot(new System.Enum[] { 
                    QcEnum.TIC_Minute005, QcEnum.TIC_Minute010, QcEnum.TIC_Minute020, QcEnum.TIC_Minute030 }));

                // The ratio plots stop at the 20 minute window, where TIC per RT-duration also has
                // a 30 minute one.
                Add(QCCategory.generic, new QcXmlKeyValuePair("TIC ratio"), new QCRunBasedLinePlot(new System.Enum[] {
                    QcEnum.TIC_Ratio_Minute005, QcEnum.TIC_Ratio_Minute010, QcEnum.TIC_Ratio_Minute020 }));

                Add(QCCategory.generic, new QcXmlKeyValuePair("TIC Change ratio"), new QCRunBasedLinePlot(new System.Enum[] {
                    QcEnum.TIC_Change_Ratio_Minute005, QcEnum.TIC_Change_Ratio_Minute010, QcEnum.TIC_Change_Ratio_Minute020 }));

                Add(QCCategory.generic, new QcXmlKeyValuePair("MS1 density"), new QCRunBasedLinePlot(new System.Enum[] {
                    QcEnum.MS1_Density_Median_5min, QcEnum.MS1_Density_Median_10min, QcEnum.MS1_Density_Median_20min }));
                Add(QCCategory.generic, new QcXmlKeyValuePair("MS2 density"), new QCRunBasedLinePlot(new System.Enum[] {
                    QcEnum.MS2_Density_Median_5min, QcEnum.MS2_Density_Median_10min, QcEnum.MS2_Density_Median_20min }));

                // The key-value pair's second argument is a two-line description split by the
                // newline; the mass calibration plot takes no metric arguments.
                Add(QCCategory.generic, new QcXmlKeyValuePair("Mass Calibration", "Average absolute m/z accuracy before calibration for all fragment ions in ppm.\nAverage absolute m/z precision after calibration for all fragment ions in ppm."), new QCMassCalibrationLinePlot());

                // Search entries also give the key-value pair a metric and null; the stacked bars
                // split PSMs by charge 2 through 8 plus one bucket for higher charges, with the
                // remaining flags, nulls and true passed straight to the plot.
                Add(QCCategory.search, new QcXmlKeyValuePair("PSM Charge Profile", QcEnum.PSM_Charge, null), new QCRunBasedStackedBarPlot(new System.Enum[] {
                    QcEnum.PSM_Charge_2, QcEnum.PSM_Charge_3, QcEnum.PSM_Charge_4, QcEnum.PSM_Charge_5, QcEnum.PSM_Charge_6, QcEnum.PSM_Charge_7, QcEnum.PSM_Charge_8, QcEnum.PSM_Charge_higher},
                    "PSM Charge Count", false, false, null, null, true));

                Add(QCCategory.search, new QcXmlKeyValuePair("MS2 Intensity [Box]", QcEnum.MS2_Total_Fragment_Intensity, null), new QCRunBasedBoxPlot(QcEnum.MS2_Total_Fragment_Intensity, "Total Fragment Intensity", true));

                // Identification and peptide counts share one line plot labelled "Count".
                Add(QCCategory.search, new QcXmlKeyValuePair("Identifications"), new QCRunBasedLinePlot(new System.Enum[] { QcEnum.Identification_ID, QcEnum.Peptide_ID }, "Count"));
            }
        }
    }
}
