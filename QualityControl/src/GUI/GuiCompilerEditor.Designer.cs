namespace QualityControl.GUI
{
    partial class GuiCompilerEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.qcPeptidesGroup = new GuiTemplates.GroupBoxTemplate();
            this.peptidesGridView = new GuiTemplates.GridViewTemplate();
            this.peptidesSearchBox = new Telerik.WinControls.UI.RadTextBox();
            this.qcVariablesGroup = new GuiTemplates.GroupBoxTemplate();
            this.qcVariablesTree = new Telerik.WinControls.UI.RadTreeView();
            this.qcVariablesTreeSearchBox = new Telerik.WinControls.UI.RadTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.qcPeptidesGroup)).BeginInit();
            this.qcPeptidesGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peptidesGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peptidesGridView.MasterTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peptidesSearchBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.qcVariablesGroup)).BeginInit();
            this.qcVariablesGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.qcVariablesTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.qcVariablesTreeSearchBox)).BeginInit();
            this.SuspendLayout();
            // 
            // qcPeptidesGroup
            // 
            this.qcPeptidesGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.qcPeptidesGroup.BackColor = System.Drawing.Color.White;
            this.qcPeptidesGroup.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            this.qcPeptidesGroup.Controls.Add(this.peptidesGridView);
            this.qcPeptidesGroup.Controls.Add(this.peptidesSearchBox);
            this.qcPeptidesGroup.HeaderImage = null;
            this.qcPeptidesGroup.Location = new System.Drawing.Point(3, 3);
            this.qcPeptidesGroup.Name = "qcPeptidesGroup";
            this.qcPeptidesGroup.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.qcPeptidesGroup.Size = new System.Drawing.Size(326, 575);
            this.qcPeptidesGroup.TabIndex = 0;
            this.qcPeptidesGroup.Title = "QC Peptides";
            // 
            // peptidesGridView
            // 
            this.peptidesGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.peptidesGridView.Location = new System.Drawing.Point(1, 26);
            // 
            // 
            // 
            this.peptidesGridView.MasterTemplate.AllowAddNewRow = false;
            this.peptidesGridView.MasterTemplate.AllowColumnHeaderContextMenu = false;
            this.peptidesGridView.MasterTemplate.AllowColumnReorder = false;
            this.peptidesGridView.MasterTemplate.AllowDeleteRow = false;
            this.peptidesGridView.MasterTemplate.AllowEditRow = false;
            this.peptidesGridView.MasterTemplate.EnableGrouping = false;
            this.peptidesGridView.MasterTemplate.EnableSorting = false;
            this.peptidesGridView.MasterTemplate.SelectionMode = Telerik.WinControls.UI.GridViewSelectionMode.FullRowSelect;
            this.peptidesGridView.Name = "peptidesGridView";
            this.peptidesGridView.ReadOnly = true;
            this.peptidesGridView.Size = new System.Drawing.Size(324, 530);
            this.peptidesGridView.TabIndex = 3;
            this.peptidesGridView.Text = "gridViewTemplate1";
            // 
            // peptidesSearchBox
            // 
            this.peptidesSearchBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.peptidesSearchBox.Location = new System.Drawing.Point(1, 556);
            this.peptidesSearchBox.Name = "peptidesSearchBox";
            this.peptidesSearchBox.NullText = "Search...";
            this.peptidesSearchBox.Size = new System.Drawing.Size(324, 18);
            this.peptidesSearchBox.TabIndex = 2;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.peptidesSearchBox.GetChildAt(0).GetChildAt(2))).Width = 0F;
            // 
            // qcVariablesGroup
            // 
            this.qcVariablesGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.qcVariablesGroup.BackColor = System.Drawing.Color.White;
            this.qcVariablesGroup.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            this.qcVariablesGroup.Controls.Add(this.qcVariablesTree);
            this.qcVariablesGroup.Controls.Add(this.qcVariablesTreeSearchBox);
            this.qcVariablesGroup.HeaderImage = null;
            this.qcVariablesGroup.Location = new System.Drawing.Point(335, 3);
            this.qcVariablesGroup.Name = "qcVariablesGroup";
            this.qcVariablesGroup.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.qcVariablesGroup.Size = new System.Drawing.Size(342, 575);
            this.qcVariablesGroup.TabIndex = 1;
            this.qcVariablesGroup.Title = "Plot Selection";
            // 
            // qcVariablesTree
            // 
            this.qcVariablesTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.qcVariablesTree.Location = new System.Drawing.Point(1, 26);
            this.qcVariablesTree.Name = "qcVariablesTree";
            this.qcVariablesTree.Size = new System.Drawing.Size(340, 530);
            this.qcVariablesTree.SpacingBetweenNodes = -1;
            this.qcVariablesTree.TabIndex = 1;
            this.qcVariablesTree.Text = "radTreeView1";
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.qcVariablesTree.GetChildAt(0))).NodeSpacing = -1;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.qcVariablesTree.GetChildAt(0))).BorderBoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.qcVariablesTree.GetChildAt(0))).BorderLeftWidth = 0F;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.qcVariablesTree.GetChildAt(0))).BorderTopWidth = 0F;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.qcVariablesTree.GetChildAt(0))).BorderRightWidth = 0F;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.qcVariablesTree.GetChildAt(0))).BorderBottomWidth = 1F;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.qcVariablesTree.GetChildAt(0))).BorderBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(219)))), ((int)(((byte)(223)))), ((int)(((byte)(230)))));
            // 
            // qcVariablesTreeSearchBox
            // 
            this.qcVariablesTreeSearchBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.qcVariablesTreeSearchBox.Location = new System.Drawing.Point(1, 556);
            this.qcVariablesTreeSearchBox.Name = "qcVariablesTreeSearchBox";
            this.qcVariablesTreeSearchBox.NullText = "Search...";
            this.qcVariablesTreeSearchBox.Size = new System.Drawing.Size(340, 18);
            this.qcVariablesTreeSearchBox.TabIndex = 2;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.qcVariablesTreeSearchBox.GetChildAt(0).GetChildAt(2))).Width = 0F;
            // 
            // GuiCompilerEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.qcVariablesGroup);
            this.Controls.Add(this.qcPeptidesGroup);
            this.Name = "GuiCompilerEditor";
            this.Size = new System.Drawing.Size(680, 581);
            ((System.ComponentModel.ISupportInitialize)(this.qcPeptidesGroup)).EndInit();
            this.qcPeptidesGroup.ResumeLayout(false);
            this.qcPeptidesGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peptidesGridView.MasterTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peptidesGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peptidesSearchBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.qcVariablesGroup)).EndInit();
            this.qcVariablesGroup.ResumeLayout(false);
            this.qcVariablesGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.qcVariablesTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.qcVariablesTreeSearchBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private GuiTemplates.GroupBoxTemplate qcPeptidesGroup;
        private GuiTemplates.GroupBoxTemplate qcVariablesGroup;
        private Telerik.WinControls.UI.RadTreeView qcVariablesTree;
        private Telerik.WinControls.UI.RadTextBox qcVariablesTreeSearchBox;
        private Telerik.WinControls.UI.RadTextBox peptidesSearchBox;
        private GuiTemplates.GridViewTemplate peptidesGridView;
    }
}
