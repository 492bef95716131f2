/*
 * Shows one Run's results in a review pane: a plotting panel on top whose context dropdown offers
 * five plots, and a "Run results" group box below with caption labels and value labels for
 * execution times and result counts. The constructor builds everything once, first the control's
 * own settings in InitializeComponent and then the children in initGUI. Callers then pass a Run to
 * setRun, which hands it to the plotting panel and fills each value label. Any value label whose
 * data the Run or its experiment does not have yet is hidden. The same instance can be reused for
 * another Run, since each label setter sets visibility in both branches.
 */
using SearchEngine_GUI.Review_Perspective.Graphs;
using GuiTemplates;
using SearchEngine_TransferObjects;
using SearchEngineEnvironmentUtil;
using System.Drawing;
using System.Windows.Forms;

namespace SearchEngine_GUI.Review_Perspective
{
    public class RunResultView : UserControl
    {
        /// <summary>
        /// Container for designer-created components; Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// One ToolTip shared by the labels in the group box; each SetToolTip call registers one
        /// label with it.
        /// </summary>
        private ToolTip toolTip = new ToolTip();

        /// <summary>
        /// Created in initGUI rather than inline because it needs the software version and an
        /// orientation. It stays null until initGUI runs, so setPlots relies on the constructor
        /// having completed.
        /// </summary>
        private GuiPlottingPanel plottingPanel;
        /// <summary>
        /// Fixed-size host for the plotting panel; the panel docks to fill it, so the holder's size
        /// sets the plot area.
        /// </summary>
        private Telerik.WinControls.UI.RadPanel plotPanelHolder = new Telerik.WinControls.UI.RadPanel();

        private MatchesPerScanBlockPlot matchesPerScanBlockPlot = new MatchesPerScanBlockPlot();
        /// <summary>
        /// The two mass shift plots are the same type and differ only in the constructor flag, so
        /// each is registered as its own entry in the dropdown.
        /// </summary>
        private MassShiftPlot ms1MassShiftPlot = new MassShiftPlot(true);
        private MassShiftPlot ms2MassShiftPlot = new MassShiftPlot(false);
        private PSMsPerSearchPlot psmsPerSearchPlot = new PSMsPerSearchPlot();
        private ScoreHistogramPlot scoreHistogramPlot = new ScoreHistogramPlot();

        /// <summary>
        /// Caption labels (psm, strippedSeq, modPept, precursor and the three time captions) hold
        /// fixed text; the matching ResultLabel fields hold the values written by the set methods.
        /// </summary>
        private Telerik.WinControls.UI.RadLabel psmLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel strippedSeqLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel modPeptLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel precursorLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel precursorResultLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel modPeptResultLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel strippedSeqResultLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel psmResultLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel calibrationSearchTimeLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel firstSearchTimeLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel otherSearchesTimeLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel calibrationSearchTimeResultLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel firstSearchTimeResultLabel = new Telerik.WinControls.UI.RadLabel();
        private Telerik.WinControls.UI.RadLabel otherSearchesTimeResultLabel = new Telerik.WinControls.UI.RadLabel();
        /// <summary>
        /// Frame for all fourteen labels, placed directly below the plot holder.
        /// </summary>
        private GroupBoxTemplate runResultsGroupBox = new GuiTemplates.GroupBoxTemplate();
        /// <summary>
        /// Field initializers run before this body, so every label and plot already exists when
        /// initGUI configures them. InitializeComponent sets the control's own scaling and size
        /// before initGUI adds the children.
        /// </summary>
        public RunResultView()
        {
            InitializeComponent();
            initGUI();
        }

