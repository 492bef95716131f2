/*
 * Hosts a plotting panel that fills this split panel and registers, for each tree node type, an
 * upper and a lower dropdown of plots. The constructor creates the designer container, then
 * InitGUI styles the border and registers every dropdown before the plotting panel is added to the
 * controls. After that, setSelection and refresh pass straight through to the plotting panel,
 * while observer messages are ignored.
 */
using GuiTemplates;
using ObserverLib;
using ProcessLayer;
using SearchEngine_TransferObjects;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer.Pipeline;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Util = SearchEngineEnvironmentUtil.Util;

namespace SearchEngine_GUI.Review_Perspective
{
    /// <summary>
    /// Result side of the review split: plot dropdowns chosen by the type of the selected tree
    /// node.
    /// </summary>
    public class NewResultPanel : SplitPanelTemplate, ObserverLib.IObserver
    {
        /// <summary>
        /// Created at field initialization, so it already exists when the constructor calls
        /// InitGUI.
        /// </summary>
        private GuiPlottingPanel plottingPanel = new GuiPlottingPanel(Util.SOFTWAREVERSION, Orientation.Horizontal);

        private AbstractPipeline pipeline;

        #region Designer
        /// <summary>
        /// Created by InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        public NewResultPanel()
            : base()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so components exists before any GUI setup.
            InitGUI();
        }
        #region/Designer
        /// <summary>
        /// Builds the main search result panel.
        /// </summary>
        public void InitGUI()
        {
            this.SplitPanelElement.Border.ForeColor = TemplateColors.BORDER_DARK;

            this.plottingPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.initPlottingFramework();
            this.Controls.Add(this.plottingPanel);
        }
        #endregion\Designer

        #region event handling
        public void setSelection(RadTreeNode node)
        {
            // The node is forwarded unchanged, and choosing the dropdowns for its type is left to
            // the plotting panel.
            this.plottingPanel.setSelection(node);
        }


        #endregion\event handling

        /// <summary>
        /// The body is empty, so any message from an observed subject is dropped.
        /// </summary>
        public void notify(ObserverMessage message)
        {
        }

        /// <summary>
        /// Each node type gets an upper and a lower dropdown sharing one list of plots; the lower
        /// one starts on the second entry.
        /// </summary>
        private void initPlottingFramework()
        {
            //Experiment
            PlottingDropDownList expUpper = plottingPanel.addNewContextDropDownMenu<NodeObjects.ExperimentNode>("Upper Panel");
            PlottingDropDownList expLower = plottingPanel.addNewContextDropDownMenu<NodeObjects.ExperimentNode>("Lower Panel");
            List<PlottingSelectionItem> list0 = new List<PlottingSelectionItem>();
            list0.Add(new Plots.ExperimentLogPlottable());
            list0.Add(new Plots.ExperimentSummaryPlottable());
            // Both dropdowns get the same plottable objects, so any state a plottable keeps is
            // shared between the upper and lower panel.
            expUpper.AddRange(list0);
            expLower.AddRange(list0);
            // Index 1 is ExperimentSummaryPlottable, so the lower panel opens on the summary.
            expLower.SelectedIndex = 1;

            //SuperRun
            PlottingDropDownList superRunUpper = plottingPanel.addNewContextDropDownMenu<NodeObjects.SuperRunNode>("Upper Panel");
            PlottingDropDownList superRunLower = plottingPanel.addNewContextDropDownMenu<NodeObjects.SuperRunNode>("Lower Panel");
            List<PlottingSelectionItem> list = new List<PlottingSelectionItem>();
            list.Add(new Plots.SuperRunSummaryPlottable());
            list.Add(new Plots.TICChromatogram());
            // The two mass calibration entries differ only in the constructor flag.
            list.Add(new Plots.MassCalibrationPlottable(true));
            list.Add(new Plots.MassCalibrationPlottable(false));
            list.Add(new Plots.PSMsPerSearchPlottable());
            list.Add(new Plots.FeaturesPerScanPlottable());
            list.Add(new Plots.SearchSpaceSummaryPlottable());
            list.Add(new Plots.MatchesPerScanBlockPlottable());


            superRunUpper.AddRange(list);
            superRunLower.AddRange(list);
            // Index 1 is TICChromatogram, the second entry of the shared list.
            superRunLower.SelectedIndex = 1;

            //Precursor
            PlottingDropDownList precursorUpper   = plottingPanel.addNewContextDropDownMenu<NodeObjects.PrecursorNode>("Upper Panel");
            PlottingDropDownList precursorLower = plottingPanel.addNewContextDropDownMenu<NodeObjects.PrecursorNode>("Lower Panel");
            List<PlottingSelectionItem> list2 = new List<PlottingSelectionItem>();
            //1
            list2.Add(new Plots.ProteinCoveragePlottable());
            precursorUpper.AddRange(list2);
            precursorLower.AddRange(list2);
            // The precursor list holds one entry: both panels start on it, and it is shown once.
            precursorLower.SelectedIndex = 0;
        }

        public void refresh()
        {
            // Only forwards to the plotting panel.
            this.plottingPanel.refresh();
        }

        protected override void Dispose(bool disposing)
        {
            // components is null unless InitializeComponent ran, hence the check.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Base disposal runs on both paths, after the container is disposed when there is one.
            base.Dispose(disposing);
        }


        #region Code needed to make Designer work - should never be used
        /// <summary>
        /// Creates only the components container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion\Code needed to make Designer work 
    }
}
