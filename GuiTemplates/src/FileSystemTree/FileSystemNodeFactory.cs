/*
 * Turns a path into a node: an existing file becomes a FileSystemFileTreeNode, an existing
 * directory becomes a FolderNode. Anything else, or any exception, gives null. getFileFilter
 * supplies the search patterns FolderNode uses to list files.
 */
using System;
using System.IO;

namespace GuiTemplates.FileSystemTree {
	public class FileSystemNodeFactory {
		public virtual FileSystemNode requestNewFileSystemNode(String path, bool addFolderWatch = false, bool autoCrawlAndBuild = true) {
			try {
				if (File.Exists(path)) {
					return new FileSystemFileTreeNode(path);
				} else if(Directory.Exists(path)) {
					// Passes this factory on, so nested folders build their own children through
					// the same factory and filters.
					return new FolderNode(path, addFolderWatch, this, autoCrawlAndBuild: autoCrawlAndBuild);
				}
			} catch(Exception e) {
				//do nothing
			}
			return null;
		}

		public virtual string[] getFileFilter() {
			return new string[] { "*.*" };
		}
	}
}
