/*
 * Represents one file in the tree. It stores the path with forward slashes and, if the file exists
 * when the node is built, its name and associated icon. Move, MoveToDir, Rename and Delete work on
 * disk through FileUtil or System.IO and report success as a bool. They return false when an
 * exception occurs rather than throwing it. requiresUpdate and update are empty hooks; FolderNode
 * calls update when the watcher reports a Changed event on this exact path.
 */
using EnvironmentVariables;
using GuiTemplates;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace GuiTemplates.FileSystemTree {
	public class FileSystemFileTreeNode : FileSystemNode {

		protected string file;

		protected string fileName;
		/// <summary>
		/// base(true) marks the node editable. A null path leaves file null. A path that does not
		/// exist leaves fileName, Text and Image unset.
		/// </summary>
		public FileSystemFileTreeNode(String dest) : base(true) {
			if (dest != null) {
				file = dest.Replace("\\", "/");

				if (System.IO.File.Exists(dest)) {
					Image = getFileIcon(dest);
					fileName = new FileInfo(file).Name;
					Text = fileName;
				}
			}
		}
		public virtual bool requiresUpdate() {
			return false;
		}

		public virtual void update() {
		}

		/// <summary>
		/// Scales the associated icon to 16x16; returns null when FileUtil finds no icon.
		/// </summary>
		public virtual System.Drawing.Image getFileIcon(string path) {
			System.Drawing.Icon sysicon = EnvironmentVariables.FileUtil.ExtractAssociatedIcon(path);
			if(sysicon != null) {
				return sysicon.ToBitmap().Resize(16, 16);
			} else {
				return null;
			}
		}

		public override bool isValid() {
			return Exists();
		}
		public string FileName {
			get {
				return fileName;
			}
		}

		public string File
		{
			get
			{
				return file;
			}
		}

		public override string getPath() {
			return file;
		}

		public override bool Exists() {
			return System.IO.File.Exists(getPath());
		}

		/// <summary>
		/// For example, "C:/out" and FileName "a.txt" give "C:/out/a.txt". If the file was missing
		/// at construction, FileName is null and the target ends in "/".
		/// </summary>
		public bool MoveToDir(string destDir, bool overwrite, bool copy) {
			var dest = destDir + "/" + FileName;
			return Move(dest, overwrite, copy);
		}
		public override bool Move(string dest, bool overwrite, bool copy) {
			if (Exists()) {
				try {
					EnvironmentVariables.FileUtil.SafeMove(file, dest, overwrite, copy);
					return true;
				} catch (Exception e) {
				}
			}
			return false;
		}

		/// <summary>
		/// Keeps the current directory and passes overwrite true, so an existing file with the new
		/// name is replaced.
		/// </summary>
		public override bool Rename(String newName) {
			if (Exists()) {
				string dir = new FileInfo(getPath()).Directory.FullName;
				return Move(dir + "/" + newName, true, false);
			}
			return false;
		}

		/// <summary>
		/// The node leaves the tree only after the disk delete succeeds. A missing file, or a
		/// delete that throws, returns false and keeps the node.
		/// </summary>
		public override bool Delete() {
			try {
				if (System.IO.File.Exists(getPath())) {
					System.IO.File.Delete(getPath());
					Remove();
					return true;
				}
			} catch (Exception ee) {

			}
			return false;
		}
	}
}
