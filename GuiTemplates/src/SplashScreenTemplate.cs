/*
 * Borderless topmost splash form that shows an image and, once shown, drives startup with a 100 ms
 * timer: the first tick raises DoLoadingOfMainForm, and after waitTimeInSeconds seconds of ticks
 * it raises ShowMainForm and hides itself for good. Both events are raised on the UI thread from
 * the timer tick, so loading work in a handler delays later ticks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GuiTemplates
{
    public partial class SplashScreenTemplate : Form
    {
        public event EventHandler DoLoadingOfMainForm;
        public event EventHandler ShowMainForm;

        private int waitTimeInSeconds;
        private Timer timer = new Timer();
        private int counter = 0;
        private Boolean allowShowDisplay = true;

        public SplashScreenTemplate(Image splashImage, int waitTimeInSeconds = 2, PictureBoxSizeMode sizeMode = PictureBoxSizeMode.CenterImage)
        {
            InitializeComponent();
            Text = "Starting...";
            this.waitTimeInSeconds = waitTimeInSeconds;
            splashPicture.Image = splashImage;
            splashPicture.SizeMode = sizeMode;
            splashPicture.WaitOnLoad = true;
         
            ShowInTaskbar = false;
            Shown += StartupScreen_Shown;
            Visible = false;
            TopMost = true;
       
            
        }

        /// <summary>
        /// Once allowShowDisplay is false every request passes false, so later Show or Visible =
        /// true calls cannot bring the splash back.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(allowShowDisplay ? value : allowShowDisplay);
        }

        private void StartupScreen_Shown(Object sender, EventArgs e)
        {
            Visible = true;
            timer.Interval = 100; //every one tenth of a second
            timer.Tick += timer_Tick;
            timer.Start();
            Cursor = Cursors.WaitCursor; // Update in case we have a big logic or loading sequence
        }

        private void timer_Tick(Object sender, EventArgs e)
        {
            // With the default of 2 seconds, the first tick (counter 0) starts loading and the
            // tick where counter reaches 20 ends the splash.
            if (counter == 0)
            {
                OnDoLoadingOfMainForm(new EventArgs());
            }
            else if (counter >= waitTimeInSeconds * 10)
            {
                // Unsubscribing and stopping keeps a later tick from raising ShowMainForm a second
                // time, since counter would stay above the limit.
                timer.Tick -= timer_Tick;
                timer.Stop();
                OnShowMainForm(new EventArgs());
                Cursor = Cursors.Default; // turn cursor to default
                Visible = false;
                allowShowDisplay = false;
                timer.Enabled = false;
                Invalidate();
                Refresh();
                Hide();
            }
            ShowInTaskbar = false;
            counter++;
        }

        private void OnShowMainForm(EventArgs e)
        {

            ShowMainForm?.Invoke(this, e);
        }

        private void OnDoLoadingOfMainForm(EventArgs e)
        {

            DoLoadingOfMainForm?.Invoke(this, e);

        }
    }
}