        /// <summary>
        /// Lays out everything in absolute pixel coordinates: the plot holder at (10,15) sized
        /// 1319x678 ends at y=693, and the group box starts at y=699, leaving a 6-pixel gap. The
        /// total extent of 1329x823 exceeds the 1076x525 set in InitializeComponent, which is why
        /// AutoScroll is enabled there.
        /// </summary>
        private void initGUI()
        {
            // plot panel holder..............................
            this.plotPanelHolder.Location = new System.Drawing.Point(10, 15);
            this.plotPanelHolder.Name = "plotPanelHolder";
            this.plotPanelHolder.Size = new System.Drawing.Size(1319, 678);
            this.plotPanelHolder.TabIndex = 3;

            // plottingPanel..................................
            plottingPanel = new GuiPlottingPanel(Util.SOFTWAREVERSION, System.Windows.Forms.Orientation.Horizontal);
            plottingPanel.Dock = DockStyle.Fill;
            plotPanelHolder.Controls.Add(plottingPanel);

            // add context dropdown menu (like a view dropdown menu) to plotting panel
            // first: add context dropdown menu
            PlottingDropDownList contextDD = plottingPanel.addNewContextDropDownMenu<Run>("Panel");

            // second: add items for each plot to the context dropdown menu
            contextDD.AddItem(matchesPerScanBlockPlot);
            contextDD.AddItem(ms1MassShiftPlot);
            contextDD.AddItem(ms2MassShiftPlot);
            contextDD.AddItem(psmsPerSearchPlot);
            contextDD.AddItem(scoreHistogramPlot);

            // psmLabel............................................................................
            this.psmLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.psmLabel.Location = new System.Drawing.Point(15, 29);
            this.psmLabel.Name = "psmLabel";
            this.psmLabel.Size = new System.Drawing.Size(34, 18);
            this.psmLabel.TabIndex = 0;
            this.psmLabel.Text = "Number of PSMs:";
            toolTip.SetToolTip(psmLabel, "Number of found PSMs (CMID-scan)");

            // strippedSeqLabel............................................................................
            this.strippedSeqLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.strippedSeqLabel.Location = new System.Drawing.Point(15, 54);
            this.strippedSeqLabel.Name = "strippedSeqLabel";
            this.strippedSeqLabel.Size = new System.Drawing.Size(34, 18);
            this.strippedSeqLabel.TabIndex = 1;
            this.strippedSeqLabel.Text = "Number of stripped sequences:";
            toolTip.SetToolTip(strippedSeqLabel, "The number of unique stripped sequences created from the PSMs");

            // modPeptLabel............................................................................
            this.modPeptLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.modPeptLabel.Location = new System.Drawing.Point(15, 79);
            this.modPeptLabel.Name = "modPeptLabel";
            this.modPeptLabel.Size = new System.Drawing.Size(34, 18);
            this.modPeptLabel.TabIndex = 2;
            this.modPeptLabel.Text = "Number of modified peptides:";
            toolTip.SetToolTip(modPeptLabel, "Number of unique modified peptides created from the PSMs");

            // precursorLabel............................................................................
            this.precursorLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.precursorLabel.Location = new System.Drawing.Point(15, 104);
            this.precursorLabel.Name = "precursorLabel";
            this.precursorLabel.Size = new System.Drawing.Size(34, 18);
            this.precursorLabel.TabIndex = 3;
            this.precursorLabel.Text = "Number of precursors:";
            toolTip.SetToolTip(precursorLabel, "The number of unique precursors (modified peptide+charge) created from the PSMs");

            // precursorResultLabel............................................................................
            this.precursorResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.precursorResultLabel.Location = new System.Drawing.Point(366, 104);
            this.precursorResultLabel.Name = "precursorResultLabel";
            this.precursorResultLabel.Size = new System.Drawing.Size(34, 18);
            this.precursorResultLabel.TabIndex = 7;
            this.precursorResultLabel.Text = "precursors";
            this.precursorResultLabel.Visible = false;

            // modPeptResultLabel............................................................................
            this.modPeptResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.modPeptResultLabel.Location = new System.Drawing.Point(366, 79);
            this.modPeptResultLabel.Name = "modPeptResultLabel";
            this.modPeptResultLabel.Size = new System.Drawing.Size(34, 18);
            this.modPeptResultLabel.TabIndex = 6;
            this.modPeptResultLabel.Text = "modified peptides";
            this.modPeptResultLabel.Visible = false;

            // strippedSeqResultLabel............................................................................
            this.strippedSeqResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.strippedSeqResultLabel.Location = new System.Drawing.Point(366, 54);
            this.strippedSeqResultLabel.Name = "strippedSeqResultLabel";
            this.strippedSeqResultLabel.Size = new System.Drawing.Size(34, 18);
            this.strippedSeqResultLabel.TabIndex = 5;
            this.strippedSeqResultLabel.Text = "stripped sequences";
            this.strippedSeqResultLabel.Visible = false;

            // psmResultLabel............................................................................
            this.psmResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.psmResultLabel.Location = new System.Drawing.Point(366, 29);
            this.psmResultLabel.Name = "psmResultLabel";
            this.psmResultLabel.Size = new System.Drawing.Size(34, 18);
            this.psmResultLabel.TabIndex = 4;
            this.psmResultLabel.Text = "PSMs";
            this.psmResultLabel.Visible = false;

            // calibrationSearchTimeLabel............................................................................
            this.calibrationSearchTimeLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.calibrationSearchTimeLabel.Location = new System.Drawing.Point(620, 29);
            this.calibrationSearchTimeLabel.Name = "calibrationSearchTimeLabel";
            this.calibrationSearchTimeLabel.Size = new System.Drawing.Size(34, 18);
            this.calibrationSearchTimeLabel.TabIndex = 0;
            this.calibrationSearchTimeLabel.Text = "Execution time of calibration search [s]:";
            toolTip.SetToolTip(calibrationSearchTimeLabel, "Time used for calibration");

            // firstSearchTimeLabel............................................................................
            this.firstSearchTimeLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.firstSearchTimeLabel.Location = new System.Drawing.Point(620, 54);
            this.firstSearchTimeLabel.Name = "firstSearchTimeLabel";
            this.firstSearchTimeLabel.Size = new System.Drawing.Size(34, 18);
            this.firstSearchTimeLabel.TabIndex = 0;
            this.firstSearchTimeLabel.Text = "Execution time of first search [s]:";
            toolTip.SetToolTip(firstSearchTimeLabel, "Time used for first search");

            // otherSearchesTimeLabel............................................................................
            this.otherSearchesTimeLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.otherSearchesTimeLabel.Location = new System.Drawing.Point(620, 79);
            this.otherSearchesTimeLabel.Name = "otherSearchesTimeLabel";
            this.otherSearchesTimeLabel.Size = new System.Drawing.Size(34, 18);
            this.otherSearchesTimeLabel.TabIndex = 0;
            this.otherSearchesTimeLabel.Text = "Execution time of other searches [s]:";
            // Unlike the other captions, this one starts hidden; setRun shows it only when the
            // run's parent has more than one search.
            this.otherSearchesTimeLabel.Visible = false;
            toolTip.SetToolTip(otherSearchesTimeLabel, "Time used for other searches");

            // calibrationSearchTimeResultLabel............................................................................
            this.calibrationSearchTimeResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.calibrationSearchTimeResultLabel.Location = new System.Drawing.Point(971, 29);
            this.calibrationSearchTimeResultLabel.Name = "calibrationSearchTimeResultLabel";
            this.calibrationSearchTimeResultLabel.Size = new System.Drawing.Size(34, 18);
            this.calibrationSearchTimeResultLabel.TabIndex = 0;
            this.calibrationSearchTimeResultLabel.Text = "Calibration search time";
            this.calibrationSearchTimeResultLabel.Visible = false;
            toolTip.SetToolTip(calibrationSearchTimeResultLabel, "Time used for calibration");

            // firstSearchTimeResultLabel............................................................................
            this.firstSearchTimeResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.firstSearchTimeResultLabel.Location = new System.Drawing.Point(971, 54);
            this.firstSearchTimeResultLabel.Name = "firstSearchTimeResultLabel";
            this.firstSearchTimeResultLabel.Size = new System.Drawing.Size(34, 18);
            this.firstSearchTimeResultLabel.TabIndex = 0;
            this.firstSearchTimeResultLabel.Text = "First search time";
            this.firstSearchTimeResultLabel.Visible = false;
            toolTip.SetToolTip(firstSearchTimeResultLabel, "Time used for first search");

            // otherSearchesTimeResultLabel............................................................................
            this.otherSearchesTimeResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.otherSearchesTimeResultLabel.Location = new System.Drawing.Point(971, 79);
            this.otherSearchesTimeResultLabel.Name = "otherSearchesTimeResultLabel";
            this.otherSearchesTimeResultLabel.Size = new System.Drawing.Size(34, 18);
            this.otherSearchesTimeResultLabel.TabIndex = 0;
            this.otherSearchesTimeResultLabel.Text = "Other searches time";
            this.otherSearchesTimeResultLabel.Visible = false;
            toolTip.SetToolTip(otherSearchesTimeResultLabel, "Time used for other searches");

            // runResultsGroupBox............................................................................
            this.runResultsGroupBox.BackColor = System.Drawing.Color.White;
            // Border color RGB(59, 90, 130).
            this.runResultsGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            this.runResultsGroupBox.HeaderImage = null;
            this.runResultsGroupBox.Location = new System.Drawing.Point(10, 699);
            this.runResultsGroupBox.Name = "runResultsGroupBox";
            // The 26-pixel top padding reserves space for the title header; the first label row at
            // y=29 sits just below it.
            this.runResultsGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.runResultsGroupBox.Size = new System.Drawing.Size(1319, 124);
            this.runResultsGroupBox.TabIndex = 0;
            this.runResultsGroupBox.Title = "Run results";
            this.runResultsGroupBox.Controls.Add(this.psmLabel);
            this.runResultsGroupBox.Controls.Add(this.strippedSeqLabel);
            this.runResultsGroupBox.Controls.Add(this.modPeptLabel);
            this.runResultsGroupBox.Controls.Add(this.precursorLabel);
            this.runResultsGroupBox.Controls.Add(this.psmResultLabel);
            this.runResultsGroupBox.Controls.Add(this.strippedSeqResultLabel);
            this.runResultsGroupBox.Controls.Add(this.modPeptResultLabel);
            this.runResultsGroupBox.Controls.Add(this.precursorResultLabel);
            this.runResultsGroupBox.Controls.Add(this.calibrationSearchTimeLabel);
            this.runResultsGroupBox.Controls.Add(this.firstSearchTimeLabel);
            this.runResultsGroupBox.Controls.Add(this.otherSearchesTimeLabel);
            this.runResultsGroupBox.Controls.Add(this.calibrationSearchTimeResultLabel);
            this.runResultsGroupBox.Controls.Add(this.firstSearchTimeResultLabel);
            this.runResultsGroupBox.Controls.Add(this.otherSearchesTimeResultLabel);

            // Only the two containers are added to this control directly; the labels reach the
            // screen through the group box.
            this.Controls.Add(this.plotPanelHolder);
            this.Controls.Add(this.runResultsGroupBox);
        }

