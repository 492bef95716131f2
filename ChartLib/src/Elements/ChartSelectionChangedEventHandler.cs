namespace ChartLib.Elements
{
    /// <summary>
    /// Raised by a chart panel when the user has moved its selection.
    /// </summary>
    public delegate void ChartSelectionChangedEventHandler(object sender, ChartSelectionChangedEventArgs e);
}
