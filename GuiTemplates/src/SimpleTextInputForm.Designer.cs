namespace GuiTemplates
{
    partial class SimpleTextInputForm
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
            this.textBoxPanel = new GuiTemplates.BorderlessPanel();
            this.textInputBox = new Telerik.WinControls.UI.RadTextBox();
            this.buttonPanel = new GuiTemplates.BorderlessPanel();
            this.okLink = new GuiTemplates.LinkLabelTemplate();
            this.cancelLink = new GuiTemplates.LinkLabelTemplate();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxPanel)).BeginInit();
            this.textBoxPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textInputBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonPanel)).BeginInit();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxPanel
            // 
            this.textBoxPanel.Controls.Add(this.textInputBox);
            this.textBoxPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxPanel.Location = new System.Drawing.Point(0, 0);
            this.textBoxPanel.Name = "textBoxPanel";
            this.textBoxPanel.Size = new System.Drawing.Size(259, 36);
            this.textBoxPanel.TabIndex = 0;
            // 
            // textInputBox
            // 
            this.textInputBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textInputBox.AutoSize = false;
            this.textInputBox.Location = new System.Drawing.Point(3, 3);
            this.textInputBox.Name = "textInputBox";
            this.textInputBox.Size = new System.Drawing.Size(253, 27);
            this.textInputBox.TabIndex = 0;
            this.textInputBox.TabStop = false;
            this.textInputBox.AcceptsReturn = true;
            this.textInputBox.WordWrap = false;
            this.textInputBox.Multiline = true;
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.cancelLink);
            this.buttonPanel.Controls.Add(this.okLink);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.Location = new System.Drawing.Point(0, 36);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(259, 22);
            this.buttonPanel.TabIndex = 1;
            // 
            // cancelLink
            // 
            this.cancelLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cancelLink.AutoSize = true;
            this.cancelLink.Location = new System.Drawing.Point(6, 3);
            this.cancelLink.Name = "cancelButton";
            this.cancelLink.Size = new System.Drawing.Size(41, 13);
            this.cancelLink.TabIndex = 1;
            this.cancelLink.TabStop = true;
            this.cancelLink.Text = "Cancel";
            // 
            // okLink
            // 
            this.okLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okLink.AutoSize = true;
            this.okLink.Location = new System.Drawing.Point(225, 3);
            this.okLink.Name = "okLink";
            this.okLink.Size = new System.Drawing.Size(22, 13);
            this.okLink.TabIndex = 0;
            this.okLink.TabStop = true;
            this.okLink.Text = "OK";
            // 
            // SimpleTextInputForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(259, 58);
            this.Controls.Add(this.textBoxPanel);
            this.Controls.Add(this.buttonPanel);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.textBoxPanel)).EndInit();
            this.textBoxPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textInputBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonPanel)).EndInit();
            this.buttonPanel.ResumeLayout(false);
            this.buttonPanel.PerformLayout();
            this.ResumeLayout(false);
            this.okLink.Click += new System.EventHandler(this.okLink_Click);
            this.cancelLink.Click += new System.EventHandler(this.cancelButton_Click);
        }

        #endregion

        private BorderlessPanel textBoxPanel;
        private Telerik.WinControls.UI.RadTextBox textInputBox;
        private BorderlessPanel buttonPanel;
        private LinkLabelTemplate cancelLink;
        private LinkLabelTemplate okLink;
    }
}