        /// <summary>
        /// Entry point for showing a Run. getParent() must return an object, and the Run must carry
        /// the data each setter reads. Example: with nrOfSearches = 3 and a non-null last search
        /// entry, both the "other searches" caption and its value appear; with nrOfSearches = 1
        /// both stay hidden.
        /// </summary>
        public void setRun(Run run)
        {
            // The caption follows only the search count, while its value label in
            // setOtherSearchesResult also needs the last search result; with several searches but
            // a null last entry, the caption shows without a value.
            if (run.getParent().nrOfSearches > 1)
            {
                this.otherSearchesTimeLabel.Visible = true;
            }
            else
            {
                this.otherSearchesTimeLabel.Visible = false;
            }
            // Each setter touches only its own labels, so these calls do not depend on each
            // other's results; the plots are updated before any label.
            setPlots(run);
            setCalibrationSearchResult(run);
            setFirstSearchResult(run);
            setOtherSearchesResult(run);
            setRunResults(run);
        }

        // set plots 
        public void setPlots(Run run)
        {
            plottingPanel.setSelection(run);
        }

        /// <summary>
        /// Shows the calibration time only when calibration results exist; otherwise it hides the
        /// value while the caption stays visible. The time is written with the default ToString of
        /// ExecutionTimeCalibrationSearch.
        /// </summary>
        public void setCalibrationSearchResult(Run run)
        {
            if (run.calibrationResults != null)
            {
                this.calibrationSearchTimeResultLabel.Text = run.ExecutionTimeCalibrationSearch.ToString();
                this.calibrationSearchTimeResultLabel.Visible = true;
            }
            else
            {
                this.calibrationSearchTimeResultLabel.Visible = false;
            }
        }

