/*
 * Defines the contract the report page uses for a report: binding to an experiment, supplying tab
 * panels, reset, refresh, disposal and focus hooks whose defaults allow focus loss and do nothing.
 * AReportTypePanel is a borderless panel that fills its parent and carries the tab title.
 * ExperimentTableReport is a data table report: on its first setExperiment it builds a
 * ReportPanel3 pivoted on SuperRun, read-only when the experiment is locked, inside its single
 * panel. While the report panel processes an entry, static handlers load the PSMs of each SuperRun
 * before and clear them from memory after, serialised by one static lock.
 */
using System.Windows.Forms;
using SearchEngine_TransferObjects;
using Telerik.WinControls.UI;
using ReportManager.GUIElements.ReportView;
using SearchEngineEnvironmentUtil;
using ReportableInterface;
using EnvironmentVariables;
using GuiTemplates;
using GuiTemplates.VersionedViews;
using ProcessLayer.AdvancedFilters;
using System.Drawing;
using System.Collections.Generic;
using System;
using SearchEngineProcessLayer.Caching;
using ProteomicsTools.SpeclibCaching;
using System.Collections.Concurrent;
using Util = SearchEngineEnvironmentUtil.Util;

namespace SearchEngine_GUI.Report_Perspective.ReportTypes
{
    public abstract class AExperimentReport
    {
        public abstract String getName();
        public abstract void Reset();
        public abstract void setExperiment(Experiment exp);
        public abstract void dispose();
        public abstract AReportTypePanel[] getPanels();
        /// <summary>
        /// The default lets focus move away; returning false makes ReportPage.LoosingFocus stop and
        /// return false.
        /// </summary>
        public virtual bool loosingFocus()
        {
            return true;
        }

        public virtual void lostFocus()
        {

        }
        public virtual void Refresh() { }
    }

    public class AReportTypePanel : RadPanel
    {
        private string name;

        /// <summary>
        /// The name is fixed at construction and returned as ReportName, which ReportPage uses as
        /// the tab text.
        /// </summary>
        public AReportTypePanel(string name)
            : base()
        {
            this.Dock = DockStyle.Fill;
            this.PanelElement.PanelBorder.Width = 0;
            this.name = name;
        }

        public string ReportName
        {
            get { return this.name; }
        }
    }

    public class ExperimentTableReport : AExperimentReport
    {
        /// <summary>
        /// Created with the report and returned by every getPanels call, so the same panel instance
        /// is reused across tab rebuilds.
        /// </summary>
        AReportTypePanel parentPanel = new AReportTypePanel("Data Table");
        private ReportPanel3 reportPanel;
        private Experiment experiment;
        /// <summary>
        /// Leaves the report unbound; ReportPage binds it later through setExperiment.
        /// </summary>
        public ExperimentTableReport()
        { }

