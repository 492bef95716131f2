/*
 * Main application window: it builds the page-based main panel, adds Review, Report, QC, Settings
 * and About pages, and checks for software updates once the window is shown. The constructor
 * stores the form in a static field, runs the designer setup, and then runs InitializeGUI, which
 * needs the designer-created panel and theme. Update checks flow from checkForUpdates through a
 * callback into showUpdateMessage. That method moves itself onto the UI thread and, if the user
 * agrees, starts a download through update. Page switches between Review and Report copy the
 * selected experiments across.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GuiTemplates.BGSGUIDesign;
using Telerik.WinControls;
using Telerik.WinControls.Themes;
using Telerik.WinControls.UI;
using SearchEngineEnvironmentUtil;
using EnvironmentVariables;
using GuiTemplates;
using PropertiesManagerNS.GUIElements;
using System.Collections.Generic;
using SearchEngineProcessLayer.Settings;
using QualityControl.GUI;
using AutoUpdater;
using Util = SearchEngineEnvironmentUtil.Util;

namespace SearchEngine_GUI
{
    public partial class MasterForm : Form, ISaveClosableMainForm
    {
        /// <summary>
        /// Set by the constructor and read through Instance by the static update methods. It stays
        /// null until a MasterForm exists, so those methods need one to have been created.
        /// </summary>
        private static MasterForm instance = null;

        private AboutPanel aboutPanel;
        private readonly TELVOTROMainGuiPanel mainGUIPanel = new TELVOTROMainGuiPanel(SearchEngineEnvironmentUtil.Util.SOFTWAREVERSION);

        private ReviewPanel reviewPanel = new ReviewPanel();
        private PropertiesProfilePanel settingsPanel;

        /// <summary>
        /// Built during field initialization, before the constructor body runs, so its search icon
        /// is loaded from resources as soon as the form is created.
        /// </summary>
        private QCPanel qcPanel = new QCPanel(Util.SOFTWAREVERSION, Util.getDefaultQCRepositoryPath(), new QC_Perspective.QCPerspective(), typeof(QualityControl.Enums.QcEnum),
                                                          IconHandler.getIconFromResourceAsImage(IconHandler.SEARCH_KEY, 32), true, new string[] { Util.getPanelsDirPath() });

        private SearchEngine_GUI.Report_Perspective.ReportView reportPanel = new SearchEngine_GUI.Report_Perspective.ReportView();

        public static readonly Color BACKCOLOR = TemplateColors.BACKCOLOR;

        #region Constructors

        public MasterForm()
        {
            instance = this;
            InitializeComponent();

            // Runs after InitializeComponent because it adds mainGUIPanel to masterPanel and reads
            // windows7Theme1, and both are created there.
            InitializeGUI();           

            // The update check waits for Shown so that any popup has a visible window as its
            // owner.
            this.Shown += MasterForm_Shown;
        }

        private void MasterForm_Shown(object sender, EventArgs e) {
            checkForUpdates();
        }
        #endregion

        public void InitializeGUI()
        {
            mainGUIPanel.AddMenuPanel(reviewPanel, "Review", IconHandler.getIconFromResourceAsImage( IconHandler.REVIEWVIEW_ICO_KEY ), IconHandler.getIconFromResourceAsImage( IconHandler.REVIEWVIEW_S_ICO_KEY ));
            mainGUIPanel.AddMenuPanel(reportPanel, "Report", IconHandler.getIconFromResourceAsImage( IconHandler.REPORTVIEW_ICO_KEY ), IconHandler.getIconFromResourceAsImage( IconHandler.REPORTVIEW_S_ICO_KEY ));
            
            #region AboutPanel

            Image logo = IconHandler.getImageFromResource( IconHandler.ABOUT_SPECTRONAUT_KEY, 300, 300 );
            var aboutText =
                "<body link=\"rgb(48, 152, 212)\" vlink=\"rgb(48, 152, 212)\"  alink=\"rgb(48, 152, 212)\" bgcolor=\"rgb(245,245,245)\"><font size=\"6\" face=\"verdana\">TELVOTRO Search Engine</font></br><font size=\"3\" face=\"verdana\">" +
                         Util.getFullExecuteableVersion( true ) +
                         "</br></br>Copyright © Fensatix AG 2016</br></font>"
                         + "<font size=\"3\" face=\"verdana\" color=\"rgb(48, 152, 212)\">" + "<a href=\"http://www.vendor.example\">www.vendor.example</a></font>" + "</br></br></body>";

            
            var modificationPage = new ModificationEditorPage();
            var proteinPage = new ProteinDataBasesPage();
            var digestRulePage = new DigestRuleModificationPage();

            // The settings page edits the global and the analysis settings objects. The
            // modification, protein database and digest rule pages are attached before the page is
            // added to the main panel.
            settingsPanel = new PropertiesProfilePanel(new[] { SearchEngineGlobalSettings.getInstance() as PropertiesManagerNS.AbstractPropertiesProfile, SearchEngineAnalysisSettings.getInstance() }, Util.SOFTWAREVERSION, true, true, false);
            settingsPanel.addCustomPages(modificationPage);
            settingsPanel.addCustomPages(proteinPage);
            settingsPanel.addCustomPages(digestRulePage);
            // These three named groups of the default analysis profile are left out of the
            // profile page.
            settingsPanel.addProfilePage(ProcessLayer.AnalysisProperties.AnalysisPropertiesProfileExternal.getDefaultProfile(), new HashSet<String>() { "01_Id", "02_ProteinInference", "07_Rawfiles"});

            mainGUIPanel.AddMenuPanel(qcPanel, "QC", IconHandler.getIconFromResourceAsImage(IconHandler.QCVIEW_ICO_KEY), IconHandler.getIconFromResourceAsImage(IconHandler.QCVIEW_S_ICO_KEY));
            mainGUIPanel.AddMenuPanel(settingsPanel, "Settings", IconHandler.getIconFromResourceAsImage(IconHandler.SETVIEW_ICO_KEY), IconHandler.getIconFromResourceAsImage(IconHandler.SETVIEW_S_ICO_KEY));
            
            aboutPanel = new AboutPanel(logo, aboutText);
            mainGUIPanel.AddMenuPanel(aboutPanel, "About", IconHandler.getIconFromResourceAsImage(IconHandler.ABOUTVIEW_ICO_KEY), IconHandler.getIconFromResourceAsImage(IconHandler.ABOUTVIEW_S_ICO_KEY)); 
            #endregion

            // Sets the theme for every Telerik control in the application, not just this form.
            ThemeResolutionService.ApplicationThemeName = windows7Theme1.ThemeName;            

            //setting fullscreen
            WindowState = FormWindowState.Maximized;
            //add event listener

            mainGUIPanel.SelectedPageChanged += mainGUIPanel_SelectedPageChanged;                   

            masterPanel.Controls.Add(mainGUIPanel);
        }

        public static MasterForm Instance {
            get { return instance; }
        }

        /// <summary>
        /// Skipped entirely in developer mode. When no handler is given, dealWithUpdateRequest is
        /// used, so callers can pass their own handler to react to the ping result differently.
        /// </summary>
        public static void checkForUpdates(UpdateEventHandler handler = null) {
            if ( !Util.IsDeveloperMode() ) {
                handler = handler == null ? dealWithUpdateRequest : handler;
                UpdateChecker checker = new UpdateChecker( null, Util.getSoftwareID( Util.SOFTWAREVERSION ), Util.getMainExecutableVersion( true ), Util.SOFTWAREVERSION, false );
                checker.ping( handler );
            }
        }

        /// <summary>
        /// Acts only when an update is available; otherwise the ping result is ignored.
        /// </summary>
        private static void dealWithUpdateRequest(object sender, UpdateEventArgs args) {
            if (args.UpdateAvailable ) {
                string message = "An update for the search engine is available!\nDo you want to download that update now?";
                showUpdateMessage( message, args.UpdateURL, args.UpdateMessage );
            }
        }

        public static void showUpdateMessage(string message, string url, string releaseNotes) {
            // The update callback may arrive off the UI thread. The call is re-posted through
            // Invoke with the same arguments, and the early return stops the body from running
            // twice.
            if (Instance.InvokeRequired ) {
                #region invoker for cross thread
                Instance.Invoke( new Action<string, string, string>( showUpdateMessage ), message, url, releaseNotes );
                return;
                #endregion
            }
            // The popup appears only while the global showUpdateMessage setting is true.
            if ( SearchEngineGlobalSettings.getInstance().showUpdateMessage.get() ) {
                UpdateMessagePopup popup = new UpdateMessagePopup(message, releaseNotes, Util.getMainExecutableVersion(displayName: true));
                if ( popup.ShowDialog( Instance ) == DialogResult.Yes ) {
                    update( url );
                }
                // Written after every shown dialog, whatever the answer. Ticking the do-not-show
                // box stores false and suppresses later popups.
                SearchEngineGlobalSettings.getInstance().showUpdateMessage.set( !popup.DoNotShowThisMessageAgain );
                popup.Dispose();
            }
        }

        public static void update(string url) {
            // Builds the local file name from the last path segment of url and keeps the leading
            // slash. For a\b\setup.exe the text becomes a/b/setup.exe, and tmp becomes /setup.exe,
            // which is appended to the updates folder. A url with no slash makes LastIndexOf
            // return -1, and Substring then throws ArgumentOutOfRangeException.
            string tmp = url.Replace( "\\", "/" );
            tmp = tmp.Substring( tmp.LastIndexOf( "/" ) );
            string downloadPath = Util.getSoftwareUpdatesPath() + tmp;
            UpdateDownloaderForm dler = new UpdateDownloaderForm( url, downloadPath, Instance) {
                Icon = Instance.Icon             
            };
            dler.StartDownload();
        }

        /// <summary>
        /// Always allows the form to close, whatever the reason.
        /// </summary>
        public bool prepareForClosing(CloseReason closeReason) {
            return true;
        }

        private void mainGUIPanel_SelectedPageChanged(object sender, SelectedPageChangedEventArgs e) {
            // Going to Review copies the report's active experiment only when Report was the
            // previous page. Going to Report from any page copies all experiments from Review
            // together with its active index.
            if ( e.newPage == reviewPanel) {
                if (e.lastPage == reportPanel ) {
                    //new one selected, while before report is selected
                    //need to transfer selected data                    
                    reviewPanel.setActiveExperimentTab( reportPanel.getActiveExperiment() );
                }
            } else if ( e.newPage == reportPanel ) {
                //new one selected, while before review is selected
                //need to transfer selected data                
                reportPanel.setReportViewTabs(reviewPanel.getAllExperiments(), reviewPanel.getActiveExperimentIndex() );
            }
        }
    }
}
