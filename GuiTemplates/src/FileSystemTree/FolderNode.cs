/*
 * Mirrors a directory as a tree node, with paths normalized to forward slashes. Children come from
 * doGetChildTreeNodes, which asks the factory for every subdirectory and then every file matching
 * each filter, recursing into each child. The build runs synchronously at construction, or on a
 * task through threadBuildChildNodes. An optional BufferedFileSystemWatch sends events through
 * TreeView.Invoke to the UI thread and into refreshSpecificTreeNode. That method descends to the
 * folder that owns the changed path and adds, removes or updates one child. The watcher's
 * queue-start and queue-finish events bracket each batch with BeginUpdate and EndUpdate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using System.Threading;
using System.IO;
using GuiTemplates;
using EnvironmentVariables;
using System.Collections;

namespace GuiTemplates.FileSystemTree {
	public class FolderNode : FileSystemNode, IFolderNode {
		protected string dir;
		private BufferedFileSystemWatch watcher;
		public static readonly Image folderIcon = GuiTemplates.Properties.Resources.FOLDER_ICO.ToBitmap().Resize(16, 16);
		/// <summary>
		/// Filled by RefreshFolderCount; each count includes every visible descendant, not only
		/// direct children.
		/// </summary>
		internal int recursiveFolderCount = 0;
		internal int recursiveFileCount = 0;
		private bool isLoading = false;

		/// <summary>
		/// Paths this folder added from watcher events; a path is dropped on its Deleted event so
		/// it can be added again later.
		/// </summary>
		HashSet<String> nodesUnderWatch = new HashSet<string>();
		FileSystemNodeFactory nodeFactory;

		/// <summary>
		/// allowFolderOperations becomes the editable flag.
		/// </summary>
		public FolderNode(String dir, bool addFolderWatch, FileSystemNodeFactory nodeFactory, bool allowRename = true, bool allowFolderOperations = true, bool autoCrawlAndBuild = true) : base(allowFolderOperations) {
			this.dir = dir.Replace("\\", "/");

			this.Image = getFolderIcon();

			this.allowRename = allowRename;
			this.nodeFactory = nodeFactory;
			// The existence check uses the path as passed in, not the normalized one. A missing
			// folder is shown grey and gets no children.
			if (System.IO.Directory.Exists(dir)) {
				DirectoryInfo info = new DirectoryInfo(dir);
				Text = info.Name;
				if (autoCrawlAndBuild) {
					buildTree();
				}
			} else {
				ForeColor = Color.Gray;
			}
			// The factory's own calls create nested folders without watchers. The root watcher
			// includes subdirectories, and refreshSpecificTreeNode recurses, so one watcher covers
			// the whole subtree.
			if (addFolderWatch) {
				watcher = new BufferedFileSystemWatch(dir);
				watcher.InternalBufferSize = 1048576;
				watcher.StartingProcessQueue += Watcher_StartingProcessQueue;
				watcher.ProcessQueueFinished += Watcher_ProcessQueueFinished;
				watcher.Changed += watcher_Changed;
				watcher.Created += watcher_Changed;
				watcher.Deleted += watcher_Changed;
				watcher.Renamed += watcher_Renamed;
				watcher.EnableRaisingEvents = true;
				watcher.IncludeSubdirectories = true;
				watcher.Filter = "*.*";
				watcher.EnableRaisingEvents = true;
			}
		}

		private void Watcher_ProcessQueueFinished(object sender, EventArgs e) {
			ResumeUpdate();
		}

		private void Watcher_StartingProcessQueue(object sender, EventArgs e) {
			SuspendUpdate();
		}
		private void SuspendUpdate() {
			// With no TreeView, both checks are false and nothing happens; from another thread,
			// the call repeats itself on the UI thread.
			if (TreeView?.InvokeRequired == true) {
				TreeView.Invoke(new Action(this.SuspendUpdate));
				return;
			}
			if(TreeView?.InvokeRequired == false) {
				TreeView.BeginUpdate();
			}
		}
		private void ResumeUpdate() {
			if (TreeView?.InvokeRequired == true) {
				TreeView.Invoke(new Action(this.ResumeUpdate));
				return;
			}
			if (TreeView?.InvokeRequired == false) {
				TreeView.EndUpdate();
			}
		}

		/// <summary>
		/// A rename is handled as a delete of the old path followed by a create of the new one, so
		/// both the old and new parent folders update.
		/// </summary>
		private void watcher_Renamed(object sender, RenamedEventArgs e) {
			String refreshPath = e.OldFullPath.Replace("\\", "/");
			watcherRebuild(refreshPath, WatcherChangeTypes.Deleted);
			refreshPath = e.FullPath.Replace("\\", "/");
			watcherRebuild(refreshPath, WatcherChangeTypes.Created);
		}

		private void watcher_Changed(object sender, FileSystemEventArgs e) {
			String refreshPath = e.FullPath.Replace("\\", "/");
			watcherRebuild(refreshPath, e.ChangeType);
		}

		/// <summary>
		/// Exceptions raised while refreshing are written to the console and do not reach the
		/// watcher.
		/// </summary>
		private void watcherRebuild(String refreshPath, WatcherChangeTypes changeType) {
			if(TreeView?.InvokeRequired == true) {
				TreeView.Invoke(new Action<string, WatcherChangeTypes>(this.watcherRebuild), refreshPath, changeType);
				return;
			}
			if (TreeView?.InvokeRequired == false) {
				try {
					refreshSpecificTreeNode(refreshPath, changeType);
				} catch (Exception e) {
					Console.WriteLine(e.ToString());
				}
			}
		}
		protected virtual Image getFolderIcon() {
			return folderIcon;
		}

		public virtual void SortSubNodes() {
			this.Sort(getNodeSortingStrategy());
		}
		/// <summary>
		/// Rebuilds children synchronously from the new path; any existing watcher keeps watching
		/// the old directory.
		/// </summary>
		public void setPath(string path) {
			dir = path.Replace("\\", "/");
			Nodes.Clear();
			doBuildChildTreeNodes();
		}

		/// <summary>
		/// For example, (1, 3) gives "1 File, 3 Folders" and (0, 0) gives "0 Files, 0 Folders".
		/// </summary>
		public static string FilesFoldersSubText(int fileCount, int folderCount) {
			String fileWord = fileCount == 1 ? "File" : "Files";
			String folderWord = folderCount == 1 ? "Folder" : "Folders";
			return fileCount + " " +fileWord + ", " + folderCount+" "+folderWord;
		}
		/// <summary>
		/// Hidden nodes are skipped. Example: one subfolder holding two files, plus one file here,
		/// gives sub counts 2/0 and here 3 files and 1 folder, so "3 Files, 1 Folder".
		/// </summary>
		public void RefreshFolderCount() {
			recursiveFileCount = 0;
			recursiveFolderCount = 0;
			foreach (RadTreeNode node in Nodes) {
				if (node.Visible) {
					if(node is FolderNode) {
						((FolderNode)node).RefreshFolderCount();
						recursiveFolderCount++;
						recursiveFolderCount += ((FolderNode)node).recursiveFolderCount;
						recursiveFileCount += ((FolderNode)node).recursiveFileCount;
					} else if(node is FileSystemFileTreeNode) {
						recursiveFileCount++;
					}
				}
			}
			Line2 = FilesFoldersSubText(recursiveFileCount, recursiveFolderCount);
		}

		/// <summary>
		/// Needs TreeView to be set; doThreadBuildChildNodes waits for it before this runs.
		/// </summary>
		private void threadFinalizeRefresh() {
			if (TreeView.InvokeRequired) {
				TreeView.Invoke(new Action(this.threadFinalizeRefresh));
				return;
			}
			TreeViewElement.Update(RadTreeViewElement.UpdateActions.StateChanged);
			if (this != null) {
				SortSubNodes();
			}
		}
		/// <summary>
		/// Folders come first and then files for each filter, each built recursively, so the whole
		/// subtree is crawled. A file matching two filters is added twice.
		/// </summary>
		public override List<RadTreeNode> doGetChildTreeNodes() {
			List<RadTreeNode> nodes = new List<RadTreeNode>();
			try {
				if (this != null) {
					string[] subDirs = System.IO.Directory.GetDirectories(getPath());
					FileSystemNode node;
					foreach (string subDir in subDirs) {
						node = requestNewTreeNode(subDir);
						if(node != null) {
							nodes.Add(node);
							node.doBuildChildTreeNodes();
						}
					}
					string[] filters = nodeFactory.getFileFilter();
					
					string[] subFiles;

					foreach(String filter in filters) {
						subFiles = System.IO.Directory.GetFiles(getPath(), filter);
						foreach (string subFile in subFiles) {
							FileSystemNode fileNode = requestNewTreeNode(subFile);
							if(fileNode != null) {
								nodes.Add(fileNode);
								fileNode.doBuildChildTreeNodes();
							}
						}
					}
					nodes.SortTree(getNodeSortingStrategy());
				}
			} catch (Exception e) {
				// Any exception, such as a denied directory, discards even the children already
				// collected and returns an empty list.
				nodes.Clear();
			}
			return nodes;
		}

		/// <summary>
		/// isLoading is set first so the loading icon goes straight to base.Image and tmpImage
		/// keeps the real icon.
		/// </summary>
		public void threadBuildChildNodes() {
			isLoading = true;
			base.Image = GuiTemplates.Properties.Resources.NODE_LOADING;
			// The task is not awaited; results reach the tree only through
			// threadAddNodesWithoutCheck.
			Task thread = Task.Factory.StartNew(doThreadBuildChildNodes, TaskCreationOptions.AttachedToParent);
		}

		protected virtual IComparer<RadTreeNode> getNodeSortingStrategy() {
			return new TreeViewFileSystemComparer();
		}

		private void doThreadBuildChildNodes() {
			var list = doGetChildTreeNodes();
			// Children are already built; this polls once a second until the node sits in a tree
			// view whose handle exists, because Invoke needs that handle.
			while(TreeView == null || !TreeView.IsHandleCreated) {
				Thread.Sleep(1000);
			}

			if (TreeView?.InvokeRequired == true) {
				TreeView.Invoke(new Action<List<RadTreeNode>>(this.threadAddNodesWithoutCheck), list );
				return;
			}
			threadAddNodesWithoutCheck(list);
		}
		/// <summary>
		/// Runs on the UI thread. Nodes are added and sorted inside one BeginUpdate/EndUpdate, then
		/// loading ends and the deferred icon replaces the loading icon.
		/// </summary>
		private void threadAddNodesWithoutCheck(List<RadTreeNode> nodes) {
			TreeView.BeginUpdate();
			Nodes.AddRange(nodes);
			threadFinalizeRefresh();
			TreeView.EndUpdate();
			isLoading = false;
			if(tmpImage != null) {
				Image = tmpImage;
			}
		}
		private Image tmpImage;
		/// <summary>
		/// Hides RadTreeNode.Image, so the deferral applies only to assignments made through a
		/// FolderNode reference. While loading, a set only records the value in tmpImage.
		/// </summary>
		public new Image Image {
			get {
				return base.Image;
			}
			set {
				tmpImage = value;
				if (!isLoading) {
					base.Image = value;
				}
			}
		}
		/// <summary>
		/// Example: this is "C:/r" and "C:/r/a/x.txt" is Created. Child "C:/r/a" matches as a
		/// prefix and recurses; that folder is the file's directory, so it adds the file. Back here
		/// the adapter is "a", so nothing is added twice.
		/// </summary>
		public void refreshSpecificTreeNode(String refreshPath, WatcherChangeTypes changeType) {
			//update only if the path is within this folder structure
			if (refreshPath.StartsWith(getPath())){
				FileSystemNode adapter = null;
				List<FileSystemNode> nodesToRemove = new List<FileSystemNode>();

				// Iterates over a copy because removals and additions may change Nodes.
				List<RadTreeNode> traversableNodes = new List<RadTreeNode>(Nodes);
				foreach (RadTreeNode node in traversableNodes) {
					// Assumes every child is a FileSystemNode; any other node type makes the cast
					// throw.
					FileSystemNode fsNode = (FileSystemNode)node;
					String fsNodePath = fsNode.getPath();
					// Appending "/" keeps "C:/r/ab" from counting as inside "C:/r/a".
					if(refreshPath.Equals(fsNodePath) || refreshPath.StartsWith(fsNodePath + "/")) {
						adapter = fsNode;
						bool exactMatch = refreshPath.Equals(fsNodePath);
						if (fsNode is FolderNode && !exactMatch) {
							//required for paths like Path/To<somePath>
                            if (refreshPath.StartsWith(fsNodePath + "/")) {
                                ((FolderNode) fsNode).refreshSpecificTreeNode(refreshPath, changeType);
                            } else {
                                adapter = null;
                            }
						} else if(exactMatch && changeType == WatcherChangeTypes.Deleted) {
							// Removal waits until the loop ends so the copied list stays
							// consistent.
							nodesToRemove.Add(fsNode);
							nodesUnderWatch.Remove(refreshPath);
						} else if(fsNode is FileSystemFileTreeNode) {
							//update the file if it's found
							if (exactMatch && changeType == WatcherChangeTypes.Changed) {
								((FileSystemFileTreeNode)fsNode).update();
							}
						}
					}
				}

				if(changeType == WatcherChangeTypes.Deleted) {
					foreach(FileSystemNode newNode in nodesToRemove) {
						newNode.Unlink();
					}
				} else {
					// For any change other than Deleted, the parent directory of the path decides
					// which folder may add it.
					FileInfo fi = new FileInfo(refreshPath);
					String tmpDir = fi.Directory.FullName.Replace("\\", "/");

					// Adds only when this folder directly contains the path, no existing child
					// matched it, and it was not already added.
					if (tmpDir.Equals(getPath()) && !nodesUnderWatch.Contains(refreshPath) && adapter == null) {
						if (changeType == WatcherChangeTypes.Created || changeType == WatcherChangeTypes.Renamed) {
							FileSystemNode newNode = requestNewTreeNode(refreshPath);
							//make sure we really should add it
							{
								if(newNode != null) {
									nodesUnderWatch.Add(refreshPath);
									// The new node's subtree is built before it is inserted, and
									// the children are re-sorted after the insert.
									newNode.doBuildChildTreeNodes();
									Nodes.Add(newNode);
									SortSubNodes();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Each of these helpers repeats itself on the UI thread when called from another thread.
		/// </summary>
		private void addNodes(List<RadTreeNode> nodes) {
			if(TreeView?.InvokeRequired == true) {
				TreeView.Invoke(new Action<List<RadTreeNode>>(this.addNodes), new object[] {nodes});
				return;
			}
			foreach (RadTreeNode node in nodes) {
				Nodes.Add(node);
			}
			this.Sort(getNodeSortingStrategy());
		}
		private void updateNodes(List<FileSystemFileTreeNode> nodes) {
			if (TreeView?.InvokeRequired == true) {
				TreeView.Invoke(new Action<List<FileSystemFileTreeNode>>(this.updateNodes), new object[] { nodes });
				return;
			}
			foreach (FileSystemFileTreeNode node in nodes) {
				node.update();
			}
		}

		private void removeNodes(List<RadTreeNode> nodes) {
			if (TreeView?.InvokeRequired == true) {
				TreeView.Invoke(new Action<List<RadTreeNode>>(this.removeNodes), new object[] { nodes });
				return;
			}
			foreach(RadTreeNode node in nodes) {
				try {
					Nodes.Remove(node);
				} catch(Exception e) {
					// A node that cannot be removed is hidden instead.
					node.Visible = false;
				}
			}
		}

		protected virtual String getFileFilter() {
			return "*";
		}
		/// <summary>
		/// A file node that fails isValid (no longer on disk) is discarded. Exceptions are logged
		/// and the node is skipped.
		/// </summary>
		public virtual FileSystemNode requestNewTreeNode(String path) {
			FileSystemNode adapter = null;
			try {
				adapter = nodeFactory.requestNewFileSystemNode(path);
				if(adapter is FileSystemFileTreeNode) {
					if (!((FileSystemFileTreeNode) adapter).isValid()) {
						return null;
					}
				}
			} catch(Exception e) {
				//file might be locked or unreadable; it is skipped and left on disk
				Console.WriteLine(e.ToString());
			}
			return adapter;
		}


		/// <summary>
		/// Unlink runs first, which also closes any watcher; from the constructor no watcher exists
		/// yet.
		/// </summary>
		private void buildTree() {
			Unlink();
			Nodes.Clear();
			doBuildChildTreeNodes();
		}

		/// <summary>
		/// True only when the folder exists and listing its files succeeds.
		/// </summary>
		public bool isAccessable() {
			bool res = Exists();
			if (res) {
				try {
					String[] fileNames = System.IO.Directory.GetFiles(dir);
					res = fileNames != null;
				} catch (Exception e) {
					res = false;
				}
			}
			return res;
		}
		public override bool Exists() {
			return Directory.Exists(getPath());
		}

		/// <summary>
		/// The watcher is closed only after a successful real move. dir still holds the old path.
		/// </summary>
		public override bool Move(string dest, bool overwrite, bool copy) {
			if (Exists()) {
				bool res = EnvironmentVariables.FileUtil.SafeMove(dir, dest, overwrite, copy) == FileOperationResult.OK;
				if(!copy) {
					if(res) {
						closeWatcher();
					}
				}
				return res;
			}
			return false;
		}

		/// <summary>
		/// Example: "C:/a/b" renamed to "c" moves to "C:/a/c" without overwriting. A missing folder
		/// returns true.
		/// </summary>
		public override bool Rename(String newName) {
			bool res = true;
			if (Exists()) {
				String path = getPath().Replace("\\", "/");
				path = path.Substring(0, path.LastIndexOf("/"));

				String fullDest = path + "/" + newName;
				res = Move(fullDest, false, false);
			}
			return res;
		}

		/// <summary>
		/// Deletes recursively after stopping the watcher; unlike file deletion, exceptions
		/// propagate to the caller.
		/// </summary>
		public override bool Delete() {
			if (Directory.Exists(getPath())) {
				closeWatcher();
				Directory.Delete(getPath(), true);
				Remove();
				return true;
			}
			return false;
		}


		public override String getPath() {
			return dir;
		}

		public override void Unlink() {
			base.Unlink();
			this.closeWatcher();
		}
		/// <summary>
		/// Detaches every handler, disposes the watcher and nulls it, so later calls do nothing.
		/// </summary>
		internal void closeWatcher() {
			if (watcher != null) {
				watcher.EnableRaisingEvents = false;
				watcher.Changed -= watcher_Changed;
				watcher.Created -= watcher_Changed;
				watcher.Deleted -= watcher_Changed;
				watcher.Renamed -= watcher_Renamed;
				watcher.StartingProcessQueue -= Watcher_StartingProcessQueue;
				watcher.ProcessQueueFinished -= Watcher_ProcessQueueFinished;
				watcher.Dispose();
				watcher = null;
			}
		}


		/// <summary>
		/// IFolderNode.Text maps straight onto the node's own Text.
		/// </summary>
		string IFolderNode.Text {
			get {
				return base.Text;
			}
			set {
				base.Text = value;
			}
		}
	}
}