        /// <summary>
        /// Reads index 0 of searchResultsPerSearch, so the array must be non-null and have at least
        /// one element, otherwise indexing throws before any label changes.
        /// </summary>
        public void setFirstSearchResult(Run run)
        {
            if (run.searchResultsPerSearch[0] != null)
            {
                this.firstSearchTimeResultLabel.Text = run.ExecutionTimeFirstSearch.ToString();
                this.firstSearchTimeResultLabel.Visible = true;
            }
            else
            {
                this.firstSearchTimeResultLabel.Visible = false;
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits: with at most one search the array is not indexed at all.
        /// Otherwise only the last element is checked, e.g. a length of 3 checks index 2, so a run
        /// whose middle entry is null but whose last entry is set still shows the time.
        /// </summary>
        public void setOtherSearchesResult(Run run)
        {
            if (run.getParent().nrOfSearches > 1 && run.searchResultsPerSearch[run.searchResultsPerSearch.Length - 1] != null)
            {
                this.otherSearchesTimeResultLabel.Text = run.ExecutionTimeOtherSearches.ToString();
                this.otherSearchesTimeResultLabel.Visible = true;
            }
            else
            {
                this.otherSearchesTimeResultLabel.Visible = false;
            }
        }

        /// <summary>
        /// Treats a non-zero ExecutionTimePSMFDR on the run's experiment as the sign that counts
        /// are ready. When it is 0, all four count values are hidden, even if the Run already holds
        /// non-zero counts. The four labels always change visibility as a group, and their captions
        /// stay visible either way.
        /// </summary>
        public void setRunResults(Run run)
        {
            if (run.getExperiment().ExecutionTimePSMFDR != 0)
            {
                this.psmResultLabel.Text = run.NrOfPSMs.ToString();
                this.strippedSeqResultLabel.Text = run.NrOfStrippedSequences.ToString();
                this.modPeptResultLabel.Text = run.NrOfModifiedSequences.ToString();
                this.precursorResultLabel.Text = run.NrOfPrecursors.ToString();

                this.psmResultLabel.Visible = true;
                this.strippedSeqResultLabel.Visible = true;
                this.modPeptResultLabel.Visible = true;
                this.precursorResultLabel.Visible = true;
            }
            else
            {
                // Hiding leaves the previous Run's text in the labels but out of view, so
                // switching to a Run without counts shows none of the earlier numbers.
                this.psmResultLabel.Visible = false;
                this.strippedSeqResultLabel.Visible = false;
                this.modPeptResultLabel.Visible = false;
                this.precursorResultLabel.Visible = false;
            }
        }

        /// <summary>
        /// WinForms dispose pattern: the container is released only on explicit disposal (disposing
        /// true), and base.Dispose then disposes the child controls added in initGUI.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only this control's own properties between SuspendLayout and ResumeLayout(false),
        /// so no layout pass runs partway through. AutoScaleMode.Font with 6x13 base dimensions
        /// rescales the control when the system font differs from that base. AutoScroll lets the
        /// larger absolute layout built in initGUI be scrolled.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Name = "RunResultView";
            this.Size = new System.Drawing.Size(1076, 525);
            this.ResumeLayout(false);
        }
    }
}
