/*
 * Hosts every panel of a set of AExperimentReport objects for one experiment as tabs of a
 * VersionedPageView, and keeps them in step with that experiment. The constructor subscribes to
 * the experiment's change and lock events, builds the tabs through initReports and titles the page
 * with the experiment's date name. A change only sets needsUpdate, while a lock change also calls
 * tryReset, which rebuilds and resets the reports when the experiment is unlocked and marked
 * changed and otherwise just refreshes them. Focus calls and disposal are passed on to every
 * report, and disposal also drops the event subscriptions.
 */
using GuiTemplates.VersionedViews;
using System;
using SearchEngine_GUI.Report_Perspective.ReportTypes;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using SearchEngine_TransferObjects;
using SearchEngineEnvironmentUtil;

namespace SearchEngine_GUI.Report_Perspective
{
    internal class ReportPage : RadPageViewPage
    {
        /// <summary>
        /// The page disposes these reports in dispose, so they should not be shared with another
        /// page.
        /// </summary>
        AExperimentReport[] reports;
        Experiment experiment;
        /// <summary>
        /// Set by either experiment event and cleared only after a rebuild in tryReset.
        /// </summary>
        bool needsUpdate;
        VersionedPageView reportTypesPageView = new VersionedPageView(Util.SOFTWAREVERSION, StripViewAlignment.Top);

        public ReportPage(Experiment experiment, AExperimentReport[] reports)
        {
            this.experiment = experiment;
            // Removing before adding keeps at most one subscription of each handler from this
            // page.
            this.experiment.ExperimentChanged -= experiment_ExperimentChanged;
            this.experiment.ExperimentChanged += experiment_ExperimentChanged;
            this.experiment.ExperimentLockChanged -= experiment_ExperimentLockChanged;
            this.experiment.ExperimentLockChanged += experiment_ExperimentLockChanged;

            reportTypesPageView.Dock = DockStyle.Fill;
            reportTypesPageView.ViewElement.ShowItemCloseButton = false;
            this.reports = reports;
            RadPageViewStripElement elem = reportTypesPageView.ViewElement as RadPageViewStripElement;
            // Tabs are moved to the bottom with all strip buttons shown, although the view was
            // created with Top alignment.
            elem.StripAlignment = Telerik.WinControls.UI.StripViewAlignment.Bottom;
            elem.StripButtons = Telerik.WinControls.UI.StripViewButtons.All;
            this.Controls.Add(reportTypesPageView);
            this.BackColor = MasterForm.BACKCOLOR;
            reportTypesPageView.BackColor = MasterForm.BACKCOLOR;
            reportTypesPageView.ViewElement.BackColor = MasterForm.BACKCOLOR;
            reportTypesPageView.Padding = new Padding(1, 0, 0, 0);
            initReports();
            this.Text = experiment.ExperimentDateName;
        }

        private void initReports()
        {
            // Each call starts from an empty tab list and binds each report before asking for its
            // panels; for ExperimentTableReport setExperiment acts only once and getPanels returns
            // the same panel, so a rebuild moves that panel into a new page.
            this.reportTypesPageView.Pages.Clear();
            foreach (AExperimentReport report in this.reports)
            {
                report.setExperiment(experiment);
                AReportTypePanel[] panels = report.getPanels();
                for (int i = 0; i < panels.Length; i++)
                {
                    RadPageViewPage page = new RadPageViewPage();
                    page.Controls.Add(panels[i]);
                    page.Text = panels[i].ReportName;
                    this.reportTypesPageView.Pages.Add(page);
                }
            }
            // A content border is drawn only with two or more tabs; with one or none its width is
            // 0.
            if (this.reportTypesPageView.Pages.Count > 1)
            {
                this.reportTypesPageView.ViewElement.ContentArea.BorderWidth = 1;
            }
            else
            {
                this.reportTypesPageView.ViewElement.ContentArea.BorderWidth = 0;
            }
        }

        private void resetReports()
        {
            foreach (AExperimentReport report in this.reports)
            {
                report.Reset();
            }
        }

        private void refreshReports()
        {
            foreach (AExperimentReport report in this.reports)
            {
                report.Refresh();
            }
        }

        void experiment_ExperimentChanged(object sender, ExperimentChangedEventArgs e)
        {
            // Only marks the page stale; the rebuild waits for the next tryReset call.
            needsUpdate = true;
        }

        void experiment_ExperimentLockChanged(object sender, ExperimentLockChangedEventArgs e)
        {
            needsUpdate = true;
            // tryReset itself moves to the UI thread when called off it.
            tryReset();
        }

        public Experiment getExperiment()
        {
            return this.experiment;
        }

        public void dispose()
        {
            // Unsubscribing keeps the experiment from calling into this page after disposal.
            this.experiment.ExperimentChanged -= experiment_ExperimentChanged;
            this.experiment.ExperimentLockChanged -= experiment_ExperimentLockChanged;
            foreach (AExperimentReport report in this.reports)
            {
                report.dispose();
            }
        }

        /// <summary>
        /// Disposing the page, as ReportView does when it replaces or removes it, also detaches it
        /// from the experiment and disposes its reports.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                dispose();
            }
            base.Dispose(disposing);
        }

        public void tryReset()
        {
            // Called from a thread other than the control's, the method queues itself with
            // BeginInvoke and returns at once, so the work below runs on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(tryReset));
                return;
            }
            // Rebuild only when unlocked and stale: a change while locked leaves needsUpdate true,
            // and the unlock event that follows rebuilds. Tabs are rebuilt before the reports are
            // reset, and the flag is cleared last.
            if (!experiment.isLocked() && needsUpdate)
            {
                this.initReports();
                this.resetReports();
                this.needsUpdate = false;
            }
            else
            {
                // Locked or unchanged experiments only get their reports refreshed.
                this.refreshReports();
            }
        }

        internal void LostFocus()
        {
            foreach (AExperimentReport report in this.reports)
            {
                report.lostFocus();
            }
        }

        /// <summary>
        /// Stops at the first report that returns false, so later reports are not asked; with no
        /// reports the answer is true.
        /// </summary>
        internal bool LoosingFocus()
        {
            bool result = true;
            foreach (AExperimentReport report in this.reports)
            {
                result = report.loosingFocus();
                if (!result)
                {
                    break;
                }
            }
            return result;
        }
    }
}
