namespace ChartLib.Lib.Enums
{
    /// <summary>
    /// How a line chart draws a data set that has a single point.
    /// </summary>
    public enum OneDataPointBehavior
    {
        ShowPoint,
        ShowBar,
        ShowNothing,

        SHOW_AS_POINT = ShowPoint
    }
}
