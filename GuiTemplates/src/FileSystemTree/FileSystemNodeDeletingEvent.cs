namespace GuiTemplates.FileSystemTree {
    /// <summary>
    /// Raised before the selected file system nodes are deleted; setting Cancel keeps them.
    /// </summary>
    public delegate void FileSystemNodeDeletingEvent(object sender, FileSystemNodeDeletingEventArgs e);
}
