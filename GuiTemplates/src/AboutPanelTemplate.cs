/*
 * Builds an about page that shows the given icon and renders the given HTML in a borderless web
 * browser; clicked links open outside the control. The constructor nests three panels. borderPanel
 * is 200 pixels high, docked to the top, and holds the icon label. innerpanel fills the remaining
 * space and holds the browser. borderPanel2 wraps both and draws a one-pixel dark border. The HTML
 * is kept in a field so loadAboutText can read it. The Navigating handler cancels every navigation
 * except about:blank and passes the URL to Process.Start instead.
 */
using System; 
using System.Diagnostics; using System.Windows.Forms; using System.Drawing; using GuiTemplates;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using GuiTemplates.BGSGUIDesign;

namespace GuiTemplates
{
    public class AboutPanelTemplate : TELVOTROMenuPanel
    {
        private string htmlContent;
        public AboutPanelTemplate(Image icon, string content)
        {

            this.Padding = new System.Windows.Forms.Padding(6, 24, 6, 6); // left, top,  right,  bottom  
            this.BackColor = TemplateColors.SELECTIONCOLOR;

            RadPanel borderPanel = new RadPanel();
            RadPanel innerpanel = new RadPanel();

            
            borderPanel.BackColor = Color.White;
            innerpanel.BackColor = Color.WhiteSmoke;

            borderPanel.Padding = new Padding(1, 1, 1, 2);
            borderPanel.Height = 200;
            borderPanel.Dock = DockStyle.Top;
            innerpanel.Dock = DockStyle.Fill;

            innerpanel.PanelElement.PanelBorder.Width = 0;
            borderPanel.PanelElement.PanelBorder.Width = 0;

            diveImage = new RadLabel();
            diveImage.Image = icon;
            diveImage.Dock = DockStyle.Right;
            borderPanel.Controls.Add(diveImage);

            aboutText = new WebBrowser();
            aboutText.Width = 400;
            aboutText.ScrollBarsEnabled = false;
            aboutText.AllowWebBrowserDrop = false;
            aboutText.Navigating += new WebBrowserNavigatingEventHandler(aboutText_Navigating);

            innerpanel.Padding = new System.Windows.Forms.Padding(0, 40, 200, 20);
            aboutText.Dock = DockStyle.Right;
            // Must be set before loadAboutText, which reads the field rather than taking a
            // parameter.
            htmlContent = content;
            loadAboutText();
            innerpanel.Controls.Add(aboutText);

            RadPanel borderPanel2 = new RadPanel();
            borderPanel2.Padding = new Padding(1);
            borderPanel2.Dock = DockStyle.Fill;
            borderPanel2.Controls.Add(innerpanel);
            // borderPanel is added after innerpanel, so it docks first and takes the top 200
            // pixels; the Fill panel gets what is left.
            borderPanel2.Controls.Add(borderPanel);
            borderPanel2.PanelElement.PanelBorder.Width = 1;
            borderPanel2.PanelElement.PanelBorder.ForeColor = TemplateColors.BORDER_DARK;

            this.PanelElement.PanelBorder.Width = 0;
            this.Controls.Add(borderPanel2);
        }
        private WebBrowser aboutText;
        private RadLabel diveImage;

        private void loadAboutText()
        {
            // DocumentText must be set on the thread that owns the control, so calls from other
            // threads are re-run through Invoke and then return.
            if (InvokeRequired)
            {
                Invoke(new Action(loadAboutText));
                return;
            }
            aboutText.DocumentText = htmlContent;

        }

        private void aboutText_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Setting DocumentText loads about:blank first, so that navigation has to pass;
            // anything else, such as a clicked link, is cancelled and handed to the shell.
            if (!e.Url.ToString().Equals("about:blank"))
            {
                e.Cancel = true;
                System.Diagnostics.Process.Start(e.Url.ToString());
            }
        }
    }
}
