namespace GuiTemplates
{
    /// <summary>
    /// Raised when a plotting item collection has wrapped a new item in a menu entry.
    /// </summary>
    public delegate void ContextMenuItemAddedEvent(object sender, ContextMenuItemAddedArgs e);
}
