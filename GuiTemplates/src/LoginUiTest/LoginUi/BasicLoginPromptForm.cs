/*
 * Login prompt: clicking the OK link or pressing Enter in the credentials panel both run the same
 * sequence. It calls a before-hook, raises onLoginOkClicked, then an after-hook that closes the
 * form by default; UserName and Password pass straight through to the panel.
 */
using System;
using System.Windows.Forms;
using GuiTemplates;

namespace LoginUiTest.LoginUi {
    public partial class BasicLoginPromptForm : Form {
        public event EventHandler onLoginOkClicked;

        public BasicLoginPromptForm() {
            InitializeComponent();
            buttonOk.Click += buttonOk_Click;
            panelLoginInfo.OnEnterPressed += panelLoginInfo_OnEnterPressed;
        }

        private void panelLoginInfo_OnEnterPressed(object sender, EventArgs e) {
            if (sender == this.panelLoginInfo) {
                this.triggerClick(sender, e);
            }
        }

        private void buttonOk_Click(object sender, EventArgs e) {
            if(sender == this.buttonOk) {
                this.triggerClick(sender, e);
            }            
        }

        /// <summary>
        /// Subscribers run before the after-hook closes the form, so they can still read UserName
        /// and Password; the sender checks above mean only this form's own controls get here.
        /// </summary>
        private void triggerClick(object sender, EventArgs e) {
            this.doButtonOkActionBeforeEvent();
            onLoginOkClicked?.Invoke(sender, e);
            this.doButtonOkActionAfterEvent();
        }

        public string UserName { get { return this.panelLoginInfo.UserName; } 
            set { this.panelLoginInfo.UserName = value; } }

        public string Password { get { return this.panelLoginInfo.Password; } set { this.panelLoginInfo.Password = value; } }

        protected virtual void doButtonOkActionAfterEvent() {
            Close();
        }

        protected virtual void doButtonOkActionBeforeEvent() {
        }
    }
}
