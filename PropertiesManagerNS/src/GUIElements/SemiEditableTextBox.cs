/*
 * Panel wrapping a RadTextBox whose text shows gray while idle and black while focused. When focus
 * leaves or Return is pressed, the owning item's validate rewrites the text.
 */
using PropertiesManagerNS.PropertyItems;
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.GUIElements
{
    class SemiEditableTextBox : RadPanel
        {
        AbstractTextBoxPropertyItem parent;

        RadTextBox box = new RadTextBox();
        public SemiEditableTextBox(AbstractTextBoxPropertyItem parent)
        {
            InitializeComponent();
            this.parent = parent;

            box.ForeColor = Color.Gray;
            box.KeyDown += SemiEditableTextBox_KeyDown;
            box.LostFocus += box_LostFocus;
            box.GotFocus += box_GotFocus;
            box.Dock = DockStyle.Fill;
            this.Height = 20;
            this.Controls.Add(box);
        }

        private void box_TextChanging(object sender, Telerik.WinControls.TextChangingEventArgs e)
        {
            if (!parent.validate(e.NewValue).Equals(e.NewValue))
            {
                e.Cancel = true;
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            
            // 
            // SemiEditableTextBox
            // 
            this.ResumeLayout(false);

        }


        private void box_LostFocus(object sender, EventArgs e)
        {
            box.ForeColor = Color.Gray;
            // The text is replaced by validate's return value, so the stored value can differ from
            // what was typed.
            box.Text = parent.validate(box.Text);
        }
        public void SemiEditableTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits the text; other keys pass through to the box unchanged.
            if ((e.KeyCode).Equals(Keys.Return))
            {
                box.ForeColor = Color.Gray;
                box.Text = parent.validate(box.Text);
            }
        }
        /// <summary>
        /// Reads and writes the inner box directly, without calling validate.
        /// </summary>
        public string Text
        {
            get { return box.Text; }
            set { box.Text = value; }
        }
        private void box_GotFocus(object sender, EventArgs e)
        {
            box.ForeColor = Color.Black;
            // Selecting everything on focus lets new typing replace the old value.
            box.SelectAll();
        }
    }
}
