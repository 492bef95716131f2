/*
 * Fixed-size error dialog: after the designer builds the controls, the constructor fills in the
 * message, title and icon. It turns off minimize and maximize and closes the form when the OK link
 * is clicked.
 */
using System;
using System.Drawing;
using Telerik.WinControls.UI;
using System.Windows.Forms;

namespace GuiTemplates
{
    public partial class TelvotroErrorMessageBox : RadForm
    {

        public TelvotroErrorMessageBox(string errorMsg, string titleText, Icon formIcon)
        {
            InitializeComponent();
            errorLabel.Text = errorMsg;
            this.Text = titleText;
            this.Icon = formIcon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.okayLink.Click += okayLink_Click;
        }

        private void okayLink_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
