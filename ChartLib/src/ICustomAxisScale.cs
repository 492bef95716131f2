namespace ChartLib
{
    /// <summary>
    /// Turns an axis value into the text shown for it, in tick labels, point tooltips and exported
    /// chart data.
    /// </summary>
    public interface ICustomAxisScale
    {
        string getScaleValue(double originalValue);
    }
}
