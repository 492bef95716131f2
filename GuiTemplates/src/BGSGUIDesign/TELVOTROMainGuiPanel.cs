/*
 * Hosts pages: a row of square buttons runs along the top, and each button is tied to a
 * TELVOTROMenuPanel stacked in a fill view panel, where only the selected page is visible.
 * AddMenuPanel adds a page only when the software version is at least the page's MinimumVersion,
 * and the first accepted page is selected at once. Clicks, SelectedIndex and Ctrl+F-keys all go
 * through selected_Panel_Changing. It asks SelectedPageChanging handlers and the current page's
 * LoosingFocus before switching, and setMainPanel then shows the new page. loadPanels later asks
 * each page with a button to build its element tree at the view size.
 */
using System.Windows.Forms;
using System;
using Telerik.WinControls.UI;
using System.Drawing;
using EnvironmentVariables;
using System.Text.RegularExpressions;


namespace GuiTemplates.BGSGUIDesign
{
    /// <summary>
    /// Handlers of SelectedPageChanging set Cancel to veto the switch; lastPage is null when
    /// nothing was selected before.
    /// </summary>
    public class SelectedPageChangedEventArgs : EventArgs
    {
        public readonly TELVOTROMenuPanel lastPage;
        public readonly TELVOTROMenuPanel newPage;
        public bool Cancel;
        public SelectedPageChangedEventArgs(TELVOTROMenuPanel lastPage, TELVOTROMenuPanel newPage)
        {
            this.lastPage = lastPage;
            this.newPage = newPage;
        }
    }

    public class TELVOTROMainGuiPanel : RadPanel
    {

        /// <summary>
        /// Button of the shown page; null until the first page is added. SelectedIndex and
        /// SelectedItem are both derived from it.
        /// </summary>
        private MouseHoverButton selected;
        private static Color BUTTONBACKGROUND = Color.White;
        private RadPanel buttonsPanel = new RadPanel();
        private RadPanel viewPanel = new RadPanel();
        private readonly SoftwareVersionType SoftwareVersion;
        private int buttonSize = 74;
        private static Regex FKeyRegex = new Regex(@"F\d{1,2}", RegexOptions.Compiled);
        public TELVOTROMainGuiPanel() : this(SoftwareVersionType.Quantify_Light)
        {
        }

        public TELVOTROMainGuiPanel(SoftwareVersionType softwareVersion, int buttonSize = 74)
        {
            this.SoftwareVersion = softwareVersion;
            this.buttonSize = buttonSize;

            buttonsPanel.Height = buttonSize;
            this.PanelElement.PanelBorder.Width = 0;
            buttonsPanel.PanelElement.PanelBorder.Width = 0;
            viewPanel.PanelElement.PanelBorder.Width = 0;

            buttonsPanel.Dock = DockStyle.Top;
            viewPanel.Dock = DockStyle.Fill;
            viewPanel.BackColor = TemplateColors.SELECTIONCOLOR;
            buttonsPanel.BackColor = BUTTONBACKGROUND;

            this.Dock = DockStyle.Fill;
            this.Controls.Add(viewPanel);
            // viewPanel is added before buttonsPanel, so the top strip docks first and the view
            // fills the rest.
            this.Controls.Add(buttonsPanel);

        }


        public void AddMenuPanel(TELVOTROMenuPanel panel, String txt, Image defaultImg, Image hoverImg)
        {
            // The caption goes into Tag even when the page is then skipped for its version.
            panel.Tag = txt;
            if (SoftwareVersion >= panel.MinimumVersion)
            {
                // Index is the button count before adding, so it equals the button's position in
                // buttonsPanel.Controls, which SelectedIndex looks up; with 74-pixel buttons the
                // third one sits at x = 2 * 74 = 148.
                var button = new MouseHoverButton(txt, defaultImg, hoverImg, buttonsPanel.Controls.Count);
                button.ConnectedPanel = panel;
                button.Click += selected_Panel_Changing;

                button.Size = new Size(buttonSize, buttonSize);
                button.Location = new Point(buttonsPanel.Controls.Count * buttonSize, 0);
                button.setButtonColor(BUTTONBACKGROUND);
                panel.Visible = false;
                viewPanel.Controls.Add(panel);
                buttonsPanel.Controls.Add(button);
                // Selecting the first page here already raises both events and calls its SetFocus.
                if (SelectedIndex == -1)
                {
                    SelectedIndex = 0;
                }
            }
        }

