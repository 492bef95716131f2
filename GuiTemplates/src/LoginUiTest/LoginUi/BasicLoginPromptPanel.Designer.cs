namespace LoginUiTest.LoginUi
{
    public class BasicLoginPromptPanel : GuiTemplates.BorderlessPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        //--

        protected Telerik.WinControls.UI.RadTextBox tbPassword;
        protected Telerik.WinControls.UI.RadLabel labelPassword;
        protected Telerik.WinControls.UI.RadTextBox tbUserName;
        protected Telerik.WinControls.UI.RadLabel labelUsername;

        //--

        public event System.EventHandler OnEnterPressed;

        public BasicLoginPromptPanel()
        {
            InitializeComponent();

            tbPassword.KeyUp += tbPassword_KeyUp;
        }

        //--

        private void tbPassword_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (sender == tbPassword && e.KeyCode == System.Windows.Forms.Keys.Enter && OnEnterPressed != null)
            {
                OnEnterPressed(this, e as System.EventArgs);
            }
        }

        public string UserName
        {
            get { return tbUserName.Text; }
            set
            {
                if( value == null )
                {
                    tbUserName.Text = string.Empty;
                    return;
                }

                tbUserName.Text = value;
            }
        }

        public string Password
        {
            get { return tbPassword.Text; }
            set
            {
                if (value == null)
                {
                    tbPassword.Text = string.Empty;
                    return;
                }

                tbPassword.Text = value;
            }
        }

        //--

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing 
                && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            //--

            this.tbPassword = new Telerik.WinControls.UI.RadTextBox();
            this.labelPassword = new Telerik.WinControls.UI.RadLabel();
            this.tbUserName = new Telerik.WinControls.UI.RadTextBox();
            this.labelUsername = new Telerik.WinControls.UI.RadLabel();

            //--

            this.labelUsername.AutoSize = true;
            this.labelUsername.Location = new System.Drawing.Point(0, 2);
            this.labelUsername.Text = "User Name:";

            this.tbUserName.Location = new System.Drawing.Point(100, 0);
            this.tbUserName.Width = 150;
            this.tbUserName.TabIndex = 0;

            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(
                this.labelUsername.Location.X,
                this.labelUsername.Location.Y + 22
            );
            this.labelPassword.Text = "Password:";

            this.tbPassword.Location = new System.Drawing.Point(
                this.tbUserName.Location.X,
                this.tbUserName.Location.Y + 22
            );
            this.tbPassword.Width = this.tbUserName.Width;
            this.tbPassword.TabIndex = 1;
            this.tbPassword.PasswordChar = '●';

            //--

            this.Controls.Add(this.labelUsername);
            this.Controls.Add(this.tbUserName);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.tbPassword);
            this.Size = this.ClientSize = new System.Drawing.Size(
                this.tbUserName.Location.X + this.tbUserName.Width,
                this.tbPassword.Location.Y + this.tbPassword.Height
            );
        }

        #endregion
    }
}
