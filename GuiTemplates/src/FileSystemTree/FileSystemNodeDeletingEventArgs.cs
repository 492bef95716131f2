/*
 * Event data for a tree node about to be deleted; handlers set Cancel to true to stop the
 * deletion.
 */
using System;
using Telerik.WinControls.UI;

namespace GuiTemplates.FileSystemTree {
    public class FileSystemNodeDeletingEventArgs: EventArgs {
        public RadTreeNode Node { get; set; }

        public bool Cancel { get; set; }

        public FileSystemNodeDeletingEventArgs (RadTreeNode node) {
            this.Node = node;
            this.Cancel = false;
        }
    }
}