        public ExperimentTableReport(Experiment exp)
        {
            this.setExperiment(exp);
        }
        public override void setExperiment(Experiment exp)
        {
            // Only the first experiment is taken: later calls, with the same or another
            // experiment, change nothing, so the panel stays built for the first one.
            if (this.experiment == null)
            {
                int maxRow = Util.getMaximumReportRowCount();
                this.parentPanel.Controls.Clear();
                this.experiment = exp;

                ReportConsumerInfo info = new ReportConsumerInfo(Util.SOFTWAREVERSION, IconHandler.getIconFromResource(IconHandler.SEARCH_KEY), Util.getReportSchemaDirPath(), ReportFormat.Normal, maxRow);
                Type pivotType = typeof(SuperRun);
                info.PivotType = pivotType;

                ReportDisplayMode displayMode = ReportDisplayMode.ReadWrite;
                // The mode is fixed from the lock state at this moment; later lock changes reach
                // this report only through Reset and Refresh.
                if (exp.isLocked())
                {
                    displayMode = ReportDisplayMode.ReadOnly;
                }

                // Indexer assignment on a fresh dictionary maps each of the four icon keys to its
                // icon from resources.
                Dictionary<string, Icon> customIcons = new Dictionary<string, Icon>();
                customIcons[IconHandler.REPORTVIEW_ICO_KEY] = IconHandler.getIconFromResource(IconHandler.REPORTVIEW_ICO_KEY);
                customIcons[IconHandler.REPORT_ELUTIONGROUP_ICO_KEY] = IconHandler.getIconFromResource(IconHandler.REPORT_ELUTIONGROUP_ICO_KEY);
                customIcons[IconHandler.REPORT_RUN_ICO_KEY] = IconHandler.getIconFromResource(IconHandler.REPORT_RUN_ICO_KEY);
                customIcons[IconHandler.REPORT_TRANSITIONGROUP_ICO_KEY] = IconHandler.getIconFromResource(IconHandler.REPORT_TRANSITIONGROUP_ICO_KEY);

                reportPanel = new ReportPanel3(exp, info, new ReportProcessPipeline(), displayMode, exp.ExperimentDateName);
                this.reportPanel.setCustomIcons(customIcons);
                // Detach-then-attach keeps one subscription of each static handler on this panel.
                reportPanel.EntryProcessing -= reportPanel_EntryProcessing;
                reportPanel.EntryProcessing += reportPanel_EntryProcessing;
                reportPanel.EntryProcessed -= reportPanel_EntryProcessed;
                reportPanel.EntryProcessed += reportPanel_EntryProcessed;
                reportPanel.PanelElement.PanelBorder.Width = 0;
                reportPanel.Dock = DockStyle.Fill;
                // The report panel is wrapped in a NoInternalBordersPanel before going into
                // parentPanel, which was cleared above.
                NoInternalBordersPanel p = new NoInternalBordersPanel();
                p.Controls.Add(reportPanel);
                this.parentPanel.Controls.Add(p);
            }
        }

        /// <summary>
        /// Static, so loading and clearing of PSMs is serialised across every ExperimentTableReport
        /// instance, not just this one.
        /// </summary>
        static object LOCK = new object();

        internal static void reportPanel_EntryProcessing(object sender, EntryProcessEventArgs e)
        {
            // Other processed objects are ignored; only SuperRun entries have their PSMs loaded,
            // with null as the second argument.
            if (e.ProcessedObject is SuperRun)
            {
                SuperRun sr = (SuperRun)e.ProcessedObject;
                lock (LOCK)
                {
                    StoreManager.LoadPSMs(sr, null);
                }
            }
        }

        internal static void reportPanel_EntryProcessed(object sender, EntryProcessEventArgs e)
        {
            if (e.ProcessedObject is SuperRun)
            {
                SuperRun sr = (SuperRun)e.ProcessedObject;
                lock (LOCK)
                {
                    // Paired with the load above so PSMs stay in memory only while the entry is
                    // processed.
                    StoreManager.ClearPSMsFromRAM(sr);
                }
            }
        }

        public override string getName()
        {
            return "Data Table";
        }

        public override void dispose()
        {
            this.reportPanel.dispose();
            this.experiment = null;
        }

        public override void Reset()
        {
            // Resets in order: removes a blank page, reloads the grid, then renames the meta
            // report to the experiment's current date name, which may differ from the name given
            // at construction.
            this.reportPanel.removeBlankPage();
            this.reportPanel.reloadReportDataGrid();
            this.reportPanel.resetMetaReportName(this.experiment.ExperimentDateName);
        }

        public override void Refresh()
        {
            // reportPanel is null until setExperiment has run, so Refresh then only makes the base
            // call.
            if (this.reportPanel != null)
            {
                this.reportPanel.reLoadSchemaListBox();
                this.reportPanel.reApplyFilters();
            }
            base.Refresh();
        }

        public override AReportTypePanel[] getPanels()
        {
            return new AReportTypePanel[] { this.parentPanel };
        }

        public override void lostFocus()
        {
            // Same null guard as Refresh: an unbound report has nothing to deactivate.
            if (this.reportPanel != null)
            {
                reportPanel.deactivateReport();
            }
        }

        public override bool loosingFocus()
        {
            if (this.reportPanel != null)
            {
                // The popup's result decides whether focus may leave; without a panel the base
                // default of true is used.
                return reportPanel.showSaveSchemaPopup();
            }
            else
            {
                return base.loosingFocus();
            }
        }
    }
}
