namespace KitFileManagerFileSystemTree
{
    partial class SetKitVersionFrom
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.versionDropDownList = new Telerik.WinControls.UI.RadDropDownList();
            this.setVersionLink = new GuiTemplates.LinkLabelTemplate();
            ((System.ComponentModel.ISupportInitialize)(this.versionDropDownList)).BeginInit();
            this.SuspendLayout();
            // 
            // versionDropDownList
            // 
            this.versionDropDownList.Location = new System.Drawing.Point(12, 12);
            this.versionDropDownList.Name = "radDropDownList1";
            this.versionDropDownList.Size = new System.Drawing.Size(275, 20);
            this.versionDropDownList.TabIndex = 0;
            this.versionDropDownList.Text = "radDropDownList1";
            // 
            // setVersionLink
            // 
            this.setVersionLink.ActiveLinkColor = System.Drawing.Color.FromArgb(194, 41, 42);
            this.setVersionLink.AutoSize = true;
            this.setVersionLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.setVersionLink.Enabled = false;
            this.setVersionLink.LinkColor = System.Drawing.Color.FromArgb(43, 152, 212);
            this.setVersionLink.Location = new System.Drawing.Point(181, 44);
            this.setVersionLink.Name = "linkLabelTemplate1";
            this.setVersionLink.Size = new System.Drawing.Size(106, 13);
            this.setVersionLink.TabIndex = 1;
            this.setVersionLink.TabStop = true;
            this.setVersionLink.Text = "Set Selected Version";
            // 
            // SetKitVersionFrom
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(299, 66);
            this.Controls.Add(this.setVersionLink);
            this.Controls.Add(this.versionDropDownList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetKitVersionFrom";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Version";
            ((System.ComponentModel.ISupportInitialize)(this.versionDropDownList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Telerik.WinControls.UI.RadDropDownList versionDropDownList;
        private GuiTemplates.LinkLabelTemplate setVersionLink;
    }
}
