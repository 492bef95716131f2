/*
 * Abstract base for file and folder nodes. It declares the disk operations that subclasses
 * implement and holds the editable and rename flags. doBuildChildTreeNodes replaces the children
 * with whatever doGetChildTreeNodes returns, which is nothing by default.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace GuiTemplates.FileSystemTree {
	public abstract class FileSystemNode : DoubleLineTreeNode {

		protected bool editable = true;
		protected bool allowRename=true;

		/// <summary>
		/// Editability is fixed here; IsEditable has no setter.
		/// </summary>
		public FileSystemNode(bool editable = true) {
			this.editable = editable;
		}

		public virtual bool isValid() {
			return true;
		}
		/// <summary>
		/// Removes the node from its parent; FolderNode extends this to also stop its watcher.
		/// </summary>
		public virtual void Unlink() {
			Remove();
		}
		public abstract bool Move(string dest, bool overwrite, bool copy);
		public abstract bool Rename(String newName);

		public abstract string getPath();
		public abstract bool Delete();
		public abstract bool Exists();
		public virtual bool IsEditable {
			get { return editable; }
		}
		public virtual List<RadTreeNode> doGetChildTreeNodes() { return null; }
		public virtual void doBuildChildTreeNodes() {
			Nodes.Clear();
			List<RadTreeNode> newNodes = doGetChildTreeNodes();
			if (newNodes != null) {
				Nodes.AddRange(newNodes);
			}
		}

		/// <summary>
		/// Walks Parent links from this node up to the root and stops at the first match. A node
		/// passed as its own folder counts, because the first comparison is this == folder.
		/// </summary>
		public bool IsChildOf(FolderNode folder) {
			bool ret = false; ;
			for (RadTreeNode frag = this; !ret && frag != null; ret = frag == folder, frag = frag.Parent) ;
			return ret;
		}
		public virtual bool AllowRename { get { return allowRename; } set { allowRename = value; } }
	}
}
