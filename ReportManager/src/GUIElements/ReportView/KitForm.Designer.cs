namespace ReportManager.GUIElements.ReportView
{
    partial class KitForm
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
            this.radPanel1 = new Telerik.WinControls.UI.RadPanel();
            this.assayCollectionTypeDropDownList = new Telerik.WinControls.UI.RadDropDownList();
            this.radLabel1 = new Telerik.WinControls.UI.RadLabel();
            this.saveLink = new GuiTemplates.LinkLabelTemplate();
            this.displayNameTextBox = new Telerik.WinControls.UI.RadTextBox();
            this.kitNameLabel = new Telerik.WinControls.UI.RadLabel();
            this.kitEditableLabel = new Telerik.WinControls.UI.RadLabel();
            this.editableCheckBox = new Telerik.WinControls.UI.RadCheckBox();
            this.kitTypeLabel = new Telerik.WinControls.UI.RadLabel();
            this.methodTypeDropDownList = new Telerik.WinControls.UI.RadDropDownList();
            ((System.ComponentModel.ISupportInitialize)(this.radPanel1)).BeginInit();
            this.radPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.assayCollectionTypeDropDownList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.displayNameTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.kitNameLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.kitEditableLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.editableCheckBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.kitTypeLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.methodTypeDropDownList)).BeginInit();
            this.SuspendLayout();
            // 
            // radPanel1
            // 
            this.radPanel1.Controls.Add(this.assayCollectionTypeDropDownList);
            this.radPanel1.Controls.Add(this.radLabel1);
            this.radPanel1.Controls.Add(this.saveLink);
            this.radPanel1.Controls.Add(this.displayNameTextBox);
            this.radPanel1.Controls.Add(this.kitNameLabel);
            this.radPanel1.Controls.Add(this.kitEditableLabel);
            this.radPanel1.Controls.Add(this.editableCheckBox);
            this.radPanel1.Controls.Add(this.kitTypeLabel);
            this.radPanel1.Controls.Add(this.methodTypeDropDownList);
            this.radPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radPanel1.Location = new System.Drawing.Point(2, 2);
            this.radPanel1.Name = "radPanel1";
            this.radPanel1.Padding = new System.Windows.Forms.Padding(1);
            this.radPanel1.Size = new System.Drawing.Size(200, 185);
            this.radPanel1.TabIndex = 0;
            // 
            // assayCollectionTypeDropDownList
            // 
            this.assayCollectionTypeDropDownList.AllowShowFocusCues = false;
            this.assayCollectionTypeDropDownList.AutoCompleteDisplayMember = null;
            this.assayCollectionTypeDropDownList.AutoCompleteValueMember = null;
            this.assayCollectionTypeDropDownList.Location = new System.Drawing.Point(89, 88);
            this.assayCollectionTypeDropDownList.Name = "assayCollectionTypeDropDownList";
            this.assayCollectionTypeDropDownList.Size = new System.Drawing.Size(95, 20);
            this.assayCollectionTypeDropDownList.TabIndex = 6;
            // 
            // radLabel1
            // 
            this.radLabel1.Location = new System.Drawing.Point(13, 88);
            this.radLabel1.Name = "radLabel1";
            this.radLabel1.Size = new System.Drawing.Size(61, 18);
            this.radLabel1.TabIndex = 5;
            this.radLabel1.Text = "Assay Type";
            // 
            // saveLink
            // 
            this.saveLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(41)))), ((int)(((byte)(42)))));
            this.saveLink.AutoSize = true;
            this.saveLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(152)))), ((int)(((byte)(212)))));
            this.saveLink.Location = new System.Drawing.Point(14, 162);
            this.saveLink.Name = "saveLink";
            this.saveLink.Size = new System.Drawing.Size(30, 13);
            this.saveLink.TabIndex = 4;
            this.saveLink.TabStop = true;
            this.saveLink.Text = "Save";
            // 
            // displayNameTextBox
            // 
            this.displayNameTextBox.Location = new System.Drawing.Point(89, 14);
            this.displayNameTextBox.Name = "displayNameTextBox";
            this.displayNameTextBox.Size = new System.Drawing.Size(95, 20);
            this.displayNameTextBox.TabIndex = 0;
            // 
            // kitNameLabel
            // 
            this.kitNameLabel.Location = new System.Drawing.Point(13, 16);
            this.kitNameLabel.Name = "kitNameLabel";
            this.kitNameLabel.Size = new System.Drawing.Size(36, 18);
            this.kitNameLabel.TabIndex = 2;
            this.kitNameLabel.Text = "Name";
            // 
            // kitEditableLabel
            // 
            this.kitEditableLabel.Location = new System.Drawing.Point(13, 129);
            this.kitEditableLabel.Name = "kitEditableLabel";
            this.kitEditableLabel.Size = new System.Drawing.Size(46, 18);
            this.kitEditableLabel.TabIndex = 2;
            this.kitEditableLabel.Text = "Editable";
            // 
            // editableCheckBox
            // 
            this.editableCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.editableCheckBox.Location = new System.Drawing.Point(92, 129);
            this.editableCheckBox.Name = "editableCheckBox";
            this.editableCheckBox.Size = new System.Drawing.Size(15, 15);
            this.editableCheckBox.TabIndex = 2;
            this.editableCheckBox.ToggleState = Telerik.WinControls.Enumerations.ToggleState.On;
            // 
            // kitTypeLabel
            // 
            this.kitTypeLabel.Location = new System.Drawing.Point(12, 51);
            this.kitTypeLabel.Name = "kitTypeLabel";
            this.kitTypeLabel.Size = new System.Drawing.Size(71, 18);
            this.kitTypeLabel.TabIndex = 1;
            this.kitTypeLabel.Text = "Method type";
            // 
            // methodTypeDropDownList
            // 
            this.methodTypeDropDownList.AllowShowFocusCues = false;
            this.methodTypeDropDownList.AutoCompleteDisplayMember = null;
            this.methodTypeDropDownList.AutoCompleteValueMember = null;
            this.methodTypeDropDownList.Location = new System.Drawing.Point(89, 51);
            this.methodTypeDropDownList.Name = "methodTypeDropDownList";
            this.methodTypeDropDownList.Size = new System.Drawing.Size(95, 20);
            this.methodTypeDropDownList.TabIndex = 1;
            // 
            // KitForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(204, 189);
            this.Controls.Add(this.radPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "KitForm";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.Text = "Kit Attributes";
            ((System.ComponentModel.ISupportInitialize)(this.radPanel1)).EndInit();
            this.radPanel1.ResumeLayout(false);
            this.radPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.assayCollectionTypeDropDownList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.displayNameTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.kitNameLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.kitEditableLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.editableCheckBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.kitTypeLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.methodTypeDropDownList)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Telerik.WinControls.UI.RadPanel radPanel1;
        private Telerik.WinControls.UI.RadTextBox displayNameTextBox;
        private Telerik.WinControls.UI.RadLabel kitNameLabel;
        private Telerik.WinControls.UI.RadLabel kitEditableLabel;
        private Telerik.WinControls.UI.RadCheckBox editableCheckBox;
        private Telerik.WinControls.UI.RadLabel kitTypeLabel;
        private Telerik.WinControls.UI.RadDropDownList methodTypeDropDownList;
        private GuiTemplates.LinkLabelTemplate saveLink;
        private Telerik.WinControls.UI.RadDropDownList assayCollectionTypeDropDownList;
        private Telerik.WinControls.UI.RadLabel radLabel1;
    }
}
