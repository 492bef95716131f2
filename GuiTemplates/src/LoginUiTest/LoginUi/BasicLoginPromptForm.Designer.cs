namespace LoginUiTest.LoginUi {
    partial class BasicLoginPromptForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.buttonOk = new GuiTemplates.LinkLabelTemplate();
            this.panelLoginInfo = new LoginUiTest.LoginUi.BasicLoginPromptPanel();
            this.panelLoginInfo.Location = new System.Drawing.Point(5, 5);
            this.panelLoginInfo.TabIndex = 0;
            this.buttonOk.Location = new System.Drawing.Point(panelLoginInfo.Location.X + panelLoginInfo.Width - 23, panelLoginInfo.Location.Y + panelLoginInfo.Height + 2);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "OK";
            this.AcceptButton = this.buttonOk;
            this.ClientSize = new System.Drawing.Size(panelLoginInfo.Location.X + panelLoginInfo.Width + 5, this.buttonOk.Location.Y + 20);
            this.MinimumSize = this.Size;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.panelLoginInfo);
            this.Text = "Please enter your credentials...";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private GuiTemplates.LinkLabelTemplate buttonOk;
        private BasicLoginPromptPanel panelLoginInfo;

    }
}
