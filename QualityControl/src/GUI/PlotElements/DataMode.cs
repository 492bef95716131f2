/*
 * Lists the ways a plot can aggregate its values, each labelled through EnumPropertyDisplayName.
 */
using QualityControl.GUI.PlotElements.PlotFilter;
using EnvironmentVariables;

namespace QualityControl.GUI.PlotElements
{
    public enum DataMode
    {

        [EnumPropertyDisplayName("Sum", "")]
        SUM,

        [EnumPropertyDisplayName("Average", "")]
        AVG,

        [EnumPropertyDisplayName("Median", "")]
        MEDIAN,

        [EnumPropertyDisplayName("Percent", "")]
        PERCENT,

        /// <summary>
        /// PERCENT_NOT_NA shares the label "Percent" with PERCENT, so only the member itself
        /// distinguishes them.
        /// </summary>
        [EnumPropertyDisplayName("Percent", "")]
        PERCENT_NOT_NA,

        [EnumPropertyDisplayName("Count", "")]
        PASSEDFILTER_COUNT

    }
}
