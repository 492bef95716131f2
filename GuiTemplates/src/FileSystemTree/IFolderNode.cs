namespace GuiTemplates.FileSystemTree {
    /// <summary>
    /// A tree node that stands for a folder: folders sort ahead of files, and the tree refreshes
    /// their file and folder counts when it repaints.
    /// </summary>
    public interface IFolderNode {
        string Text { get; set; }

        void RefreshFolderCount();
    }
}
