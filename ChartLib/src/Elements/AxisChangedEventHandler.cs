namespace ChartLib.Elements
{
    /// <summary>
    /// Raised by a chart panel when the scale of its axes has changed.
    /// </summary>
    public delegate void AxisChangedEventHandler(object sender, AxisChangedEventArgs e);
}
