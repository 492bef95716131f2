/*
 * Orders child nodes with folders before files and then by a culture-sensitive comparison of their
 * Text.
 */
using System;
using System.Collections.Generic;
using Telerik.WinControls.UI;

namespace GuiTemplates.FileSystemTree {
    public class TreeViewFileSystemComparer: IComparer<RadTreeNode> {
        public int Compare (RadTreeNode a, RadTreeNode b) {
            // Two root nodes count as equal, so the monitored roots are not reordered by name.
            if (a.Parent == null && b.Parent == null) {
                return 0;
            }
            if (a is IFolderNode && !(b is IFolderNode)) {
                return -1;
            }
            if (b is IFolderNode && !(a is IFolderNode)) {
                return 1;
            }
            return a.Text.CompareTo(b.Text);
        }
    }
}
