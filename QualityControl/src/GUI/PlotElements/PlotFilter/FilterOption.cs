/*
 * Lists the comparison operators a plot filter can apply.
 */
namespace QualityControl.GUI.PlotElements.PlotFilter
{
    public enum FilterOption
    {
        EQU,
        LESS_THAN,
        GREATER_THAN,
        LESS_THAN_OR_EQ,
        GREATER_THAN_OR_EQ
    }
}
