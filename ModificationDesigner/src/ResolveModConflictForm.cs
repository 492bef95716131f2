/*
 * Shows a modification-conflict resolution panel in a centred dialog that is kept out of the
 * taskbar. The panel is built from the conflict dictionary and the modification source and fills
 * the window. When the window closes, the form flushes the shared ModificationManager singleton
 * and shows a wait cursor while that runs.
 */
using GuiTemplates;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace ModificationDesigner
{
    public class ResolveModConflictForm : TELVOTROSmartSizeForm
    {
        private ResolveModConflictPanel conflictPanel;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// InitializeComponent runs first, so the Text it sets and the title passed to the base
        /// constructor are both replaced by "Resolve Conflicts" a few lines later.
        /// </summary>
        public ResolveModConflictForm(Dictionary<string, ModificationConflict> conflictDictionary, ModificationSource source, Icon icon) : base("Assign External Modifications Form", default(SizeF?))
        {
            InitializeComponent();
            conflictPanel = new ResolveModConflictPanel(conflictDictionary, source);
            conflictPanel.Dock = DockStyle.Fill;
            this.Text = "Resolve Conflicts";
            this.Controls.Add(conflictPanel);
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(600,600);
            ShowInTaskbar = false;
            // The handler runs on each close, whether the user closes the dialog or code does.
            this.FormClosing += ResolveModConflictForm_FormClosing;
            Icon = icon;
        }

        void ResolveModConflictForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            ModificationManager.getInstance().flush();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Disposes the container that InitializeComponent creates, and only when disposing is
        /// true.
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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "ResolveModConflictForm";
        }
    }
}
