/*
 * Asks for credentials and uses them to connect to one network path, fixed when the form is built.
 * When the base form's OK hook runs, a new NetworkPathConnector tries the entered user name and
 * password. On success the connector is stored in Connection, an optional message box is shown,
 * onConnectionEstablished subscribers get the connector, and the form closes. On failure an error
 * box shows the connector's last error code and message, and the form stays open for another
 * attempt.
 */
using System.Windows.Forms;
using EnvironmentVariables.Network;
using Telerik.WinControls;

namespace LoginUiTest.LoginUi
{
    public class NetworkPathLoginPromptForm : BasicLoginPromptForm
    {
        public const string DEFAULT_SUCCESS_MESSAGE = "Connection established!";
        public delegate void OnConnectionEstablished(NetworkPathConnector connection);

        private string networkPath;
        private bool showSuccessMessage;
        private string successMessageText = DEFAULT_SUCCESS_MESSAGE;
        public event OnConnectionEstablished onConnectionEstablished;

        public NetworkPathLoginPromptForm(string networkPath, bool showSuccessMessage = false, string nonDefaultSuccessMessageText = null)
        {
            InitializeComponent();

            this.networkPath = networkPath;
            this.showSuccessMessage = showSuccessMessage;

            // Null keeps DEFAULT_SUCCESS_MESSAGE. Any other text replaces it, but it is shown only
            // when showSuccessMessage is true.
            if (nonDefaultSuccessMessageText != null)
            {
                this.successMessageText = nonDefaultSuccessMessageText;
            }
        }

        /// <summary>
        /// Stays null until an attempt succeeds, so a failed attempt leaves it unchanged.
        /// </summary>
        public NetworkPathConnector Connection { get; private set; }

        /// <summary>
        /// The after-event hook does nothing; all the work is in the before-event hook.
        /// </summary>
        override protected void doButtonOkActionAfterEvent()
        {
            return;
        }

        override protected void doButtonOkActionBeforeEvent()
        {
            this.Cursor = Cursors.WaitCursor;
            // Processes pending messages so the wait cursor appears before the blocking connection
            // call starts.
            Application.DoEvents();
            NetworkPathConnector conn = new NetworkPathConnector();

            // check if user provided valid credentials if yes -> connectionSuccess,
            // if no -> show error message
            if ( this.tryConnect(ref conn) )
            {
                this.connectionSuccess(ref conn);
            }
            else
            {
                this.Cursor = Cursors.Default;
                RadMessageBox.Show("Failed to connect.\n\n System Error Message " + conn.LastError + ": " + conn.LastErrorMessage, "Failed to connect", MessageBoxButtons.OK, RadMessageIcon.Error);
            }

            // Reached on both paths. After success the form has already been asked to close by
            // then.
            this.Cursor = Cursors.Default;
        }

        private bool tryConnect( ref NetworkPathConnector conn )
        {
            return conn.NetUseWithCredentials(this.networkPath, this.UserName, string.Empty, this.Password);
        }

        private void connectionSuccess( ref NetworkPathConnector conn )
        {
            this.Connection = conn;

            if( this.showSuccessMessage )
            {
                RadMessageBox.Show(this.successMessageText, "Success!", MessageBoxButtons.OK, RadMessageIcon.Info);
            }

            if( this.onConnectionEstablished != null )
            {
                this.onConnectionEstablished(this.Connection);
            }

            this.Close();
        }

        private void InitializeComponent()
        {
        }
    }
}