        public void loadPanels()
        {
            foreach (var item in buttonsPanel.Controls)
            {
                if (item is MouseHoverButton)
                    (((MouseHoverButton)item).ConnectedPanel).LoadElementTree(viewPanel.Size);
            }
        }

        public int SelectedIndex
        {
            get { return selected != null ? selected.Index : -1; }
            set
            {
                // Out-of-range values are ignored; setting the current index does nothing, because
                // the handler skips the already selected button.
                if (value < buttonsPanel.Controls.Count && value >= 0)
                {
                    // The cast inside the handler holds because only AddMenuPanel adds controls to
                    // buttonsPanel, and each one is a MouseHoverButton.
                    selected_Panel_Changing(buttonsPanel.Controls[value], null);
                }
            }
        }

        public void MainFormKeyDown(KeyEventArgs e)
        {
            // With Ctrl held, F3 gives fnr 3 and index 2, the third page; indexes past the last
            // button are ignored. Only plain F1 reaches the help branch, since Ctrl+F1 selects the
            // first page.
            if (FKeyRegex.Match(e.KeyCode.ToString()).Success && e.Control)
            {
                int fnr = int.Parse(e.KeyCode.ToString().Substring(1));
                this.SelectedIndex = fnr - 1;
            }
            else if (e.KeyCode == Keys.F1)
            {
                Util.CallHelp();
            }
        }

        public TELVOTROMenuPanel SelectedItem
        {
            get { return selected != null ? selected.ConnectedPanel : null; }
        }


        /// <summary>
        /// Order matters: a vetoable event first, then the current page's LoosingFocus, then the
        /// switch. selected is updated last, so SelectedPageChanged handlers still see the old page
        /// in lastPage and through SelectedItem.
        /// </summary>
        private void selected_Panel_Changing(object sender, EventArgs e)
        {
            MouseHoverButton s = (MouseHoverButton)sender;
            if (s != selected)
            {
                bool changeConfirmed = true;
                if (SelectedPageChanging != null)
                {
                    SelectedPageChangedEventArgs args = new SelectedPageChangedEventArgs(selected?.ConnectedPanel, s.ConnectedPanel);
                    SelectedPageChanging(this, args);
                    changeConfirmed = !args.Cancel;
                }
                if (selected != null)
                {
                    this.Cursor = Cursors.AppStarting;
                    try
                    {
                        // The && skips LoosingFocus once the switch is cancelled; if LoosingFocus
                        // throws, the exception is swallowed and the event's verdict stands.
                        changeConfirmed = changeConfirmed && selected.ConnectedPanel.LoosingFocus();
                    }
                    catch
                    { }
                    this.Cursor = Cursors.Default;
                }

                if (changeConfirmed)
                {
                    if (selected != null)
                        selected.setButtonColor(BUTTONBACKGROUND);
                    s.setButtonColor(TemplateColors.SELECTIONCOLOR);
                    setMainPanel(s.ConnectedPanel);
                    if (SelectedPageChanged != null)
                    {
                        SelectedPageChanged(this, new SelectedPageChangedEventArgs(selected?.ConnectedPanel, s.ConnectedPanel));
                    }
                    selected = s;
                }
            }
        }


        /// <summary>
        /// Every hosted page is hidden and undocked before p is docked to Fill and shown. The view
        /// stays hidden with layout suspended until all changes are made. A null p leaves the view
        /// empty, and exceptions from SetFocus are swallowed.
        /// </summary>
        public void setMainPanel(TELVOTROMenuPanel p)
        {
            this.Cursor = Cursors.WaitCursor;
            viewPanel.Visible = false;
            viewPanel.SuspendLayout();
            foreach (var item in viewPanel.Controls)
            {
                if (item is TELVOTROMenuPanel)
                {
                    TELVOTROMenuPanel pp = (TELVOTROMenuPanel)item;
                    pp.Visible = false;
                    pp.Dock = DockStyle.None;
                }
            }
            if (p != null)
            {
                p.Dock = DockStyle.Fill;
                p.Visible = true;
                this.Cursor = Cursors.AppStarting;
                try
                {
                    p.SetFocus();
                }
                catch
                { }
                this.Cursor = Cursors.Default;
            }
            viewPanel.ResumeLayout();
            viewPanel.Visible = true;
            this.Cursor = Cursors.Default;
        }

        #region Events
        public event SelectedPageChangedEventHandler SelectedPageChanged;
        public event SelectedPageChangedEventHandler SelectedPageChanging;
        #endregion

    }

}
