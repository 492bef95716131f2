namespace GuiTemplates.GenericTreeFiltering
{
    /// <summary>
    /// Raised when a filter becomes active or inactive or its input changes.
    /// </summary>
    public delegate void FilterChangedEventHandler(object sender, FilterChangedEventArgs e);
}
