/*
 * Lets the user repoint missing items at files on disk and grades each candidate path against the
 * item's RawFileName. ARunMapNode.checkFile rates a path in one of three ways. It is VALID when
 * the name matches exactly or the path is (or holds a .baf inside) a ".d" folder with that name.
 * It is INCOMPATIBLE_RUN when the file exists under any other name. Otherwise it is
 * FILE_NOT_FOUND. The RemapMissingItems form shows these nodes in a tree and fills them from a
 * folder search through fileCrawler. A single hand-picked file also triggers a search of its
 * folder for the other nodes, reusing the picked name's prefix and suffix. OK then maps every
 * valid or partial node to its TargetFile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnvironmentVariables;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.Data;
using IFileCrawler = CommonInterfaces.FileCrawler.IFileCrawler;

namespace GuiTemplates.RemapMissingItems
{
    /// <summary>
    /// Tree node for one missing run; the result, icon and tooltip it shows are set by
    /// updateItemMapNode through checkFile.
    /// </summary>
    public abstract class ARunMapNode : ItemMapNode
    {
        /// <summary>
        /// Icons are loaded once per node at 16 pixels and swapped in by updateItemMapNode
        /// according to the match result.
        /// </summary>
        public ARunMapNode()
        {
            OKICON = EnvironmentVariables.ImageUtil.getIconFromResourceAsImage(Properties.Resources.ACCEPTED_ICO, 16);
            ERRORICON = EnvironmentVariables.ImageUtil.getIconFromResourceAsImage(Properties.Resources.REJECTED_ICO, 16);
            WARNINGICON = EnvironmentVariables.ImageUtil.getIconFromResourceAsImage(Properties.Resources.WARNING_ICO, 16);
        }

        /// <summary>
        /// Clears the captured naming pattern so an exact match never passes a stale prefix or
        /// suffix on to the sibling search in doUserMatchedFile.
        /// </summary>
        private void reset()
        {
            Prefix = string.Empty;
            Suffix = string.Empty;
        }
        /// <summary>
        /// newFile starts as the input path and is only redirected to the enclosing ".d" folder for
        /// folder-style runs. Name comparisons use Equals, so they are case-sensitive.
        /// </summary>
        protected override MappingResult checkFile(string file, out string newFile)
        {
            newFile = file;

            // CHECK FOR RAW RUNS
            if (file != null && System.IO.File.Exists(file))
            {
                string justFileName = System.IO.Path.GetFileNameWithoutExtension(file);
                string ext = System.IO.Path.GetExtension(file);
                // Exact match on the name without extension, e.g. RawFileName "S01" and
                // "C:\data\S01.raw".
                if (justFileName.Equals(RawFileName))
                {
                    reset();
                    return MappingResult.VALID;
                }
                else if (ext.Equals(".baf"))
                {
                    // BAF FILE WONT HAVE NAME MATCH - CHECK IT'S DIRECTORY TOO
                    string parentPath = System.IO.Path.GetDirectoryName(file);
                    // For "C:\x\S01.d\analysis.baf", parentPath is "C:\x\S01.d" and fileName is
                    // "S01", so the run maps to the folder rather than the .baf file.
                    string fileName = System.IO.Path.GetFileNameWithoutExtension(parentPath);
                    if (parentPath.EndsWith(".d") && fileName.Equals(RawFileName))
                    {
                        reset();
                        newFile = parentPath;
                        return MappingResult.VALID;
                    }
                }
                else if (justFileName.Contains(RawFileName))
                {
                    // CHECK FOR PREFIXES AND SUFFIXES
                    try
                    {
                        // Captures the text around the raw name. For RawFileName "S01" and
                        // "A_S01_rep", rawStart is 2, Prefix is "A_" and Suffix is "_rep" (length
                        // 9 - (2 + 3) = 4).
                        int rawStart = justFileName.IndexOf(RawFileName);
                        Prefix = justFileName.Substring(0, rawStart);
                        Suffix = justFileName.Substring(rawStart + RawFileName.Length, justFileName.Length - (rawStart + RawFileName.Length));
                    }
                    catch (Exception)
                    {
                        reset();
                    }
                    
                }
                else
                {
                    reset();
                }
                // Reached for every existing file that did not return VALID above, including a
                // .baf outside a matching ".d" folder. The file is still offered as a partial
                // match at its own path.
                return MappingResult.INCOMPATIBLE_RUN;
            }
            else if (file != null && System.IO.Directory.Exists(file))
            {
                // CHECK FOR RAW FOLDERS
                string parentPath = file;
                // A directory passed directly is valid only when it ends in ".d" and its name
                // without that extension equals RawFileName. Other directories fall through to
                // FILE_NOT_FOUND.
                string fileName = System.IO.Path.GetFileNameWithoutExtension(parentPath);
                if (parentPath.EndsWith(".d") && fileName.Equals(RawFileName))
                {
                    reset();
                    newFile = parentPath;
                    return MappingResult.VALID;
                }
            }


            return MappingResult.FILE_NOT_FOUND;
        }

        public override bool isPartialMatched()
        {
            return result == MappingResult.INCOMPATIBLE_RUN;
        }
        public override bool isValidMatched()
        {
            return result == MappingResult.VALID;
        }
        /// <summary>
        /// Records the checkFile outcome on the node. On FILE_NOT_FOUND, TargetFile is left
        /// unchanged, so it keeps any earlier target. okLink_Click ignores that target because the
        /// result is no longer valid or partial.
        /// </summary>
        public override void updateItemMapNode(string file)
        {
            string newFile = string.Empty;
            MappingResult mapResult = checkFile(file, out newFile);
            if (mapResult == MappingResult.VALID)
            {
                Image = OKICON;
                result = MappingResult.VALID;
                TargetFile = newFile;
            }
            else if (mapResult == MappingResult.INCOMPATIBLE_RUN)
            {
                errorToolTip = "File names did not match";
                result = MappingResult.INCOMPATIBLE_RUN;
                Image = WARNINGICON;
                TargetFile = newFile;
            }
            else
            {
                errorToolTip = "Selected file not found!";
                result = MappingResult.FILE_NOT_FOUND;
                Image = ERRORICON;
            }
            ToolTipText = errorToolTip;
            
        }
        public string RawFilePath { get; set; }

    }

    /// <summary>
    /// Dialog listing ItemMapNode rows. Callers add nodes with addItems and read DialogResult after
    /// the form closes.
    /// </summary>
    public class RemapMissingItems : TELVOTROSmartSizeForm
    {
        private LinkLabelTemplate browseFolderLink;
        private LinkLabelTemplate okLink;
        private LinkLabelTemplate cancelLink;
        private Telerik.WinControls.UI.RadTreeView itemList;
        Telerik.WinControls.UI.RadTextBox folderPathTextBox;
        private EnumMassSpecFileTypes fType;
        private IFileCrawler fileCrawler;
        private Telerik.WinControls.UI.RadCheckBox subDirectoryChkBox;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// When the subdirectory checkbox is shown, the tree moves down 24 pixels (from y 37 to 61)
        /// and shrinks by the same height to make room for it.
        /// </summary>
        public RemapMissingItems(EnumMassSpecFileTypes fType, IFileCrawler fileCrawler, string formTitle, Icon myIcon, bool showSubDirectorySearchChkBox = false)
            : base("RemapMissingRuns")
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            this.fileCrawler = fileCrawler;
            itemList.ItemHeight = 34;
            itemList.SelectedNodeChanged += new Telerik.WinControls.UI.RadTreeView.RadTreeViewEventHandler(runList_SelectedNodeChanged);
            this.Icon = myIcon;
            this.Text = formTitle;
            this.fType = fType;
            if (showSubDirectorySearchChkBox)
            {
                subDirectoryChkBox.Visible = true;
                itemList.Location = new System.Drawing.Point(3, 61);
                itemList.Height = 285;
            }

            okLink.Click += new EventHandler(okLink_Click);
            cancelLink.Click += new EventHandler(cancelLink_Click);
            browseFolderLink.LinkClicked += new LinkLabelLinkClickedEventHandler(browseFolderLink_LinkClicked);
            itemList.CreateNodeElement += new Telerik.WinControls.UI.CreateTreeNodeElementEventHandler(itemList_CreateNodeElement);
            itemList.CreateNodeElement += new Telerik.WinControls.UI.CreateTreeNodeElementEventHandler(itemList_CreateNodeElement);
            subDirectoryChkBox.CheckStateChanged += SubDirectoryChkBox_CheckStateChanged;
            itemList.ShowNodeToolTips = true;
        }

        /// <summary>
        /// Toggling the checkbox repeats the folder search on the path already in the text box,
        /// overriding partial matches.
        /// </summary>
        private void SubDirectoryChkBox_CheckStateChanged(object sender, EventArgs e)
        {
            updateAllFiles(folderPathTextBox.Text, true, subDirectoryChkBox.Checked);
        }

        /// <summary>
        /// Gives each tree row a two-line element with a link. Clicking that link opens a file
        /// browser for the row's node.
        /// </summary>
        private void itemList_CreateNodeElement(object sender, Telerik.WinControls.UI.CreateTreeNodeElementEventArgs e)
        {
            DoubleLineLinkTreeNodeElement n = new DoubleLineLinkTreeNodeElement();
            e.NodeElement = n;
            n.LinkClick += new EventHandler(element_LinkClick);
        }
        void element_LinkClick(object sender, EventArgs e)
        {
            // The sender is the clicked row element, and its Data holds the ItemMapNode it
            // renders.
            Telerik.WinControls.UI.TreeNodeElement tn = (Telerik.WinControls.UI.TreeNodeElement)sender;
            if (tn.Data != null && tn.Data is ItemMapNode)
            {
                itemNodeFileBrowse((ItemMapNode)tn.Data);
            }
        }

        void cancelLink_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Partial matches are committed as well as valid ones, so files whose names did not match
        /// are accepted as chosen. Nodes with no target are skipped.
        /// </summary>
        void okLink_Click(object sender, EventArgs e)
        {
            foreach (var node in itemList.Nodes)
            {
                if (node is ItemMapNode)
                {
                    ItemMapNode itemNode = (ItemMapNode)node;

                    if (itemNode.isPartialMatched() || itemNode.isValidMatched())
                    {
                        itemNode.mapItemFile(itemNode.TargetFile);
                    }
                }
            }
            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Keeps the form scrolled to its left edge whenever the selection changes.
        /// </summary>
        void runList_SelectedNodeChanged(object sender, Telerik.WinControls.UI.RadTreeViewEventArgs e)
        {
            this.HorizontalScroll.Value = 0;
        }

        public void addItems(ItemMapNode itemNode)
        {
            itemList.Nodes.Add(itemNode);
        }

        void browseFolderLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string folder = "";
            // The "MAP_RUN" key makes the folder browser reopen at the folder last chosen for
            // remapping.
            if (SmartFileDialog.getFolderBrowserDialog(this, "MAP_RUN", out folder, "", false) == DialogResult.OK)
            {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                folderPathTextBox.Text = folder;
                updateAllFiles(folder, true, subDirectoryChkBox.Checked);

                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Searches for prefix + RawFileName + suffix in directory. Valid nodes are never touched.
        /// Partial nodes are searched again only when allowOverRide is true. If the file search
        /// leaves the node neither valid nor partial, a directory search follows, which covers ".d"
        /// run folders. That second result then replaces the first.
        /// </summary>
        private void updateAllFiles(string directory, bool allowOverRide, bool subdirectoryCrawl, string prefix = "", string suffix = "")
        {
            foreach (var node in itemList.Nodes)
            {
                if (node is ItemMapNode)
                {
                    ItemMapNode itemNode = (ItemMapNode)node;

                    if (!itemNode.isValidMatched())
                    {
                        if (!itemNode.isPartialMatched() || allowOverRide)
                        {
                            string fileName = prefix + itemNode.RawFileName + suffix;
                            itemNode.updateItemMapNode(fileCrawler.findFile(fileName, new List<string> { directory }, fType, subdirectoryCrawl));
                            if (!itemNode.isValidMatched() && !itemNode.isPartialMatched())
                            {
                                itemNode.updateItemMapNode(fileCrawler.findDirectory(fileName, new List<string> { directory }, fType, subdirectoryCrawl));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same selection rules as updateAllFiles, but only the file search is run, with no
        /// directory fallback.
        /// </summary>
        private void updateAllDirectories(string directory, bool allowOverRide, bool subdirectoryCrawl, string prefix = "", string suffix = "")
        {
            foreach (var node in itemList.Nodes)
            {
                if (node is ItemMapNode)
                {
                    ItemMapNode itemNode = (ItemMapNode)node;

                    if (!itemNode.isValidMatched())
                    {
                        if (!itemNode.isPartialMatched() || allowOverRide)
                        {
                            string fileName = prefix + itemNode.RawFileName + suffix;
                            itemNode.updateItemMapNode(fileCrawler.findFile(fileName, new List<string> { directory }, fType, subdirectoryCrawl));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The "MAP_RUN" key keeps the last folder used. The dialog is disposed whether or not the
        /// user confirms.
        /// </summary>
        internal void itemNodeFileBrowse(ItemMapNode mapNode)
        {
            OpenFileDialog f = SmartFileDialog.getOpenFileDialog("MAP_RUN");
            f.Filter = "All Supported Files (*.htrms, *.raw, *.wiff, *.baf, *.bgms)|*.htrms;*.raw;*.wiff;*.baf;*.bgms|Fensatix HRM File (*.htrms)|*.htrms|Thermo Raw File (*.raw)|*.raw|ABSciex wiff File (*.wiff)|*.wiff|Bruker BAF file (*.baf)|*.baf|Fensatix BGMS file (*.bgms)|*.bgms|All files (*.*)|*.*";
            f.Multiselect = false;

            if (f.ShowDialog() == DialogResult.OK)
            {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                mapNode.updateItemMapNode(f.FileName);
                this.Cursor = System.Windows.Forms.Cursors.Default;
                doUserMatchedFile(mapNode);
            }
            f.Dispose();
        }

        /// <summary>
        /// After a manual pick, searches the picked file's folder for the other nodes, without
        /// subdirectories and without overriding partial matches, using the picked name's pattern.
        /// For example, picking "A_S01_rep.raw" for S01 makes node S02 look for "A_S02_rep". The
        /// picked node is skipped there because it is already valid or partial.
        /// </summary>
        private void doUserMatchedFile(ItemMapNode mapNode)
        {
            ItemMapNode itemNode = mapNode;
            if (itemNode != null && itemNode.TargetFile != null)
            {
                string prefix = itemNode.Prefix == null ? "" : itemNode.Prefix;
                string suffix = itemNode.Suffix == null ? "" : itemNode.Suffix;
                updateAllFiles(System.IO.Path.GetDirectoryName(itemNode.TargetFile), false, false, prefix, suffix);
            }
        }

        #region Designer Generated Code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.itemList = new Telerik.WinControls.UI.RadTreeView();
            this.folderPathTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.subDirectoryChkBox = new Telerik.WinControls.UI.RadCheckBox();
            this.cancelLink = new GuiTemplates.LinkLabelTemplate();
            this.okLink = new GuiTemplates.LinkLabelTemplate();
            this.browseFolderLink = new GuiTemplates.LinkLabelTemplate();
            ((System.ComponentModel.ISupportInitialize)(this.itemList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.folderPathTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.subDirectoryChkBox)).BeginInit();
            this.SuspendLayout();
            // 
            // itemList
            // 
            this.itemList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.itemList.Location = new System.Drawing.Point(3, 37);
            this.itemList.Name = "itemList";
            this.itemList.Size = new System.Drawing.Size(400, 309);
            this.itemList.SpacingBetweenNodes = -1;
            this.itemList.TabIndex = 0;
            this.itemList.Text = "radListControl1";
            // 
            // folderPathTextBox
            // 
            this.folderPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.folderPathTextBox.Location = new System.Drawing.Point(3, 12);
            this.folderPathTextBox.Name = "folderPathTextBox";
            this.folderPathTextBox.NullText = "Match from Directory";
            this.folderPathTextBox.ReadOnly = true;
            this.folderPathTextBox.Size = new System.Drawing.Size(343, 20);
            this.folderPathTextBox.TabIndex = 1;
            // 
            // subDirectoryChkBox
            // 
            this.subDirectoryChkBox.Location = new System.Drawing.Point(3, 38);
            this.subDirectoryChkBox.Name = "subDirectoryChkBox";
            this.subDirectoryChkBox.Size = new System.Drawing.Size(130, 18);
            this.subDirectoryChkBox.TabIndex = 5;
            this.subDirectoryChkBox.Text = "search sub-directories";
            this.subDirectoryChkBox.Visible = false;
            // 
            // cancelLink
            // 
            this.cancelLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(41)))), ((int)(((byte)(42)))));
            this.cancelLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cancelLink.AutoSize = true;
            this.cancelLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(152)))), ((int)(((byte)(212)))));
            this.cancelLink.Location = new System.Drawing.Point(0, 349);
            this.cancelLink.Name = "cancelLink";
            this.cancelLink.Size = new System.Drawing.Size(40, 13);
            this.cancelLink.TabIndex = 4;
            this.cancelLink.TabStop = true;
            this.cancelLink.Text = "Cancel";
            // 
            // okLink
            // 
            this.okLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(41)))), ((int)(((byte)(42)))));
            this.okLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okLink.AutoSize = true;
            this.okLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(152)))), ((int)(((byte)(212)))));
            this.okLink.Location = new System.Drawing.Point(381, 349);
            this.okLink.Name = "okLink";
            this.okLink.Size = new System.Drawing.Size(22, 13);
            this.okLink.TabIndex = 3;
            this.okLink.TabStop = true;
            this.okLink.Text = "OK";
            // 
            // browseFolderLink
            // 
            this.browseFolderLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(41)))), ((int)(((byte)(42)))));
            this.browseFolderLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseFolderLink.AutoSize = true;
            this.browseFolderLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(152)))), ((int)(((byte)(212)))));
            this.browseFolderLink.Location = new System.Drawing.Point(352, 19);
            this.browseFolderLink.Name = "browseFolderLink";
            this.browseFolderLink.Size = new System.Drawing.Size(51, 13);
            this.browseFolderLink.TabIndex = 2;
            this.browseFolderLink.TabStop = true;
            this.browseFolderLink.Text = "Browse...";
            // 
            // RemapMissingItems
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(406, 371);
            this.Controls.Add(this.subDirectoryChkBox);
            this.Controls.Add(this.cancelLink);
            this.Controls.Add(this.okLink);
            this.Controls.Add(this.browseFolderLink);
            this.Controls.Add(this.folderPathTextBox);
            this.Controls.Add(this.itemList);
            this.Name = "RemapMissingItems";
            ((System.ComponentModel.ISupportInitialize)(this.itemList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.folderPathTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.subDirectoryChkBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
