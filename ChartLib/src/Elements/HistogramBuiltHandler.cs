namespace ChartLib.Elements
{
    /// <summary>
    /// Raised by HistogramPanel before and after it builds its bars.
    /// </summary>
    public delegate void HistogramBuiltHandler(object sender, HistogramBuiltEventArgs e);
}
