/*
 * Shows one report tab per analysed experiment, or a mock report panel when there are none.
 * setReportViewTabs matches the incoming experiments to the tabs by index, replacing a tab when
 * its experiment differs, is locked or has changed report columns. It keeps reportPageList in the
 * same order as the tabs. It also subscribes to each experiment's lock event so that
 * e_ExperimentLockChanged can reset the matching pages. Switching tabs, or leaving the view, first
 * asks the current page, or the mock panel's save-schema popup, whether it may lose focus.
 * Resizing keeps the empty label and the mock panel inset within the tab view.
 */
using GuiTemplates;
using GuiTemplates.BGSGUIDesign;
using ProteomicsTransferObjects;
using ReportManager;
using ReportManager.GUIElements.ReportView;
using SearchEngine_GUI.Report_Perspective.ReportTypes;
using SearchEngine_TransferObjects;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngineEnvironmentUtil;
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI.Report_Perspective
{
    public class ReportView : TELVOTROMenuPanel
    {
        /// <summary>
        /// The last page taken from reportPageList in setReportViewTabs; the unchanged-experiment
        /// case resets it.
        /// </summary>
        private ReportPage currReportPage;
        private readonly RadPageView experimentTabPanel = new RadPageView();
        /// <summary>
        /// Kept index-parallel to experimentTabPanel.Pages by updateReportPanelList and remove.
        /// </summary>
        private readonly System.Collections.Generic.List<ReportPage> reportPageList = new System.Collections.Generic.List<ReportPage>();
        /// <summary>
        /// Overlays the tab view while it has no pages; it is removed from Controls once the mock
        /// panel is built.
        /// </summary>
        private readonly RadLabel emptyLabel = new RadLabel();
        /// <summary>
        /// Built together with mockPanel by showMockPage(true); the null checks elsewhere test
        /// mockPanel but call this panel.
        /// </summary>
        private ReportPanel3 mockReportPanel;
        private RadPanel mockPanel;

        public ReportView()
        {
            // main panel
            Name = "ReportPanel";
            Size = new Size(950, 616);
            PanelElement.PanelBorder.Width = 0;

            experimentTabPanel.Dock = DockStyle.Fill;
            experimentTabPanel.ViewElement.ShowItemCloseButton = false;
            ((RadPageViewStripElement) experimentTabPanel.ViewElement).StripButtons = StripViewButtons.Scroll;
            experimentTabPanel.ViewElement.ContentArea.BackColor = TemplateColors.BACKCOLOR;
            experimentTabPanel.BackColor = MasterForm.BACKCOLOR;
            Controls.Add(experimentTabPanel);
            experimentTabPanel.SelectedPageChanged += experimentTabPanel_SelectedPageChanged;
            experimentTabPanel.SelectedPageChanging += experimentTabPanel_SelectedPageChanging;
            
            SizeChanged += ReportPanel_SizeChanged;
            experimentTabPanel.ViewElement.ContentArea.BackColor = TemplateColors.BACKCOLOR;
            experimentTabPanel.ViewElement.BackColor = TemplateColors.SELECTIONCOLOR;

            emptyLabel.Text = "Please load mass spectrometer raw files in the review perspective to generate a report...";
            emptyLabel.BackColor = TemplateColors.BACKCOLOR;
            emptyLabel.TextAlignment = ContentAlignment.MiddleCenter;
            Controls.Add(emptyLabel);
            // The tab view was added first, so the label must be brought to the front to overlay
            // it.
            emptyLabel.BringToFront();
            // AutoSize is turned off so that the size set in ReportPanel_SizeChanged takes effect.
            emptyLabel.AutoSize = false;
        }

        public void experimentTabPanel_SelectedPageChanged(object sender, EventArgs e)
        {
            // This is recomputed on every selection change, so the label reappears after the last
            // tab is removed.
            emptyLabel.Visible = experimentTabPanel == null || experimentTabPanel.Pages.Count == 0;
            // The cast holds because this class only ever adds ReportPage instances to the tab
            // view.
            var selPage = (ReportPage) experimentTabPanel.SelectedPage;
            if (selPage != null)
            {
                selPage.tryReset();
            }
        }

        /// <summary>
        /// While this event runs, SelectedPage is still the outgoing page. If that page refuses to
        /// lose focus, the switch is cancelled and the page stays selected. With no tabs, the mock
        /// panel's save-schema popup decides instead.
        /// </summary>
        private void experimentTabPanel_SelectedPageChanging(object sender, RadPageViewCancelEventArgs e)
        {
            if ((experimentTabPanel != null) && (experimentTabPanel.Pages.Count > 0))
            {
                var selPage = (ReportPage) experimentTabPanel.SelectedPage;
                if (selPage != null)
                {
                    if (selPage.LoosingFocus())
                    {
                        selPage.LostFocus();
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            else if ((mockPanel != null) && !mockReportPanel.showSaveSchemaPopup())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Applies the same decision to leaving the whole view: ask the selected tab first, then
        /// the mock panel, and only otherwise fall back to the base panel.
        /// </summary>
        public override bool LoosingFocus()
        {
            if ((experimentTabPanel != null) && (experimentTabPanel.Pages.Count > 0))
            {
                return (((ReportPage) experimentTabPanel.SelectedPage)).LoosingFocus();
            }
            return (mockPanel != null ? mockReportPanel.showSaveSchemaPopup() : base.LoosingFocus());
        }

        private void ReportPanel_SizeChanged(object sender, EventArgs e)
        {
            // The label is inset 50 px on each side; for example, a 950x616 tab view at (0,0)
            // gives a label at (50,50) sized 850x516.
            emptyLabel.Location = new Point(experimentTabPanel.Left + 50, experimentTabPanel.Top + 50);
            emptyLabel.Size = new Size(experimentTabPanel.Width - 100, experimentTabPanel.Height - 100);

            if (mockPanel != null)
            {
                // The mock panel is inset 6 px left, right and bottom and 24 px from the top (30 =
                // 24 + 6), so 950x616 gives (6,24) and 938x586.
                mockPanel.Location = new Point(experimentTabPanel.Left + 6, experimentTabPanel.Top + 24);
                mockPanel.Size = new Size(experimentTabPanel.Width - 12, experimentTabPanel.Height - 30);
            }
        }

        // add new report types here
        private System.Collections.Generic.List<AExperimentReport> getReportTypes()
        {
            // New instances are built on every call, so each ReportPage gets its own report
            // objects.
            var reportTypes =
                new System.Collections.Generic.List<AExperimentReport>
                {
                    new ExperimentTableReport()
                };

            return reportTypes;
        }

        internal void setReportViewTabs(Experiment[] analysedExperiments, int activeExperimentIndex)
        {
            // A null or empty array shows the mock panel instead. Tabs past the end of a shorter
            // array are left in place; remove drops them one at a time.
            if ((analysedExperiments != null) && (analysedExperiments.Length > 0))
            {
                showMockPage(false);
                for (int i = 0; i < analysedExperiments.Length; i++)
                {
                    Experiment anExperiment = analysedExperiments[i];
                    Experiment usedExperiment;
                    // When no page exists yet at i, a fresh Experiment stands in for the
                    // comparison. Only if it does not equal anExperiment does the code reach the
                    // branch that appends a new tab.
                    if (i < reportPageList.Count)
                    {
                        currReportPage = (reportPageList[i]);
                        usedExperiment = currReportPage.getExperiment();
                    }
                    else
                    {
                        usedExperiment = new Experiment();
                    }

                    RadPageViewPage p;
                    if ((anExperiment != null) && usedExperiment.Equals(anExperiment))
                    {
                        if (anExperiment.isLocked())
                        {
                            // Removing the handler before adding it keeps at most one subscription
                            // from this view, however often the tabs are rebuilt.
                            anExperiment.ExperimentLockChanged -= e_ExperimentLockChanged;
                            anExperiment.ExperimentLockChanged += e_ExperimentLockChanged;
                            // A locked experiment gets a page titled with its date name in place
                            // of a regular report page.
                            p = getNewBlankPage(anExperiment);
                            updateReportPanelList(p, i);
                            // Inserting the new page at i and then removing and disposing the old
                            // one, now at i + 1, replaces the tab in place. Tab positions and the
                            // count stay the same.
                            experimentTabPanel.Pages.Insert(i, p);
                            RadPageViewPage oldPage = experimentTabPanel.Pages[i + 1];
                            experimentTabPanel.Pages.RemoveAt(i + 1);
                            oldPage.Dispose();
                        }
                        else if (anExperiment.reportColumnChanged)
                        {
                            // The flag is cleared so that the next call does not rebuild this page
                            // again.
                            anExperiment.reportColumnChanged = false;
                            anExperiment.ExperimentLockChanged -= e_ExperimentLockChanged;
                            anExperiment.ExperimentLockChanged += e_ExperimentLockChanged;
                            p = new ReportPage(anExperiment, getReportTypes().ToArray());
                            updateReportPanelList(p, i);
                            experimentTabPanel.Pages.Insert(i, p);
                            RadPageViewPage oldPage = experimentTabPanel.Pages[i + 1];
                            experimentTabPanel.Pages.RemoveAt(i + 1);
                            oldPage.Dispose();
                        }
                        else
                        {
                            // The experiment is unchanged, so the existing page is only reset.
                            if (currReportPage != null)
                            {
                                currReportPage.tryReset();
                            }
                        }

                        if (i == activeExperimentIndex)
                        {
                            experimentTabPanel.SelectedPage = experimentTabPanel.Pages[i];
                        }
                    }
                    else if ((anExperiment != null) && !usedExperiment.Equals(anExperiment))
                    {
                        if (anExperiment.isLocked())
                        {
                            anExperiment.ExperimentLockChanged -= e_ExperimentLockChanged;
                            anExperiment.ExperimentLockChanged += e_ExperimentLockChanged;
                            p = getNewBlankPage(anExperiment);
                            updateReportPanelList(p, i);
                            if (i < experimentTabPanel.Pages.Count)
                            {
                                experimentTabPanel.Pages.Insert(i, p);
                                RadPageViewPage oldPage = experimentTabPanel.Pages[i + 1];
                                experimentTabPanel.Pages.RemoveAt(i + 1);
                                oldPage.Dispose();
                            }
                            else
                            {
                                experimentTabPanel.Pages.Add(p);
                            }
                        }
                        else
                        {
                            anExperiment.reportColumnChanged = false;
                            anExperiment.ExperimentLockChanged -= e_ExperimentLockChanged;
                            anExperiment.ExperimentLockChanged += e_ExperimentLockChanged;
                            p = new ReportPage(anExperiment, getReportTypes().ToArray());
                            updateReportPanelList(p, i);
                            if (i < experimentTabPanel.Pages.Count)
                            {
                                experimentTabPanel.Pages.Insert(i, p);
                                RadPageViewPage oldPage = experimentTabPanel.Pages[i + 1];
                                experimentTabPanel.Pages.RemoveAt(i + 1);
                                oldPage.Dispose();
                            }
                            else
                            {
                                experimentTabPanel.Pages.Add(p);
                            }
                        }

                        if (i == activeExperimentIndex)
                        {
                            // The new page p is selected directly, because when it was appended
                            // its index came from Pages.Add.
                            experimentTabPanel.SelectedPage = p;
                        }
                    }
                }
            }
            else
            {
                showMockPage(true);
            }
        }

        /// <summary>
        /// Out-of-range indexes are ignored. Otherwise the list entry and the tab at the same index
        /// are both removed, so the two stay parallel, and the tab is disposed.
        /// </summary>
        public void remove(int index)
        {
            if ((index >= 0) && (experimentTabPanel.Pages.Count > index))
            {
                reportPageList.RemoveAt(index);
                RadPageViewPage aPage = experimentTabPanel.Pages[index];
                var rPage = (ReportPage) experimentTabPanel.Pages[index];
                experimentTabPanel.Pages.RemoveAt(index);
                aPage.Dispose();
            }
        }

        private ReportPage getNewBlankPage(Experiment e)
        {
            // Used for locked experiments; it differs from a regular report page only in taking
            // its tab text from ExperimentDateName.
            return new ReportPage(e, getReportTypes().ToArray())
            {
                Text = e.ExperimentDateName
            };
        }

        private void updateReportPanelList(RadPageViewPage page, int i)
        {
            // Overwrites the entry at i when it exists and appends when i equals the count.
            // Inserting past the end throws, so callers fill indexes in ascending order.
            if (page is ReportPage)
            {
                if (reportPageList.Count > i)
                {
                    reportPageList.RemoveAt(i);
                }
                reportPageList.Insert(i, (ReportPage) page);
            }
        }

        public Experiment getActiveExperiment()
        {
            // Returns null while no tab is selected.
            if (experimentTabPanel.SelectedPage != null)
            {
                return (((ReportPage) experimentTabPanel.SelectedPage)).getExperiment();
            }
            return null;
        }

        private void showMockPage(bool show)
        {
            // The mock panel is built at most once. Calling with false before it exists does
            // nothing.
            if (mockPanel == null)
            {
                if (show)
                {
                    // The chain built here is minimal: one fragment ion in one PSM, in a fragment
                    // group on channel 0 of one precursor, inside one SuperRun inside one
                    // Experiment. This gives ReportPanel3 a complete hierarchy to lay out.
                    var mockFIon = new SlimFragmentIon();


                    var mockPCmeta = new PrecursorMeta("Mock.2");
                    var mockPc = new Precursor(mockPCmeta);


                    var mockFG = new FragmentGroup(mockPc.Meta.getChannelMeta(0, true));


                    var mockPSM = new PSM();


                    mockPc.addChannel(mockFG);
                    mockFG.addPSM(mockPSM);
                    mockPSM.addFragment(mockFIon);


                    var mockRUN = new SuperRun();

                    mockRUN.addPrecursor(mockPc);

                    var mockEXP = new Experiment();
                    mockEXP.addRun(mockRUN);

                    var reportConsumerInfo = new ReportConsumerInfo(Util.SOFTWAREVERSION, IconHandler.getIconFromResource(IconHandler.SEARCH_KEY),
                        Util.getReportSchemaDirPath(), ReportableInterface.ReportFormat.Excel,
                        Util.getMaximumReportRowCount(), false, false);
                    // The report pivots on SuperRun rows.
                    reportConsumerInfo.PivotType = typeof (SuperRun);

                    // Export is the default mode; a locked experiment switches it to TransferToQC.
                    ReportDisplayMode mode = ReportDisplayMode.Export;
                    if (mockEXP.isLocked())
                    {
                        mode=ReportDisplayMode.TransferToQC;
                    }
                    mockReportPanel= new ReportPanel3(mockEXP, reportConsumerInfo, new ProcessLayer.AdvancedFilters.ReportProcessPipeline(), mode , "MyExperiment");
                    mockReportPanel.Dock = DockStyle.Fill;
                    mockPanel= new RadPanel();
                    NoInternalBordersPanel pp = new NoInternalBordersPanel();
                    pp.Dock = DockStyle.Fill;
                    pp.Controls.Add(mockReportPanel);
                    mockPanel.Controls.Add(pp);
                    mockPanel.Padding = new Padding(1);
                    mockPanel.PanelElement.PanelBorder.ForeColor = TemplateColors.BORDER_DARK;
                    // Once the mock panel exists it takes the empty label's place, so the label is
                    // no longer shown.
                    Controls.Remove(emptyLabel);
                    Controls.Add(mockPanel);
                }
            }
            if (mockPanel != null)
            {
                mockPanel.Visible = show;
                mockPanel.BringToFront();
                // The handler ignores its arguments, so calling it directly reapplies the insets
                // to the now visible or hidden panel.
                ReportPanel_SizeChanged(null, null);
            }
        }

        /// <summary>
        /// The sender is the experiment whose lock changed. Each report tab holding an equal
        /// experiment is reset, not replaced; setReportViewTabs swaps tabs on its next call.
        /// </summary>
        private void e_ExperimentLockChanged(object sender, ExperimentLockChangedEventArgs e)
        {
            if( experimentTabPanel.Pages.Count==0)
            {
                return;
            }   foreach (RadPageViewPage page in experimentTabPanel.Pages)
            {
                if (page is ReportPage)
                {
                    Experiment exp = ((ReportPage) page).getExperiment();
                    if (exp.Equals((Experiment)sender))
                    {
                        ((ReportPage) page).tryReset();
                    }
                }
            }
        }
    }
}
