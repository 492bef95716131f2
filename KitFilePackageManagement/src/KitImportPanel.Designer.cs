namespace KitFilePackageManagement
{
    partial class KitImportPanel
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Telerik.WinControls.UI.RadListDataItem radListDataItem1 = new Telerik.WinControls.UI.RadListDataItem();
            Telerik.WinControls.UI.RadListDataItem radListDataItem2 = new Telerik.WinControls.UI.RadListDataItem();
            Telerik.WinControls.UI.RadListDataItem radListDataItem3 = new Telerik.WinControls.UI.RadListDataItem();
            this.mainSplit = new GuiTemplates.SplitContainerTemplate();
            this.panelPropertiesSplit = new Telerik.WinControls.UI.SplitPanel();
            this.customAttributesPanel = new Telerik.WinControls.UI.RadPanel();
            this.mainAttributesPanel = new Telerik.WinControls.UI.RadPanel();
            this.idTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.iconBrowseLink = new GuiTemplates.LinkLabelTemplate();
            this.sepLabel = new Telerik.WinControls.UI.RadLabel();
            this.iconLabel = new Telerik.WinControls.UI.RadLabel();
            this.separatorCombo = new Telerik.WinControls.UI.RadDropDownList();
            this.nameTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.typeLabel = new Telerik.WinControls.UI.RadLabel();
            this.nameLabel = new Telerik.WinControls.UI.RadLabel();
            this.typeCombo = new Telerik.WinControls.UI.RadDropDownList();
            this.idLabel = new Telerik.WinControls.UI.RadLabel();
            this.dataGridSplit = new Telerik.WinControls.UI.SplitPanel();
            ((System.ComponentModel.ISupportInitialize)(this.mainSplit)).BeginInit();
            this.mainSplit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelPropertiesSplit)).BeginInit();
            this.panelPropertiesSplit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.customAttributesPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainAttributesPanel)).BeginInit();
            this.mainAttributesPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.idTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sepLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.separatorCombo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.typeLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.typeCombo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.idLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridSplit)).BeginInit();
            this.SuspendLayout();
            // 
            // mainSplit
            // 
            this.mainSplit.BackColor = System.Drawing.Color.White;
            this.mainSplit.Controls.Add(this.panelPropertiesSplit);
            this.mainSplit.Controls.Add(this.dataGridSplit);
            this.mainSplit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainSplit.Location = new System.Drawing.Point(0, 0);
            this.mainSplit.Name = "mainSplit";
            // 
            // 
            // 
            this.mainSplit.RootElement.MinSize = new System.Drawing.Size(0, 0);
            this.mainSplit.Size = new System.Drawing.Size(505, 319);
            this.mainSplit.SplitterWidth = 3;
            this.mainSplit.TabIndex = 0;
            this.mainSplit.TabStop = false;
            // 
            // panelPropertiesSplit
            // 
            this.panelPropertiesSplit.BackColor = System.Drawing.Color.White;
            this.panelPropertiesSplit.Controls.Add(this.customAttributesPanel);
            this.panelPropertiesSplit.Controls.Add(this.mainAttributesPanel);
            this.panelPropertiesSplit.Location = new System.Drawing.Point(0, 0);
            this.panelPropertiesSplit.Name = "panelPropertiesSplit";
            // 
            // 
            // 
            this.panelPropertiesSplit.RootElement.MinSize = new System.Drawing.Size(0, 0);
            this.panelPropertiesSplit.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
            this.panelPropertiesSplit.Size = new System.Drawing.Size(188, 319);
            this.panelPropertiesSplit.SizeInfo.AbsoluteSize = new System.Drawing.Size(200, 500);
            this.panelPropertiesSplit.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Absolute;
            this.panelPropertiesSplit.TabIndex = 0;
            this.panelPropertiesSplit.TabStop = false;
            // 
            // customAttributesPanel
            // 
            this.customAttributesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.customAttributesPanel.Location = new System.Drawing.Point(0, 168);
            this.customAttributesPanel.Name = "customAttributesPanel";
            this.customAttributesPanel.Size = new System.Drawing.Size(187, 151);
            this.customAttributesPanel.TabIndex = 10;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.customAttributesPanel.GetChildAt(0).GetChildAt(1))).Width = 0F;
            // 
            // mainAttributesPanel
            // 
            this.mainAttributesPanel.Controls.Add(this.idTextBox);
            this.mainAttributesPanel.Controls.Add(this.iconBrowseLink);
            this.mainAttributesPanel.Controls.Add(this.sepLabel);
            this.mainAttributesPanel.Controls.Add(this.iconLabel);
            this.mainAttributesPanel.Controls.Add(this.separatorCombo);
            this.mainAttributesPanel.Controls.Add(this.nameTextBox);
            this.mainAttributesPanel.Controls.Add(this.typeLabel);
            this.mainAttributesPanel.Controls.Add(this.nameLabel);
            this.mainAttributesPanel.Controls.Add(this.typeCombo);
            this.mainAttributesPanel.Controls.Add(this.idLabel);
            this.mainAttributesPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.mainAttributesPanel.Location = new System.Drawing.Point(0, 0);
            this.mainAttributesPanel.Name = "mainAttributesPanel";
            this.mainAttributesPanel.Size = new System.Drawing.Size(187, 168);
            this.mainAttributesPanel.TabIndex = 9;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.mainAttributesPanel.GetChildAt(0).GetChildAt(1))).Width = 0F;
            // 
            // idTextBox
            // 
            this.idTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.idTextBox.Location = new System.Drawing.Point(68, 75);
            this.idTextBox.Name = "idTextBox";
            this.idTextBox.Size = new System.Drawing.Size(120, 20);
            this.idTextBox.TabIndex = 4;
            // 
            // iconBrowseLink
            // 
            this.iconBrowseLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(41)))), ((int)(((byte)(42)))));
            this.iconBrowseLink.AutoSize = true;
            this.iconBrowseLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(152)))), ((int)(((byte)(212)))));
            this.iconBrowseLink.Location = new System.Drawing.Point(65, 146);
            this.iconBrowseLink.Name = "iconBrowseLink";
            this.iconBrowseLink.Size = new System.Drawing.Size(113, 13);
            this.iconBrowseLink.TabIndex = 8;
            this.iconBrowseLink.TabStop = true;
            this.iconBrowseLink.Text = "Select Custom Icon...";
            // 
            // sepLabel
            // 
            this.sepLabel.Location = new System.Drawing.Point(7, 9);
            this.sepLabel.Name = "sepLabel";
            this.sepLabel.Size = new System.Drawing.Size(55, 18);
            this.sepLabel.TabIndex = 0;
            this.sepLabel.Text = "Separator";
            // 
            // iconLabel
            // 
            this.iconLabel.Location = new System.Drawing.Point(39, 146);
            this.iconLabel.Name = "iconLabel";
            this.iconLabel.Size = new System.Drawing.Size(2, 2);
            this.iconLabel.TabIndex = 7;
            // 
            // separatorCombo
            // 
            this.separatorCombo.AllowShowFocusCues = false;
            this.separatorCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.separatorCombo.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            radListDataItem1.Text = "\\t";
            radListDataItem1.TextWrap = true;
            radListDataItem2.Text = ",";
            radListDataItem2.TextWrap = true;
            radListDataItem3.Text = ";";
            radListDataItem3.TextWrap = true;
            this.separatorCombo.Items.Add(radListDataItem1);
            this.separatorCombo.Items.Add(radListDataItem2);
            this.separatorCombo.Items.Add(radListDataItem3);
            this.separatorCombo.Location = new System.Drawing.Point(68, 8);
            this.separatorCombo.Name = "separatorCombo";
            this.separatorCombo.Size = new System.Drawing.Size(120, 20);
            this.separatorCombo.TabIndex = 1;
            // 
            // nameTextBox
            // 
            this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextBox.Location = new System.Drawing.Point(68, 109);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(120, 20);
            this.nameTextBox.TabIndex = 6;
            // 
            // typeLabel
            // 
            this.typeLabel.Location = new System.Drawing.Point(7, 43);
            this.typeLabel.Name = "typeLabel";
            this.typeLabel.Size = new System.Drawing.Size(30, 18);
            this.typeLabel.TabIndex = 2;
            this.typeLabel.Text = "Type";
            // 
            // nameLabel
            // 
            this.nameLabel.Location = new System.Drawing.Point(7, 111);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(36, 18);
            this.nameLabel.TabIndex = 5;
            this.nameLabel.Text = "Name";
            // 
            // typeCombo
            // 
            this.typeCombo.AllowShowFocusCues = false;
            this.typeCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.typeCombo.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            this.typeCombo.Location = new System.Drawing.Point(68, 42);
            this.typeCombo.Name = "typeCombo";
            this.typeCombo.Size = new System.Drawing.Size(120, 20);
            this.typeCombo.TabIndex = 3;
            // 
            // idLabel
            // 
            this.idLabel.Location = new System.Drawing.Point(7, 77);
            this.idLabel.Name = "idLabel";
            this.idLabel.Size = new System.Drawing.Size(17, 18);
            this.idLabel.TabIndex = 3;
            this.idLabel.Text = "ID";
            // 
            // dataGridSplit
            // 
            this.dataGridSplit.BackColor = System.Drawing.Color.White;
            this.dataGridSplit.Location = new System.Drawing.Point(191, 0);
            this.dataGridSplit.Name = "dataGridSplit";
            // 
            // 
            // 
            this.dataGridSplit.RootElement.MinSize = new System.Drawing.Size(0, 0);
            this.dataGridSplit.Padding = new System.Windows.Forms.Padding(1, 0, 0, 0);
            this.dataGridSplit.Size = new System.Drawing.Size(314, 319);
            this.dataGridSplit.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0.125498F, 0F);
            this.dataGridSplit.SizeInfo.SplitterCorrection = new System.Drawing.Size(104, 0);
            this.dataGridSplit.TabIndex = 1;
            this.dataGridSplit.TabStop = false;
            // 
            // KitImportPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.mainSplit);
            this.Name = "KitImportPanel";
            this.Size = new System.Drawing.Size(505, 319);
            ((System.ComponentModel.ISupportInitialize)(this.mainSplit)).EndInit();
            this.mainSplit.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelPropertiesSplit)).EndInit();
            this.panelPropertiesSplit.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.customAttributesPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainAttributesPanel)).EndInit();
            this.mainAttributesPanel.ResumeLayout(false);
            this.mainAttributesPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.idTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sepLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.separatorCombo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.typeLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.typeCombo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.idLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridSplit)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private GuiTemplates.SplitContainerTemplate mainSplit;
        private Telerik.WinControls.UI.SplitPanel panelPropertiesSplit;
        private Telerik.WinControls.UI.RadTextBox nameTextBox;
        private Telerik.WinControls.UI.RadLabel nameLabel;
        private Telerik.WinControls.UI.RadTextBox idTextBox;
        private Telerik.WinControls.UI.RadLabel idLabel;
        private Telerik.WinControls.UI.RadDropDownList typeCombo;
        private Telerik.WinControls.UI.RadLabel typeLabel;
        private Telerik.WinControls.UI.RadDropDownList separatorCombo;
        private Telerik.WinControls.UI.RadLabel sepLabel;
        private Telerik.WinControls.UI.SplitPanel dataGridSplit;
        private Telerik.WinControls.UI.RadPanel customAttributesPanel;
        private Telerik.WinControls.UI.RadPanel mainAttributesPanel;
        private GuiTemplates.LinkLabelTemplate iconBrowseLink;
        private Telerik.WinControls.UI.RadLabel iconLabel;
    }
}
