namespace ModificationDesigner
{
    partial class AssignModificationsPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.borderlessPanel1 = new GuiTemplates.BorderlessPanel();
            this.radLabel2 = new Telerik.WinControls.UI.RadLabel();
            this.applyLink = new GuiTemplates.LinkLabelTemplate();
            this.showOnlyUnAssignedModificationsCheckBox = new Telerik.WinControls.UI.RadCheckBox();
            this.splitContainerTemplate1 = new GuiTemplates.SplitContainerTemplate();
            this.splitPanel1 = new Telerik.WinControls.UI.SplitPanel();
            this.synonymList = new GuiTemplates.RadListViewTemplate();
            this.searchTextBoxPanel1 = new Telerik.WinControls.UI.RadPanel();
            this.synonymSearchTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.splitPanel2 = new Telerik.WinControls.UI.SplitPanel();
            this.allModificationsTree = new Telerik.WinControls.UI.RadTreeView();
            this.radPanel3 = new Telerik.WinControls.UI.RadPanel();
            this.modificationSearchTextBox = new Telerik.WinControls.UI.RadTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.borderlessPanel1)).BeginInit();
            this.borderlessPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.showOnlyUnAssignedModificationsCheckBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTemplate1)).BeginInit();
            this.splitContainerTemplate1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel1)).BeginInit();
            this.splitPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.synonymList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchTextBoxPanel1)).BeginInit();
            this.searchTextBoxPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.synonymSearchTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel2)).BeginInit();
            this.splitPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.allModificationsTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radPanel3)).BeginInit();
            this.radPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.modificationSearchTextBox)).BeginInit();
            this.SuspendLayout();
            // 
            // borderlessPanel1
            // 
            this.borderlessPanel1.BackColor = System.Drawing.Color.White;
            this.borderlessPanel1.Controls.Add(this.radLabel2);
            this.borderlessPanel1.Controls.Add(this.applyLink);
            this.borderlessPanel1.Controls.Add(this.showOnlyUnAssignedModificationsCheckBox);
            this.borderlessPanel1.Controls.Add(this.splitContainerTemplate1);
            this.borderlessPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.borderlessPanel1.Location = new System.Drawing.Point(0, 0);
            this.borderlessPanel1.Name = "borderlessPanel1";
            this.borderlessPanel1.Size = new System.Drawing.Size(574, 474);
            this.borderlessPanel1.TabIndex = 0;
            // 
            // radLabel2
            // 
            this.radLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radLabel2.AutoSize = false;
            this.radLabel2.Location = new System.Drawing.Point(10, 12);
            this.radLabel2.Name = "radLabel2";
            this.radLabel2.Size = new System.Drawing.Size(555, 33);
            this.radLabel2.TabIndex = 5;
            this.radLabel2.Text = "Assign modifications by dragging  or double-clicking them onto the " +
    "highlighted synonym. Press delete to remove an assigned modification.";
            // 
            // applyLink
            // 
            this.applyLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(41)))), ((int)(((byte)(42)))));
            this.applyLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.applyLink.AutoSize = true;
            this.applyLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.applyLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(152)))), ((int)(((byte)(212)))));
            this.applyLink.Location = new System.Drawing.Point(532, 452);
            this.applyLink.Name = "applyLink";
            this.applyLink.Size = new System.Drawing.Size(33, 13);
            this.applyLink.TabIndex = 1;
            this.applyLink.TabStop = true;
            this.applyLink.Text = "Apply";
            // 
            // showOnlyUnAssignedModificationsCheckBox
            // 
            this.showOnlyUnAssignedModificationsCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.showOnlyUnAssignedModificationsCheckBox.Location = new System.Drawing.Point(9, 451);
            this.showOnlyUnAssignedModificationsCheckBox.Name = "showOnlyUnAssignedModificationsCheckBox";
            this.showOnlyUnAssignedModificationsCheckBox.Size = new System.Drawing.Size(202, 18);
            this.showOnlyUnAssignedModificationsCheckBox.TabIndex = 0;
            this.showOnlyUnAssignedModificationsCheckBox.Text = "Show only unassigned modifications";
            // 
            // splitContainerTemplate1
            // 
            this.splitContainerTemplate1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainerTemplate1.Controls.Add(this.splitPanel1);
            this.splitContainerTemplate1.Controls.Add(this.splitPanel2);
            this.splitContainerTemplate1.Location = new System.Drawing.Point(9, 51);
            this.splitContainerTemplate1.Name = "splitContainerTemplate1";
            this.splitContainerTemplate1.SplitterWidth = 3;
            this.splitContainerTemplate1.Size = new System.Drawing.Size(556, 388);
            this.splitContainerTemplate1.TabIndex = 0;
            this.splitContainerTemplate1.TabStop = false;
            this.splitContainerTemplate1.Text = "splitContainerTemplate1";
            // 
            // splitPanel1
            // 
            this.splitPanel1.Controls.Add(this.synonymList);
            this.splitPanel1.Controls.Add(this.searchTextBoxPanel1);
            this.splitPanel1.Location = new System.Drawing.Point(0, 0);
            this.splitPanel1.Name = "splitPanel1";
            // 
            // 
            // 
            this.splitPanel1.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(-0.008083135F, 0F);
            this.splitPanel1.SizeInfo.SplitterCorrection = new System.Drawing.Size(-3, 0);
            this.splitPanel1.Size = new System.Drawing.Size(272, 388);
            this.splitPanel1.TabIndex = 0;
            this.splitPanel1.TabStop = false;
            this.splitPanel1.Text = "splitPanel1";
            // 
            // synonymList
            // 
            this.synonymList.AllowDrop = true;
            this.synonymList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.synonymList.ItemSize = new System.Drawing.Size(207, 40);
            this.synonymList.ItemSpacing = 4;
            this.synonymList.Location = new System.Drawing.Point(0, 0);
            this.synonymList.Name = "synonymList";
            this.synonymList.Padding = new System.Windows.Forms.Padding(2);
            this.synonymList.Size = new System.Drawing.Size(272, 359);
            this.synonymList.TabIndex = 1;
            this.synonymList.Text = "radListViewTemplate1";
            ((Telerik.WinControls.UI.RadListViewElement)(this.synonymList.GetChildAt(0))).BorderBoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            ((Telerik.WinControls.UI.RadListViewElement)(this.synonymList.GetChildAt(0))).BorderLeftWidth = 1F;
            ((Telerik.WinControls.UI.RadListViewElement)(this.synonymList.GetChildAt(0))).BorderTopWidth = 1F;
            ((Telerik.WinControls.UI.RadListViewElement)(this.synonymList.GetChildAt(0))).BorderRightWidth = 1F;
            ((Telerik.WinControls.UI.RadListViewElement)(this.synonymList.GetChildAt(0))).BorderBottomWidth = 0F;
            ((Telerik.WinControls.UI.RadListViewElement)(this.synonymList.GetChildAt(0))).BorderLeftColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.UI.RadListViewElement)(this.synonymList.GetChildAt(0))).BorderTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.UI.RadListViewElement)(this.synonymList.GetChildAt(0))).BorderRightColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.RadElement)(this.synonymList.GetChildAt(0))).Padding = new System.Windows.Forms.Padding(2);
            // 
            // searchTextBoxPanel1
            // 
            this.searchTextBoxPanel1.Controls.Add(this.synonymSearchTextBox);
            this.searchTextBoxPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.searchTextBoxPanel1.Location = new System.Drawing.Point(0, 359);
            this.searchTextBoxPanel1.Name = "searchTextBoxPanel1";
            this.searchTextBoxPanel1.Padding = new System.Windows.Forms.Padding(1);
            this.searchTextBoxPanel1.Size = new System.Drawing.Size(272, 29);
            this.searchTextBoxPanel1.TabIndex = 0;
            this.searchTextBoxPanel1.Text = "radPanel1";
            // 
            // 
            // 
            this.searchTextBoxPanel1.GetChildAt(0).Text = "radPanel1";
            ((Telerik.WinControls.RadElement)(this.searchTextBoxPanel1.GetChildAt(0))).Padding = new System.Windows.Forms.Padding(1);
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.searchTextBoxPanel1.GetChildAt(0).GetChildAt(1))).BoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.searchTextBoxPanel1.GetChildAt(0).GetChildAt(1))).LeftWidth = 1F;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.searchTextBoxPanel1.GetChildAt(0).GetChildAt(1))).RightWidth = 1F;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.searchTextBoxPanel1.GetChildAt(0).GetChildAt(1))).BottomWidth = 1F;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.searchTextBoxPanel1.GetChildAt(0).GetChildAt(1))).LeftColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.searchTextBoxPanel1.GetChildAt(0).GetChildAt(1))).RightColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.searchTextBoxPanel1.GetChildAt(0).GetChildAt(1))).BottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.VisualElement)(this.searchTextBoxPanel1.GetChildAt(0).GetChildAt(1))).SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            // 
            // synonymSearchTextBox
            // 
            this.synonymSearchTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.synonymSearchTextBox.Location = new System.Drawing.Point(1, 1);
            this.synonymSearchTextBox.Name = "synonymSearchTextBox";
            this.synonymSearchTextBox.NullText = "Search...";
            this.synonymSearchTextBox.Size = new System.Drawing.Size(270, 18);
            this.synonymSearchTextBox.TabIndex = 0;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.synonymSearchTextBox.GetChildAt(0).GetChildAt(2))).Width = 0F;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.synonymSearchTextBox.GetChildAt(0).GetChildAt(2))).LeftWidth = 0F;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.synonymSearchTextBox.GetChildAt(0).GetChildAt(2))).TopWidth = 0F;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.synonymSearchTextBox.GetChildAt(0).GetChildAt(2))).RightWidth = 0F;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.synonymSearchTextBox.GetChildAt(0).GetChildAt(2))).BottomWidth = 0F;
            // 
            // splitPanel2
            // 
            this.splitPanel2.Controls.Add(this.allModificationsTree);
            this.splitPanel2.Controls.Add(this.radPanel3);
            this.splitPanel2.Location = new System.Drawing.Point(275, 0);
            this.splitPanel2.Name = "splitPanel2";
            // 
            // 
            // 
            this.splitPanel2.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0.008083165F, 0F);
            this.splitPanel2.SizeInfo.SplitterCorrection = new System.Drawing.Size(3, 0);
            this.splitPanel2.Size = new System.Drawing.Size(281, 388);
            this.splitPanel2.TabIndex = 1;
            this.splitPanel2.TabStop = false;
            this.splitPanel2.Text = "splitPanel2";
            // 
            // allModificationsTree
            // 
            this.allModificationsTree.AllowDragDrop = true;
            this.allModificationsTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.allModificationsTree.Location = new System.Drawing.Point(0, 0);
            this.allModificationsTree.Name = "allModificationsTree";
            this.allModificationsTree.Size = new System.Drawing.Size(281, 359);
            this.allModificationsTree.SpacingBetweenNodes = -1;
            this.allModificationsTree.TabIndex = 1;
            this.allModificationsTree.Text = "radTreeView1";
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.allModificationsTree.GetChildAt(0))).NodeSpacing = -1;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.allModificationsTree.GetChildAt(0))).BorderBoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.allModificationsTree.GetChildAt(0))).BorderBottomWidth = 0F;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.allModificationsTree.GetChildAt(0))).BorderLeftColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.allModificationsTree.GetChildAt(0))).BorderTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.allModificationsTree.GetChildAt(0))).BorderRightColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.allModificationsTree.GetChildAt(0))).BorderBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            // 
            // radPanel3
            // 
            this.radPanel3.Controls.Add(this.modificationSearchTextBox);
            this.radPanel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.radPanel3.Location = new System.Drawing.Point(0, 359);
            this.radPanel3.Name = "radPanel3";
            this.radPanel3.Padding = new System.Windows.Forms.Padding(1);
            this.radPanel3.Size = new System.Drawing.Size(281, 29);
            this.radPanel3.TabIndex = 0;
            this.radPanel3.Text = "radPanel3";
            // 
            // 
            // 
            this.radPanel3.GetChildAt(0).Text = "radPanel3";
            ((Telerik.WinControls.RadElement)(this.radPanel3.GetChildAt(0))).Padding = new System.Windows.Forms.Padding(1);
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.radPanel3.GetChildAt(0).GetChildAt(1))).BoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.radPanel3.GetChildAt(0).GetChildAt(1))).LeftColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.radPanel3.GetChildAt(0).GetChildAt(1))).RightColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.radPanel3.GetChildAt(0).GetChildAt(1))).BottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            ((Telerik.WinControls.VisualElement)(this.radPanel3.GetChildAt(0).GetChildAt(1))).SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            // 
            // modificationSearchTextBox
            // 
            this.modificationSearchTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modificationSearchTextBox.Location = new System.Drawing.Point(1, 1);
            this.modificationSearchTextBox.Name = "modificationSearchTextBox";
            this.modificationSearchTextBox.NullText = "Search...";
            this.modificationSearchTextBox.Size = new System.Drawing.Size(279, 18);
            this.modificationSearchTextBox.TabIndex = 1;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.modificationSearchTextBox.GetChildAt(0).GetChildAt(2))).Width = 0F;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.modificationSearchTextBox.GetChildAt(0).GetChildAt(2))).LeftWidth = 0F;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.modificationSearchTextBox.GetChildAt(0).GetChildAt(2))).TopWidth = 0F;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.modificationSearchTextBox.GetChildAt(0).GetChildAt(2))).RightWidth = 0F;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.modificationSearchTextBox.GetChildAt(0).GetChildAt(2))).BottomWidth = 0F;
            // 
            // AssignModificationsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.borderlessPanel1);
            this.Name = "AssignModificationsPanel";
            this.Size = new System.Drawing.Size(574, 474);
            ((System.ComponentModel.ISupportInitialize)(this.borderlessPanel1)).EndInit();
            this.borderlessPanel1.ResumeLayout(false);
            this.borderlessPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.showOnlyUnAssignedModificationsCheckBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerTemplate1)).EndInit();
            this.splitContainerTemplate1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel1)).EndInit();
            this.splitPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.synonymList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchTextBoxPanel1)).EndInit();
            this.searchTextBoxPanel1.ResumeLayout(false);
            this.searchTextBoxPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.synonymSearchTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel2)).EndInit();
            this.splitPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.allModificationsTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radPanel3)).EndInit();
            this.radPanel3.ResumeLayout(false);
            this.radPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.modificationSearchTextBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private GuiTemplates.BorderlessPanel borderlessPanel1;
        private GuiTemplates.SplitContainerTemplate splitContainerTemplate1;
        private Telerik.WinControls.UI.SplitPanel splitPanel1;
        private Telerik.WinControls.UI.SplitPanel splitPanel2;
        private Telerik.WinControls.UI.RadPanel searchTextBoxPanel1;
        private Telerik.WinControls.UI.RadPanel radPanel3;
        private GuiTemplates.RadListViewTemplate synonymList;
        private Telerik.WinControls.UI.RadTreeView allModificationsTree;
        private Telerik.WinControls.UI.RadTextBox synonymSearchTextBox;
        private Telerik.WinControls.UI.RadTextBox modificationSearchTextBox;
        private GuiTemplates.LinkLabelTemplate applyLink;
        private Telerik.WinControls.UI.RadCheckBox showOnlyUnAssignedModificationsCheckBox;
        private Telerik.WinControls.UI.RadLabel radLabel2;
    }
}
