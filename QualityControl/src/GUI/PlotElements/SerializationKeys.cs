/*
 * Names the plot settings used as serialization keys, from axes and labels to colours, scaling,
 * filters and legend; implicit values run 0 to 15.
 */
using QualityControl.GUI.PlotElements.PlotFilter;
using QualityControl.QCWriter;


namespace QualityControl.GUI.PlotElements
{
    public enum SerializationKeys
    {
        QCVariablesYAxis,
        QCVariablesXAxis,
        QCYValueFilter,
        YLabel,
        XLabel,
        Title,
        ColorCode,
        ColorBoundaries,
        Normalize,
        UseLogScale,
        ShowLines,
        DataMode,
        KitMetaFilter,
        AllowNormalize,
        AllowLogScale,
        HideLegend
    }
    
}
