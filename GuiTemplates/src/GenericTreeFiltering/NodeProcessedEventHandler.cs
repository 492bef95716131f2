namespace GuiTemplates.GenericTreeFiltering
{
    /// <summary>
    /// Raised for every node a filter pass has decided on.
    /// </summary>
    public delegate void NodeProcessedEventHandler(object sender, NodeProcessedEventArgs e);
}
