namespace GuiTemplates
{
    partial class TelvotroErrorMessageBox
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.okayLink = new GuiTemplates.LinkLabelTemplate();
            this.errorLabel = new Telerik.WinControls.UI.RadLabel();
            ((System.ComponentModel.ISupportInitialize)(this.errorLabel)).BeginInit();
            this.SuspendLayout();
            // 
            // okayLink
            // 
            this.okayLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(41)))), ((int)(((byte)(42)))));
            this.okayLink.AutoSize = true;
            this.okayLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(152)))), ((int)(((byte)(212)))));
            this.okayLink.Location = new System.Drawing.Point(145, 65);
            this.okayLink.Name = "okayLink";
            this.okayLink.Size = new System.Drawing.Size(22, 13);
            this.okayLink.TabIndex = 0;
            this.okayLink.TabStop = true;
            this.okayLink.Text = "OK";
            // 
            // errorLabel
            // 
            this.errorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.errorLabel.AutoSize = false;
            this.errorLabel.BackColor = System.Drawing.Color.Transparent;
            this.errorLabel.Location = new System.Drawing.Point(0, 25);
            this.errorLabel.Name = "label1";
            // 
            // 
            // 
            this.errorLabel.RootElement.AccessibleDescription = null;
            this.errorLabel.RootElement.AccessibleName = null;
            this.errorLabel.Size = new System.Drawing.Size(317, 18);
            this.errorLabel.TabIndex = 1;
            this.errorLabel.Text = "hi";
            this.errorLabel.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TelvotroErrorMessageBox
            // 
            this.ClientSize = new System.Drawing.Size(309, 87);
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.okayLink);
            this.Name = "TelvotroErrorMessageBox";
            this.RootElement.ApplyShapeToControl = true;
            ((System.ComponentModel.ISupportInitialize)(this.errorLabel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Telerik.WinControls.UI.RadLabel errorLabel;
        private GuiTemplates.LinkLabelTemplate okayLink;


    }
}
