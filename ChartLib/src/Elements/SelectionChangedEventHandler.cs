namespace ChartLib.Elements
{
    /// <summary>
    /// Raised by SelectionPanel when the user lets go of a selection.
    /// </summary>
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
