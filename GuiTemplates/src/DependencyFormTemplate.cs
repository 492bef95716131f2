/*
 * A small borderless popup near the mouse cursor that shows a block of text, either as HTML in a
 * WebBrowser or as plain text in a multi-line editor. The constructor builds the chosen control
 * and then loads the text. Clicked links open outside the form. The form disposes itself as soon
 * as it loses activation, so it acts like a tooltip that disappears when the user clicks
 * elsewhere.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    public class DependencyFormTemplate : Form
    {
        private WebBrowser webBrowser = new WebBrowser();
        private MultiLineTextEditorTemplate textBox = new MultiLineTextEditorTemplate(true);
        private string displayText;
        private bool isHTML = true;

        public DependencyFormTemplate(string text, bool isHTML = true)
        {
            // InitializeComponent has to run first, because it creates radPanel1 and the settings
            // below override its values.
            this.InitializeComponent();
            this.ShowInTaskbar = false;
            displayText = text;
            this.isHTML = isHTML;
            radPanel1.PanelElement.PanelBorder.BackColor = TemplateColors.BORDER_DARK;
            radPanel1.PanelElement.PanelBorder.Width = 1;
            radPanel1.Padding = new Padding(2, 2, 2, 2);
            this.Deactivate += Dependencies_Deactivate;
            BackColor = Color.WhiteSmoke;
            radPanel1.PanelElement.BackColor = Color.WhiteSmoke;
            radPanel1.BackColor = Color.WhiteSmoke;
            // Manual placement replaces the CenterScreen position set in InitializeComponent. The
            // form's top-left corner goes 100 pixels up and left of the cursor, so a cursor at
            // (600, 400) puts the form at (500, 300).
            StartPosition = FormStartPosition.Manual;
            Location = new Point(Cursor.Position.X - 100, Cursor.Position.Y - 100);
            if (isHTML)
            {
                this.radPanel1.Controls.Add(webBrowser);
                webBrowser.Width = 300;
                webBrowser.ScrollBarsEnabled = true;
                webBrowser.AllowWebBrowserDrop = false;
                webBrowser.Navigating += dependencies_Navigating;
                webBrowser.Dock = DockStyle.Fill;
            }
            else
            {
                // The larger top and left padding insets the plain text from the panel edges.
                radPanel1.Padding = new Padding(12, 30, 5, 5);
                textBox.Font = new Font(textBox.Font.FontFamily, 10, FontStyle.Regular);
                textBox.Width = 300;
                textBox.Dock = DockStyle.Fill;
                textBox.BackColor = Color.WhiteSmoke;
                textBox.TextBoxElement.BackColor = Color.WhiteSmoke;
                textBox.TextBoxElement.Border.Width = 0;
                this.radPanel1.Controls.Add(textBox);
            }

            this.loadDependencyText();
        }

        private void dependencies_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Setting DocumentText makes the control navigate to about:blank, so that navigation
            // must go through to load the content. Any other URL, such as a clicked link, is
            // cancelled here and handed to Process.Start, which opens it with the system's default
            // handler.
            if (e.Url.ToString() != "about:blank")
            {
                e.Cancel = true;
                Process.Start(e.Url.ToString());
            }
        }

        private void loadDependencyText()
        {
            // Text can only be assigned on the UI thread, so a call from another thread re-enters
            // this method through Invoke.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.loadDependencyText));
                return;
            }
            if (isHTML)
            {
                webBrowser.DocumentText = displayText;
            }
            else
            {
                textBox.Text = displayText;
                // Puts the caret at the start with an empty selection, so the loaded text is not
                // shown highlighted.
                textBox.Select(0, 0);
            }
        }

        private void Dependencies_Deactivate(object sender, EventArgs e)
        {
            // The form is disposed rather than hidden, so each popup is used once and a new
            // instance is needed for the next display.
            this.Dispose();
        }

        private IContainer components;
        private RadPanel radPanel1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.radPanel1 = new Telerik.WinControls.UI.RadPanel();
            ((System.ComponentModel.ISupportInitialize)(this.radPanel1)).BeginInit();
            this.SuspendLayout();
            // 
            // radPanel1
            // 
            this.radPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radPanel1.Location = new System.Drawing.Point(0, 0);
            this.radPanel1.Name = "radPanel1";
            this.radPanel1.Size = new System.Drawing.Size(354, 254);
            this.radPanel1.TabIndex = 0;
            // 
            // DependencyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Padding = new System.Windows.Forms.Padding(0, -10, 0, 0);
            this.ClientSize = new System.Drawing.Size(500, 500);
            this.ControlBox = false;
            this.Controls.Add(this.radPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.ControlBox = true;
            this.Text = "Dependencies";
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DependencyForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Dependencies";
            ((System.ComponentModel.ISupportInitialize)(this.radPanel1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
