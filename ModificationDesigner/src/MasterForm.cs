/*
 * Main window that hosts a ModificationPanelContainer filling its whole client area.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ModificationDesigner
{
    public class MasterForm : Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Built once with a fixed directory path at field initialization, before the constructor
        /// body runs.
        /// </summary>
        private ModificationPanelContainer modificationPanelContainer = new ModificationPanelContainer(@"C:\Fensatix code\jdoe\ModificationDesigner\ModificationDesigner\");

        public MasterForm()
        {
            InitializeComponent();
            // Set after InitializeComponent, so it overrides the designer's client size of 665 by
            // 471 with a 1100 by 600 window.
            this.Size = new Size(1100,600);
            
            modificationPanelContainer.Dock = DockStyle.Fill;
            this.Controls.Add(modificationPanelContainer);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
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
            this.SuspendLayout();
            // 
            // MasterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(665, 471);
            this.Name = "MasterForm";
            this.Text = "Modification Designer";
            this.ResumeLayout(false);

        }
        
        #endregion
    }
}
