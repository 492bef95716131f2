/*
 * A Telerik tree view that shows monitored file system paths as root nodes, built by a node
 * factory, and turns user actions into file system operations. Renaming a node, dragging it onto a
 * folder, deleting it from a context menu or with the Delete key, and creating a subfolder each
 * call the node's own file system methods or Directory APIs instead of only editing the tree.
 * Editing, dragging and the context menus are wired up only when the constructor's allowEdit is
 * true. Subscribers can veto a context menu or a deletion through ContextMenuShowing and
 * FileSystemNodeDeleting. Selection colours are kept consistent by remembering the last selected
 * node across selection events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EnvironmentVariables;
using GuiTemplates.VersionedContextMenuControls;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using GuiTemplates.GenericTreeFiltering;

namespace GuiTemplates.FileSystemTree {
    public class FileSystemTree: RadTreeView {
        /// <summary>
        /// One shared factory, used by every tree that is constructed without its own factory.
        /// </summary>
        private static FileSystemNodeFactory defaultNodeFactory = new FileSystemNodeFactory();

        /// <summary>
        /// Passed to both context menus and to the keyboard shortcut lookup.
        /// </summary>
        public readonly SoftwareVersionType version;


        protected VersionedContextMenu folderContextMenu;
        protected VersionedMenuItem mnuCreateFolder = new VersionedMenuItem("New Folder");
        protected VersionedMenuItem mnuDeleteFolder = new VersionedMenuItem("Remove (Del)", SoftwareVersionType.All, Keys.Delete);

        public readonly TreeExpansionStateManager ExpansionManager;

        protected VersionedContextMenu fileContextMenu;
        protected VersionedMenuItem mnuDeleteFile = new VersionedMenuItem("Remove (Del)", SoftwareVersionType.All, Keys.Delete);

        /// <summary>
        /// Cancel starts false; a ContextMenuShowing handler that sets it to true stops the menu
        /// from being shown.
        /// </summary>
        public class ContextMenuShowingEventArgs {
            public readonly VersionedContextMenu ContextMenu;
            public readonly RadTreeNode Node;
            public bool Cancel;

            public ContextMenuShowingEventArgs (VersionedContextMenu contextMenu, RadTreeNode clickedNode) {
                ContextMenu = contextMenu;
                Node = clickedNode;
            }
        }

        public event FileSystemNodeDeletingEvent FileSystemNodeDeleting;

        protected FileSystemNodeFactory nodeFactory;



        public event EventHandler<ContextMenuShowingEventArgs> ContextMenuShowing;


        /// <summary>
        /// When allowEdit is false, only the selection handlers, the optional folder count refresh
        /// and the comparer are set up; no menus, rename, drag or key handling is attached.
        /// </summary>
        public FileSystemTree(SoftwareVersionType version,
                              FileSystemNodeFactory nodeFactory = null,
                              bool allowEdit = true,
                              bool showFolderCounts = true) {
            if (nodeFactory == null) {
                nodeFactory = FileSystemTree.defaultNodeFactory;
            }
            ExpansionManager = new TreeExpansionStateManager(this);
            AllowArbitraryItemHeight = true;
            this.nodeFactory = nodeFactory;
            this.version = version;
            AllowDragDrop = allowEdit;
            AllowEdit = allowEdit;
            folderContextMenu = new VersionedContextMenu(version);
            fileContextMenu = new VersionedContextMenu(version);

            this.SelectedNodesChanged += FileSystemTree_SelectedNodesChanged;
            this.SelectedNodeChanging += FileSystemTree_SelectedNodeChanging;
            if (showFolderCounts) {
                this.Invalidated += FileSystemTree_Invalidated;
            }

            if (allowEdit) {
                this.Editing += FileSystemTree_Editing;
                this.ValueChanged += FileSystemTree_ValueChanged;
                this.EditorInitialized += FileSystemTree_EditorInitialized;
                this.DragStarting += FileSystemTree_DragStarting;
                this.DragEnding += FileSystemTree_DragEnding;
                this.DragOverNode += FileSystemTree_DragOverNode;
                this.NodeExpandedChanging += FileSystemTree_NodeExpandedChanging;

                this.MouseUp += panelList_MouseUp;

                // The New Folder item is always added in edit mode, while both delete items depend
                // on allowDeleting, which is read only here, once.
                folderContextMenu.TryAdd(mnuCreateFolder);
                if (allowDeleting()) {
                    folderContextMenu.TryAdd(mnuDeleteFolder);
                    fileContextMenu.TryAdd(mnuDeleteFile);
                }


                mnuDeleteFolder.Click += mnuDeleteSelectedNodes;
                mnuCreateFolder.Click += mnuCreateFolder_Click;
                mnuDeleteFile.Click += mnuDeleteSelectedNodes;

                this.KeyDown += FileSystemTree_KeyDown;
            }

            // Folders sort before files and then by name, using TreeViewFileSystemComparer.
            TreeViewElement.Comparer = new TreeViewFileSystemComparer();
        }

        /// <summary>
        /// Closes the watchers of every folder in every subtree before dropping the nodes, so the
        /// removed folders stop being watched.
        /// </summary>
        public void Clear () {
            foreach (RadTreeNode node in Nodes) {
                recursiveRemoveNode(node);
            }
            Nodes.Clear();
        }

        /// <summary>
        /// Walks the whole subtree depth first and closes each FolderNode's watcher; it does not
        /// detach any nodes itself.
        /// </summary>
        private void recursiveRemoveNode (RadTreeNode node) {
            if (node is FolderNode) {
                ((FolderNode) node).closeWatcher();
            }
            foreach (RadTreeNode child in node.Nodes) {
                recursiveRemoveNode(child);
            }
        }

        /// <summary>
        /// Only top-level folder nodes are refreshed on each invalidation; nested folders are not
        /// visited here.
        /// </summary>
        private void FileSystemTree_Invalidated (object sender, InvalidateEventArgs e) {
            foreach (RadTreeNode node in Nodes) {
                if (node is IFolderNode) {
                    ((IFolderNode) node).RefreshFolderCount();
                }
            }
        }

        private void FileSystemTree_NodeExpandedChanging (object sender, RadTreeViewCancelEventArgs e) {
            // Stops file nodes from expanding or collapsing while a drag is in progress; folders
            // and idle states are unaffected.
            e.Cancel = e.Node is FileSystemFileTreeNode && TreeViewElement.DragDropService.State == RadServiceState.Working;
        }

        /// <summary>
        /// When the focused node has been dropped from the multi-selection, for example by a
        /// Ctrl+click, it is painted white so it no longer looks selected; otherwise its colour
        /// overrides are cleared so the theme colours apply.
        /// </summary>
        private void FileSystemTree_SelectedNodesChanged (object sender, RadTreeViewEventArgs e) {
            fixLastSelectedNodeColor();
            if (SelectedNode != null && !SelectedNodes.Contains(SelectedNode)) {
                SelectedNode.BackColor = Color.White;
                SelectedNode.BackColor2 = Color.White;
                SelectedNode.BackColor3 = Color.White;
                SelectedNode.BackColor4 = Color.White;
            } else if (SelectedNode != null) {
                SelectedNode.BackColor = Color.Empty;
                SelectedNode.BackColor2 = Color.Empty;
                SelectedNode.BackColor3 = Color.Empty;
                SelectedNode.BackColor4 = Color.Empty;
            }
            // Remembered so the next selection change can clear the colours set on this node.
            lastSelectedNode = SelectedNode;
        }

        private void FileSystemTree_SelectedNodeChanging (object sender, RadTreeViewCancelEventArgs e) {
            fixLastSelectedNodeColor();
        }

        private void fixLastSelectedNodeColor () {
            if (lastSelectedNode != null) {
                lastSelectedNode.BackColor = Color.Empty;
                lastSelectedNode.BackColor2 = Color.Empty;
                lastSelectedNode.BackColor3 = Color.Empty;
                lastSelectedNode.BackColor4 = Color.Empty;
            }
        }

        /// <summary>
        /// Node whose background colours were last overridden in
        /// FileSystemTree_SelectedNodesChanged; null until the first selection change.
        /// </summary>
        private RadTreeNode lastSelectedNode;

        public VersionedContextMenu getFileContextMenu () {
            return fileContextMenu;
        }

        public VersionedContextMenu getFolderContextMenu () {
            return folderContextMenu;
        }

        private void FileSystemTree_KeyDown (object sender, KeyEventArgs e) {
            if (SelectedNode != null && SelectedNode is FileSystemNode) {
                // Only the folder menu is asked to match the key, and it serves file nodes too:
                // its delete item runs the same handler as the file menu's, with the same Delete
                // shortcut.
                folderContextMenu.TryButtonClick(e, version);
            }
        }

        protected virtual void panelList_MouseUp (object sender, MouseEventArgs e) {
            RadTreeNode clickedNode = GetNodeAt(e.X, e.Y);
            if (e.Button == MouseButtons.Right && clickedNode != null) {

                // The right-clicked node becomes the selection first, so the menu handlers act on
                // it.
                SelectedNode = clickedNode;
                VersionedContextMenu chosenMenu = null;

                if (clickedNode is FolderNode) {
                    // The folder delete item is greyed out for read-only folders; file nodes get
                    // no such check here, but mnuDeleteSelectedNodes still skips non-editable
                    // nodes.
                    mnuDeleteFolder.Enabled = ((FolderNode) clickedNode).IsEditable;
                    chosenMenu = folderContextMenu;
                } else if (clickedNode is FileSystemFileTreeNode) {
                    chosenMenu = fileContextMenu;
                }

                // The menu is shown only when it has items and no ContextMenuShowing handler
                // cancelled it.
                if (chosenMenu != null && chosenMenu.Items.Count > 0 && OnContextMenuShowing(
                        new ContextMenuShowingEventArgs(chosenMenu, clickedNode))) {
                    chosenMenu.Show(this, e.Location);
                }
            }
        }

        /// <summary>
        /// Returns true when the menu may be shown, including when there are no subscribers.
        /// </summary>
        private bool OnContextMenuShowing (ContextMenuShowingEventArgs args) {
            if (ContextMenuShowing != null) {
                ContextMenuShowing(this, args);
            }
            return !args.Cancel;
        }

        public override string ThemeClassName {
            get {
                // Reports the base RadTreeView theme class so the derived control is styled with
                // the tree view's theme.
                return "Telerik.WinControls.UI.RadTreeView";
            }
            set {
                base.ThemeClassName = value;
            }
        }

        /// <summary>
        /// Subclasses can return false to leave both delete items out of the context menus.
        /// </summary>
        protected virtual bool allowDeleting () {
            return true;
        }



        public event EventHandler<FileSystemNode> PathToMonitorAdded;

        /// <summary>
        /// The factory's third argument is the negation of threadCrawlAndBuilt. A folder root is
        /// either built on a background thread or has its subnodes sorted right away. The root can
        /// never be renamed. Any exception is written to the console, and the method then returns
        /// null.
        /// </summary>
        public virtual FileSystemNode addPathToMonitor (string path, bool threadCrawlAndBuilt = false) {
            FileSystemNode fileSystemNode = null;

            try {

                fileSystemNode = nodeFactory.requestNewFileSystemNode(path, true, !threadCrawlAndBuilt);

                if (fileSystemNode != null) {

                    if (fileSystemNode is FolderNode && threadCrawlAndBuilt != false) {
                        ((FolderNode) fileSystemNode).threadBuildChildNodes();
                    } else if (fileSystemNode is FolderNode) {
                        ((FolderNode) fileSystemNode).SortSubNodes();
                    }

                    fileSystemNode.AllowRename = false;

                    threadSafeAddNodeToTree(fileSystemNode);
                }

            } catch (Exception ex) {
                Console.WriteLine(ex.ToString());
            }

            if (fileSystemNode == null) {
                OnPathToMonitorAdded(fileSystemNode);
            }
            return fileSystemNode;
        }

        private void OnPathToMonitorAdded (FileSystemNode node) {
            if (PathToMonitorAdded != null) {
                PathToMonitorAdded(this, node);
            }
        }

        /// <summary>
        /// Invoke runs this method synchronously on the UI thread when called from another thread;
        /// BeginUpdate and EndUpdate bracket the insertion so the tree repaints once.
        /// </summary>
        private void threadSafeAddNodeToTree (FileSystemNode node) {
            if (InvokeRequired) {
                Invoke(new Action<FileSystemNode>(threadSafeAddNodeToTree), node);
                return;
            }

            BeginUpdate();
            Nodes.Add(node);
            EndUpdate();

            // Raised after the node is in the tree, on the UI thread.
            OnPathToMonitorAdded(node);
        }

        /// <summary>
        /// Always reports SortOrder.None and ignores assignments; ordering comes from the comparer
        /// set in the constructor.
        /// </summary>
        public SortOrder SortOrder {
            get {
                return SortOrder.None;
            }
            set { }
        }

        /// <summary>
        /// Only file system nodes whose AllowRename is true may enter edit mode; every other node
        /// is refused.
        /// </summary>
        protected void FileSystemTree_Editing (
                object sender, TreeNodeEditingEventArgs e) {
            if (e.Node is FileSystemNode) {
                e.Cancel = !((FileSystemNode) e.Node).AllowRename;
            } else {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Applies the edited text as the new name of the node's file or folder through Rename.
        /// </summary>
        protected void FileSystemTree_ValueChanged (object sender, TreeNodeValueChangedEventArgs e) {
            if (e.Node != null && e.Node is FileSystemNode) {
                ((FileSystemNode) e.Node).Rename(e.Node.Text);
            }
        }

        /// <summary>
        /// Starts the editor with the current text, and when the node has an explicit ItemHeight,
        /// fixes the text box height to it and keeps its width.
        /// </summary>
        protected void FileSystemTree_EditorInitialized (object sender, TreeNodeEditorInitializedEventArgs e) {
            e.Editor.Value = e.Node.Text;
            if (e.Editor is TreeViewTextBoxEditor && e.Node.ItemHeight > 0) {
                ((TreeViewTextBoxEditor) e.Editor).EditorElement.AutoSize = false;
                ((TreeViewTextBoxEditor) e.Editor).EditorElement.Alignment = ContentAlignment.MiddleLeft;
                ((TreeViewTextBoxEditor) e.Editor).EditorElement.Size = new Size(
                    ((TreeViewTextBoxEditor) e.Editor).EditorElement.Size.Width, e.Node.ItemHeight);
            }
        }

        /// <summary>
        /// Non-editable file system nodes cannot be dragged; other node types are left to the
        /// default behaviour.
        /// </summary>
        private void FileSystemTree_DragStarting (object sender, RadTreeViewDragCancelEventArgs e) {
            if (e.Node is FileSystemNode) {
                e.Cancel = !((FileSystemNode) e.Node).IsEditable;
            }
        }

        /// <summary>
        /// The checks are chained so that any failed condition keeps the drop cancelled. A drop is
        /// allowed only if allowDragToTarget agrees, the drop position is AfterNode, the target is
        /// a FolderNode, the target folder is not IsChildOf the dragged folder, and the target is
        /// not already the dragged node's parent.
        /// </summary>
        private void FileSystemTree_DragOverNode (object sender, RadTreeViewDragCancelEventArgs e) {

            e.Cancel = !allowDragToTarget(e.Node, e.TargetNode);

            e.Cancel = e.Cancel || !(e.DropPosition == DropPosition.AfterNode);

            if (!e.Cancel && e.TargetNode is FolderNode && e.Node is FolderNode) {
                e.Cancel = ((FolderNode) e.TargetNode).IsChildOf((FolderNode) e.Node);
            }

            e.Cancel = e.Cancel || !(e.TargetNode is FolderNode);

            e.Cancel = e.Cancel || e.Node.Parent != null && e.Node.Parent == e.TargetNode;




        }

        private void FileSystemTree_DragEnding (object sender, RadTreeViewDragCancelEventArgs e) {
            // The tree's own node relocation is always cancelled; only the file system move or
            // copy below is requested.
            e.Cancel = true;
            RadTreeNode draggedNode = e.Node;
            RadTreeNode targetNode = e.TargetNode;

            BeginUpdate();
            // A folder's destination is the target folder path plus "/" plus the dragged node's
            // text. The last argument decides between copying and moving.
            if (draggedNode is FileSystemFileTreeNode && targetNode is FolderNode) {
                ((FileSystemFileTreeNode) draggedNode).MoveToDir(
                ((FolderNode) targetNode).getPath(), true, copyInsteadOfMoving(draggedNode, targetNode));
            } else if (draggedNode is FolderNode && targetNode is FolderNode && !((FolderNode) targetNode).IsChildOf((FolderNode) draggedNode)) {
                ((FolderNode) draggedNode).Move(
                ((FolderNode) targetNode).getPath() + "/" + draggedNode.Text, true, copyInsteadOfMoving(draggedNode, targetNode));
            }
            EndUpdate();
        }

        private void performDragOperation (RadTreeNode node, RadTreeNode targetNode) {
            if (InvokeRequired) {
                System.Threading.Thread.Sleep(100);
                Invoke(new Action<RadTreeNode, RadTreeNode>(performDragOperation), node, targetNode);
                return;
            }
            if (node is FileSystemFileTreeNode && targetNode is FolderNode) {
                ((FileSystemFileTreeNode) node).MoveToDir(((FolderNode) targetNode).getPath(), true,
                                                          copyInsteadOfMoving(node, targetNode));
            } else if (node is FolderNode && targetNode is FolderNode && !((FolderNode) targetNode).IsChildOf((FolderNode) node)) {

                ((FolderNode) node).Move(((FolderNode) targetNode).getPath() + "/" + node.Text, true,
                                         copyInsteadOfMoving(node, targetNode));
            }
        }

        /// <summary>
        /// Climbs both nodes to their root nodes and copies only when they sit under different
        /// monitored roots. For example, dragging a file from root A into a folder under root B
        /// copies it, while a drag within root A moves it.
        /// </summary>
        protected virtual bool copyInsteadOfMoving (RadTreeNode draggedNode, RadTreeNode targetNode) {
            RadTreeNode draggedTopLevelNode = draggedNode;
            RadTreeNode targetTopLevelNode = targetNode;
            while (draggedTopLevelNode.Parent != null) {
                draggedTopLevelNode = draggedTopLevelNode.Parent;
            }
            while (targetTopLevelNode.Parent != null) {
                targetTopLevelNode = targetTopLevelNode.Parent;
            }
            return draggedTopLevelNode != targetTopLevelNode;
        }

        //MOVEMENT ALLOWED
        protected virtual bool allowDragToTarget (RadTreeNode node, RadTreeNode dest) {
            // Every drop target is accepted by default; subclasses can override this to restrict
            // drops.
            return true;
        }

        /// <summary>
        /// Handlers get only the focused SelectedNode, not the whole multi-selection, and any
        /// handler can veto the deletion by setting Cancel.
        /// </summary>
        private bool OnFileSystemNodeDeleting () {
            var args = new FileSystemNodeDeletingEventArgs(SelectedNode);
            if (FileSystemNodeDeleting != null) {
                FileSystemNodeDeleting(this, args);
            }
            return !args.Cancel;
        }

        protected virtual void mnuDeleteSelectedNodes (object sender, EventArgs e) {
            if (SelectedNode != null && OnFileSystemNodeDeleting() && SelectedNode is FileSystemNode) {
                // The focused node's IsEditable gates the dialog; only editable nodes of the
                // selection are then deleted.
                if (((FileSystemNode) SelectedNode).IsEditable) {
                    // The selection is copied before deleting, so the loop iterates a list that
                    // removing nodes cannot change.
                    var toDelete = new List<RadTreeNode>(SelectedNodes);
                    if (RadMessageBox.Show(this, "Do you really want to permanently delete the selected content?", "Deleting...", MessageBoxButtons.YesNo, RadMessageIcon.Question) == DialogResult.Yes) {


                        try {
                            foreach (RadTreeNode node in toDelete) {
                                // Non-editable and non file system nodes in the selection are
                                // skipped silently.
                                if (node is FileSystemNode && ((FileSystemNode) node).IsEditable) {
                                    ((FileSystemNode) node).Delete();
                                }
                            }
                        } catch {
                            // The first exception stops the loop, so later nodes are not deleted,
                            // and both scroll positions are reset to the top left.
                            VerticalScroll.Value = 0;
                            HorizontalScroll.Value = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a name matching the given regular expression and creates that directory under
        /// the selected folder, doing nothing if it already exists.
        /// </summary>
        protected virtual void mnuCreateFolder_Click (object sender, EventArgs e) {
            if (SelectedNode is FolderNode) {
                var form = new SimpleTextInputForm("Folder Name", "",
                                               new System.Text.RegularExpressions.Regex(@"[\w-]+"),
                                               true, true);
                //for some reason forms do not inherit icons properly
                form.Icon = FindForm().Icon;

                if (form.ShowDialog() == DialogResult.OK) {
                    FolderNode selected = (FolderNode) SelectedNode;
                    string filename = form.getUserInputText();
                    if (!Directory.Exists(selected.getPath() + "/" + filename)) {
                        Directory.CreateDirectory(selected.getPath() + "/" + filename);
                    }
                }
                // The form is disposed whether the dialog was confirmed or cancelled.
                form.Dispose();
            }
        }
    }
}
