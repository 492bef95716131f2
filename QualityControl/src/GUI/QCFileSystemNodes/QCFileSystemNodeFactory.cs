using System;
using System.IO;
using GuiTemplates.FileSystemTree;
using QualityControl.QCWriter;

namespace QualityControl.GUI.QCFileSystemNodes
{
    /// <summary>
    /// Nodes of the QC history tree: a watched root folder is an instrument, folders below it are
    /// plain folders, and QC run files (.qcc, .qc, .xml) are history entries. Other files are left
    /// out.
    /// </summary>
    public class QCFileSystemNodeFactory : FileSystemNodeFactory
    {
        public override FileSystemNode requestNewFileSystemNode(String path, bool addFolderWatch = false, bool autoCrawlAndBuild = true)
        {
            if (Directory.Exists(path) && addFolderWatch)
            {
                return new InstrumentNode(path, this, autoCrawlAndBuild);
            }
            if (File.Exists(path))
            {
                string extension = Path.GetExtension(path).TrimStart('.');
                if (extension.Equals(QCXMLTags.COMPRESSED_QC_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase)
                    || extension.Equals(QCXMLTags.ENCRYPTED_QC_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase)
                    || extension.Equals(QCXMLTags.QC_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))
                {
                    return new HistoryEntryNode(path);
                }
                return null;
            }
            return base.requestNewFileSystemNode(path, addFolderWatch, autoCrawlAndBuild);
        }
    }
}
