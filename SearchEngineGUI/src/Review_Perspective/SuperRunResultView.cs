/*
 * Shows the statistics of one SuperRun in a scrollable user control, laid out as fixed-position
 * group boxes: input files, digestion, search space, RAW processing, a plot panel and
 * identification totals. The constructor first sets the control's base properties and then builds
 * every label, tooltip and box in code, so all fields are ready before any setter runs.
 * setSuperRun is the usual entry point and passes one SuperRun to five setters, each of which
 * fills one section. Search-space, RAW and identification values are shown or hidden depending on
 * whether their source object or time is present. The file and analysis names are written with no
 * such check.
 */
using SearchEngineEnvironmentUtil;
using SearchEngine_GUI.Review_Perspective.Graphs;
using SearchEngine_TransferObjects;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI.Review_Perspective
{
    /// <summary>
    /// User control that shows one SuperRun: input files, digestion and search-space statistics,
    /// RAW processing counts, a per-scan plot and identification totals. Each value label stays
    /// hidden until its data is present.
    /// </summary>
    public class SuperRunResultView : UserControl
    {
        /// <summary>
        /// Assigned in initGUI rather than at declaration, so it stays null until the constructor
        /// reaches that step. setPlots depends on it being set.
        /// </summary>
        GuiTemplates.GuiPlottingPanel plottingPanel;

        /// <summary>
        /// Checked and disposed in Dispose when it has been assigned. The labels and boxes are not
        /// held here; they sit in the Controls tree and are released through base.Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Variables
        //Tooltip when mouse hovers over a component
        private System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();

        //Run Label and resultlabels
        Telerik.WinControls.UI.RadLabel searchSpaceExecutionLabel = new Telerik.WinControls.UI.RadLabel();
        /// <summary>
        /// Heading and value labels come in pairs. Each heading declared here has a matching
        /// ...ResultLabel field further down, placed on the same or nearly the same y in initGUI.
        /// Moving a row means moving both labels.
        /// </summary>
        Telerik.WinControls.UI.RadLabel NLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel avgIMPlabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel maxIMPlabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel totalIMPLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel bucketSizeLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel bucketLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel sizeLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel estimateSizeLabel = new Telerik.WinControls.UI.RadLabel();


        /// <summary>
        /// Headings for the Digestion box. Its target and decoy headings are declared further down,
        /// next to their value labels.
        /// </summary>
        Telerik.WinControls.UI.RadLabel digestionExecutionLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel peptidesLabel = new Telerik.WinControls.UI.RadLabel();

        /// <summary>
        /// Headings for the Input box. The protein-count headings sit lower down with their value
        /// labels.
        /// </summary>
        Telerik.WinControls.UI.RadLabel analysisLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel fastaLabel = new Telerik.WinControls.UI.RadLabel();

        /// <summary>
        /// Headings for the RAW box, declared in reverse row order: rawExecutionLabel is the bottom
        /// row at y=199 and rawNameLabel the top row at y=29.
        /// </summary>
        Telerik.WinControls.UI.RadLabel rawExecutionLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel processedMS2Label = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel emptyLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel peakLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel featurelabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel ms2Label = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel ms1Label = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel rawNameLabel = new Telerik.WinControls.UI.RadLabel();


        /// <summary>
        /// The RAW box and its eight value labels. rawNameResultLabel is the only one of the eight
        /// that initGUI does not hide. setInputValues fills it and never hides it; the other seven
        /// are toggled by setRawFileResults.
        /// </summary>
        GuiTemplates.GroupBoxTemplate rawGroupBox = new GuiTemplates.GroupBoxTemplate();
        Telerik.WinControls.UI.RadLabel rawExecutionResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel processedMS2ResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel emptyResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel peakResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel featureResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel ms2ResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel ms1ResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel rawNameResultLabel = new Telerik.WinControls.UI.RadLabel();


        /// <summary>
        /// The Search Space box. Its 15 value labels are toggled by setSearchSpaceResults together
        /// with six value labels in the Input and Digestion boxes, 21 in all.
        /// </summary>
        GuiTemplates.GroupBoxTemplate searchSpaceGroupBox = new GuiTemplates.GroupBoxTemplate();
        /// <summary>
        /// Target and decoy breakdown of the average. The summary value avgIMPResultLabel is a
        /// peptide-count-weighted mean of these two, not a copy of either.
        /// </summary>
        Telerik.WinControls.UI.RadLabel avgIMPGDecoyResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel avgIMPGTargetResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel avgIMPGDecoyLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel avgIMPGTargetLabel = new Telerik.WinControls.UI.RadLabel();

        /// <summary>
        /// Target and decoy breakdown of the maximum. The summary maxIMPResultLabel shows the
        /// larger of the two.
        /// </summary>
        Telerik.WinControls.UI.RadLabel maxIMPGDecoyResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel maxIMPGTargetResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel maxIMPGDecoyLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel maxIMPGTargetLabel = new Telerik.WinControls.UI.RadLabel();

        /// <summary>
        /// Target and decoy breakdown of the total. The summary totalIMPResultLabel shows their
        /// sum.
        /// </summary>
        Telerik.WinControls.UI.RadLabel totalIMPGDecoyResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel totalIMPGTargetResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel totalIMPGDecoyLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel totalIMPGTargetLabel = new Telerik.WinControls.UI.RadLabel();

        /// <summary>
        /// Summary value labels of the Search Space box. Most sit in the column at x=366, while the
        /// indented breakdown rows use x=399.
        /// </summary>
        Telerik.WinControls.UI.RadLabel searchSpaceExecutionResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel NResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel avgIMPResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel maxIMPResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel totalIMPResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel bucketSizeResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel bucketResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel sizeResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel estimateSizeResultLabel = new Telerik.WinControls.UI.RadLabel();


        /// <summary>
        /// The Digestion box. peptidesResultLabel shows the sum of the target and decoy counts held
        /// by the two result labels declared here.
        /// </summary>
        GuiTemplates.GroupBoxTemplate digestionGroupBox = new GuiTemplates.GroupBoxTemplate();
        Telerik.WinControls.UI.RadLabel decoyPeptidesResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel targetPeptidesResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel decoyPeptidesLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel targetPeptidesLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel digestionExecutionResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel peptidesResultLabel = new Telerik.WinControls.UI.RadLabel();

        /// <summary>
        /// The Input box. Its protein counts come from searchSpaceResults, not from setInputValues,
        /// so they stay hidden when that object is null even though the fasta and analysis names
        /// show.
        /// </summary>
        GuiTemplates.GroupBoxTemplate inputGroupBox = new GuiTemplates.GroupBoxTemplate();
        Telerik.WinControls.UI.RadLabel decoyProteinsResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel targetProteinsResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel decoyProteinsLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel targetProteinsLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel analysisResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel fastaResultLabel = new Telerik.WinControls.UI.RadLabel();



        /// <summary>
        /// Holds the plotting panel, which is docked into it. The plot's size therefore follows
        /// this panel, not the panel's own settings.
        /// </summary>
        Telerik.WinControls.UI.RadPanel plotPanelHolder = new Telerik.WinControls.UI.RadPanel();
        /// <summary>
        /// The one plot offered in the "Panel" drop-down. It is created with the view and handed to
        /// the drop-down in initGUI.
        /// </summary>
        FeaturesPerScanBarPlot featuresPerScanBarPlot = new FeaturesPerScanBarPlot();


        //// LABEL CREATION
        Telerik.WinControls.UI.RadLabel psmLabel = new Telerik.WinControls.UI.RadLabel();
        /// <summary>
        /// These headings and the value labels below make up the SuperRun results box. Each of them
        /// gets a bold font in initGUI.
        /// </summary>
        Telerik.WinControls.UI.RadLabel strippedSeqLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel modPeptLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel precursorLabel = new Telerik.WinControls.UI.RadLabel();

        //// FDR RESULTS
        Telerik.WinControls.UI.RadLabel precursorResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel modPeptResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel strippedSeqResultLabel = new Telerik.WinControls.UI.RadLabel();
        Telerik.WinControls.UI.RadLabel psmResultLabel = new Telerik.WinControls.UI.RadLabel();
        /// <summary>
        /// Placed in a second column of the results box at x=620, beside the four count rows.
        /// </summary>
        Telerik.WinControls.UI.RadLabel executionTimeLabel = new Telerik.WinControls.UI.RadLabel();

        Telerik.WinControls.UI.RadLabel executionTimeResultLabel = new Telerik.WinControls.UI.RadLabel();
        /// <summary>
        /// Full-width box at the bottom of the view. Its width of 1319 runs from x=10 to x=1329,
        /// matching the right edge of the RAW box and the plot holder.
        /// </summary>
        GuiTemplates.GroupBoxTemplate superRunResultsGroupBox = new GuiTemplates.GroupBoxTemplate();
        #endregion

        /// <summary>
        /// The field initializers have already built every label and box before this body runs.
        /// InitializeComponent then sets the base size, scaling and AutoScroll, and initGUI
        /// positions and attaches the children. Swapping the two calls would let
        /// InitializeComponent's base settings come after the children are added.
        /// </summary>
        public SuperRunResultView()
        {
            InitializeComponent();
            initGUI();
        }

        /// <summary>
        /// Builds and places all group boxes and labels in code. InitializeComponent runs first and
        /// only sets the base size and scaling, so these fixed pixel positions sit on top of it;
        /// the group boxes extend to y=823, past the 527 base height, and AutoScroll makes the rest
        /// reachable.
        /// </summary>
        private void initGUI()
        {
            // searchSpaceExecutionLabel
            // 
            this.searchSpaceExecutionLabel.Location = new System.Drawing.Point(15, 371);
            // Bottom row of the Search Space box: y=371 plus the 18-pixel height ends at 389,
            // inside the box's height of 400.
            this.searchSpaceExecutionLabel.Name = "searchSpaceExecutionLabel";
            this.searchSpaceExecutionLabel.Size = new System.Drawing.Size(97, 18);
            this.searchSpaceExecutionLabel.TabIndex = 9;
            this.searchSpaceExecutionLabel.Text = "Execution time [s]:";
            // Tooltips go on heading labels only. No value label in this view gets one, so
            // hovering over a number shows nothing, while hovering over its heading shows the
            // explanation.
            this.toolTip.SetToolTip(this.searchSpaceExecutionLabel, "Execution time of modifying the peptides given a list of digested peptides.");
            // 
            // NLabel
            // 
            this.NLabel.Location = new System.Drawing.Point(15, 347);
            // Rows in this box step by 24 or 25 pixels: 30, 55, 80, 105 and 130, then 154 onward
            // for the IMPG rows. In the upper rows the matching value labels sit one pixel higher,
            // for example 29 against 30.
            this.NLabel.Name = "NLabel";
            this.NLabel.Size = new System.Drawing.Size(201, 18);
            this.NLabel.TabIndex = 8;
            this.NLabel.Text = "Number of proteins processed at once:";
            this.toolTip.SetToolTip(this.NLabel, "Number of proteins that can be digested and modified at once given the memory re" +
        "striction.");
            // 
            // avgIMPlabel
            // 
            this.avgIMPlabel.Location = new System.Drawing.Point(15, 275);
            // Each summary row sits above its target and decoy pair. Total is at 130 with its pair
            // at 154 and 179, maximum at 203 with 227 and 251, and average at 275 with 299 and
            // 323.
            this.avgIMPlabel.Name = "avgIMPlabel";
            this.avgIMPlabel.Size = new System.Drawing.Size(208, 18);
            this.avgIMPlabel.TabIndex = 7;
            this.avgIMPlabel.Text = "Average number of IMPGs for 1 peptide:";
            this.toolTip.SetToolTip(this.avgIMPlabel, "This is the average number of isobaric modified peptide groups for 1 digested pep" +
        "tide.");
            // 
            // maxIMPlabel
            // 
            this.maxIMPlabel.Location = new System.Drawing.Point(15, 203);
            this.maxIMPlabel.Name = "maxIMPlabel";
            this.maxIMPlabel.Size = new System.Drawing.Size(217, 18);
            this.maxIMPlabel.TabIndex = 6;
            this.maxIMPlabel.Text = "Maximum number of IMPGs for 1 peptide:";
            this.toolTip.SetToolTip(this.maxIMPlabel, "Every digested peptide has a number of isobaric modified peptide groups.\r\n" +
        "This is the maximum number for all digested peptides.");
            // 
            // totalIMPLabel
            // 
            this.totalIMPLabel.Location = new System.Drawing.Point(15, 130);
            // The widest heading in the box at 300 pixels. Starting at x=15, it ends at 315, clear
            // of the value column at 366.
            this.totalIMPLabel.Name = "totalIMPLabel";
            this.totalIMPLabel.Size = new System.Drawing.Size(300, 18);
            this.totalIMPLabel.TabIndex = 5;
            this.totalIMPLabel.Text = "Total number of isobaric modified peptide groups (IMPGs):";
            this.toolTip.SetToolTip(this.totalIMPLabel, "The total number of isobaric modified peptide groups created by spanning the sear" +
        "ch space.\nAn isobaric modified peptide group can be represented by a digested pe" +
        "ptide, a channel number, and the number of variable modifications of each type.");
            // 
            // bucketSizeLabel
            // 
            this.bucketSizeLabel.Location = new System.Drawing.Point(15, 105);
            this.bucketSizeLabel.Name = "bucketSizeLabel";
            this.bucketSizeLabel.Size = new System.Drawing.Size(135, 18);
            this.bucketSizeLabel.TabIndex = 4;
            this.bucketSizeLabel.Text = "Average bucket size [MB]:";
            this.toolTip.SetToolTip(this.bucketSizeLabel, "Average size of 1 bucket in MB.\r\n" +
        "Calculated as the total search space size / number of buckets.");
            // 
            // bucketLabel
            // 
            this.bucketLabel.Location = new System.Drawing.Point(15, 80);
            this.bucketLabel.Name = "bucketLabel";
            this.bucketLabel.Size = new System.Drawing.Size(105, 18);
            this.bucketLabel.TabIndex = 3;
            this.bucketLabel.Text = "Number of Buckets:";
            this.toolTip.SetToolTip(this.bucketLabel, "When the search space is too big, the modified peptides are written to files.\n" +
        "One bucket can have at most the size of the given memory restriction / 2.\n" +
        "The number of buckets is the number of files needed.");
            // 
            // sizeLabel
            // 
            this.sizeLabel.Location = new System.Drawing.Point(15, 55);
            this.sizeLabel.Name = "sizeLabel";
            this.sizeLabel.Size = new System.Drawing.Size(162, 18);
            this.sizeLabel.TabIndex = 2;
            this.sizeLabel.Text = "Total size of search space [MB]:";
            this.toolTip.SetToolTip(this.sizeLabel, "Actual size in MB of the search space.\r\n" +
        "Size is calculated as:\r\n" +
        "modified peptides * size of 1 modified peptide.");
            // 
            // estimateSizeLabel
            // 
            this.estimateSizeLabel.Location = new System.Drawing.Point(15, 30);
            // Top row at y=30, just below the 26-pixel top padding that every group box in the
            // view is given.
            this.estimateSizeLabel.Name = "estimateSizeLabel";
            this.estimateSizeLabel.Size = new System.Drawing.Size(179, 18);
            this.estimateSizeLabel.TabIndex = 1;
            this.estimateSizeLabel.Text = "Estimate of search space size [MB]:";
            this.toolTip.SetToolTip(this.estimateSizeLabel, "An estimation in MB on how big the search space will be. \r\n" +
        "Size is calculated as:\r\n" +
        "1.2 * size of 1 modified peptide * number of modified peptides for N proteins / N * total number of proteins.");
            // 
            // digestionExecutionLabel
            // 
            this.digestionExecutionLabel.Location = new System.Drawing.Point(15, 102);
            // Same text as the search-space and RAW execution headings. Each box needs its own
            // label object because a WinForms control can have only one parent.
            this.digestionExecutionLabel.Name = "digestionExecutionLabel";
            this.digestionExecutionLabel.Size = new System.Drawing.Size(97, 18);
            this.digestionExecutionLabel.TabIndex = 2;
            this.digestionExecutionLabel.Text = "Execution time [s]:";
            this.toolTip.SetToolTip(this.digestionExecutionLabel, "Time it takes for the digestion of all proteins in the fasta file");
            // 
            // peptidesLabel
            // 
            this.peptidesLabel.Location = new System.Drawing.Point(15, 30);
            this.peptidesLabel.Name = "peptidesLabel";
            this.peptidesLabel.Size = new System.Drawing.Size(175, 18);
            this.peptidesLabel.TabIndex = 1;
            this.peptidesLabel.Text = "Peptides resulting from digestion:";
            this.toolTip.SetToolTip(this.peptidesLabel, "Number of digested peptides. \r\n" +
        "A digest peptide is uniquely defined by its protein index in the fasta file,\r\n" +
        "its starting position, length and its sequence hash.");
            // 
            // analysisLabel
            // 
            this.analysisLabel.Location = new System.Drawing.Point(15, 101);
            // Fourth row of the Input box. The protein-count rows at 53 and 77 sit between it and
            // the fasta row at 29.
            this.analysisLabel.Name = "analysisLabel";
            this.analysisLabel.Size = new System.Drawing.Size(49, 18);
            this.analysisLabel.TabIndex = 2;
            this.analysisLabel.Text = "Analysis:";
            this.toolTip.SetToolTip(this.analysisLabel, "Analysis schema used");
            // 
            // fastaLabel
            // 
            this.fastaLabel.Location = new System.Drawing.Point(15, 29);
            this.fastaLabel.Name = "fastaLabel";
            this.fastaLabel.Size = new System.Drawing.Size(34, 18);
            this.fastaLabel.TabIndex = 1;
            this.fastaLabel.Text = "Fasta:";
            this.toolTip.SetToolTip(this.fastaLabel, "Fasta file used for creating the digested peptides");
            // 
            // rawExecutionLabel
            // 
            this.rawExecutionLabel.Location = new System.Drawing.Point(15, 199);
            // TabIndex values in the RAW box run from 1 to 16, with headings odd and values even.
            // Each heading is therefore followed by its own value in tab order.
            this.rawExecutionLabel.Name = "rawExecutionLabel";
            this.rawExecutionLabel.Size = new System.Drawing.Size(97, 18);
            this.rawExecutionLabel.TabIndex = 15;
            this.rawExecutionLabel.Text = "Execution time [s]:";
            this.toolTip.SetToolTip(this.rawExecutionLabel, "Execution time of processing the RAW file");
            // 
            // processedMS2Label
            // 
            this.processedMS2Label.Location = new System.Drawing.Point(15, 174);
            // The feature, peak and empty rows above are indented to x=48 under the MS2 count.
            // This row returns to x=15 with the top-level rows.
            this.processedMS2Label.Name = "processedMS2Label";
            this.processedMS2Label.Size = new System.Drawing.Size(172, 18);
            this.processedMS2Label.TabIndex = 13;
            this.processedMS2Label.Text = "Number of processed MS2 scans:";
            this.toolTip.SetToolTip(this.processedMS2Label, "Number of MS2 scans after processing:\n" +
        "- As long as there are features in the MS1 window, there is 1 processed scan per search.\n" +
        "- For MS2 scans only with peaks in the MS1 window, there are 3 or 6 processed scans (the 2 highest peaks -if available- with charges +1, +2, +3).\n" +
        "- The other MS2 scans are not processed");
            // 
            // emptyLabel
            // 
            this.emptyLabel.Location = new System.Drawing.Point(48, 150);
            // Indented 33 pixels (x=48 instead of 15) like the feature and peak rows. Its value is
            // shifted by the same 33 pixels, from x=378 to 411.
            this.emptyLabel.Name = "emptyLabel";
            this.emptyLabel.Size = new System.Drawing.Size(191, 18);
            this.emptyLabel.TabIndex = 11;
            this.emptyLabel.Text = "MS2 scans without peaks or features:";
            this.toolTip.SetToolTip(this.emptyLabel, @"Number of MS2 scans that cannot be connected to a feature or a peak in the corresponding MS1 scan");
            // 
            // peakLabel
            // 
            this.peakLabel.Location = new System.Drawing.Point(48, 126);
            this.peakLabel.Name = "peakLabel";
            this.peakLabel.Size = new System.Drawing.Size(183, 18);
            this.peakLabel.TabIndex = 9;
            this.peakLabel.Text = "MS2 scans with peaks (no features):";
            this.toolTip.SetToolTip(this.peakLabel, @"Number of MS2 scans that cannot be connected to a feature in the corresponding MS1 scan, but can be connected to a peak");
            // 
            // featurelabel
            // 
            this.featurelabel.Location = new System.Drawing.Point(48, 101);
            this.featurelabel.Name = "featurelabel";
            this.featurelabel.Size = new System.Drawing.Size(129, 18);
            this.featurelabel.TabIndex = 7;
            this.featurelabel.Text = "MS2 scans with features:";
            this.toolTip.SetToolTip(this.featurelabel, @"Number of MS2 scans that can be connected to a feature in the corresponding MS1 scan");
            // 
            // ms2Label
            // 
            this.ms2Label.Location = new System.Drawing.Point(15, 77);
            this.ms2Label.Name = "ms2Label";
            this.ms2Label.Size = new System.Drawing.Size(119, 18);
            this.ms2Label.TabIndex = 5;
            this.ms2Label.Text = "Number of MS2 scans:";
            this.toolTip.SetToolTip(this.ms2Label, @"Number of MS2 scans in the RAW file");
            // 
            // ms1Label
            // 
            this.ms1Label.Location = new System.Drawing.Point(15, 53);
            this.ms1Label.Name = "ms1Label";
            this.ms1Label.Size = new System.Drawing.Size(119, 18);
            this.ms1Label.TabIndex = 3;
            this.ms1Label.Text = "Number of MS1 scans:";
            this.toolTip.SetToolTip(this.ms1Label, @"Number of MS1 scans in the file");
            // 
            // rawNameLabel
            // 
            this.rawNameLabel.Location = new System.Drawing.Point(15, 29);
            this.rawNameLabel.Name = "rawNameLabel";
            this.rawNameLabel.Size = new System.Drawing.Size(98, 18);
            this.rawNameLabel.TabIndex = 1;
            this.rawNameLabel.Text = "Name of RAW file:";
            this.toolTip.SetToolTip(this.rawNameLabel, @"Name of the RAW file on which the search is performed");
            // 
            // rawGroupBox
            // 
            this.rawGroupBox.AutoScroll = true;
            // AutoScroll is set only on this box and the Input box. The other boxes have no scroll
            // bars and rely on their rows fitting, for example the last RAW row ends at
            // 199+18=217, inside the height of 220.
            this.rawGroupBox.BackColor = System.Drawing.Color.White;
            // Every box in the view uses this same border color; change them together to keep the
            // boxes matching.
            this.rawGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            // Children are added before their own Location and Size are set further down. All
            // positions are absolute, with no Dock or Anchor on these labels, so this order does
            // not change where a label ends up.
            this.rawGroupBox.Controls.Add(this.rawExecutionResultLabel);
            this.rawGroupBox.Controls.Add(this.rawExecutionLabel);
            this.rawGroupBox.Controls.Add(this.processedMS2ResultLabel);
            this.rawGroupBox.Controls.Add(this.processedMS2Label);
            this.rawGroupBox.Controls.Add(this.emptyResultLabel);
            this.rawGroupBox.Controls.Add(this.emptyLabel);
            this.rawGroupBox.Controls.Add(this.peakResultLabel);
            this.rawGroupBox.Controls.Add(this.peakLabel);
            this.rawGroupBox.Controls.Add(this.featureResultLabel);
            this.rawGroupBox.Controls.Add(this.featurelabel);
            this.rawGroupBox.Controls.Add(this.ms2ResultLabel);
            this.rawGroupBox.Controls.Add(this.ms2Label);
            this.rawGroupBox.Controls.Add(this.ms1ResultLabel);
            this.rawGroupBox.Controls.Add(this.ms1Label);
            this.rawGroupBox.Controls.Add(this.rawNameResultLabel);
            this.rawGroupBox.Controls.Add(this.rawNameLabel);
            this.rawGroupBox.HeaderImage = null;
            // The right column starts at x=576. The left boxes run from 10 to 570, leaving a
            // 6-pixel gap, the same gap used between boxes vertically.
            this.rawGroupBox.Location = new System.Drawing.Point(576, 15);
            this.rawGroupBox.Name = "rawGroupBox";
            // The first rows inside the box, at y=28 to 30, start just below this 26-pixel top
            // padding. Every group box here uses the same padding.
            this.rawGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            // 576 plus the width of 753 puts the right edge at 1329, the same as the results box
            // and the plot holder below.
            this.rawGroupBox.Size = new System.Drawing.Size(753, 220);
            this.rawGroupBox.TabIndex = 5;
            this.rawGroupBox.Title = "RAW file processing";
            // 
            // rawExecutionResultLabel
            // 
            this.rawExecutionResultLabel.Location = new System.Drawing.Point(378, 199);
            this.rawExecutionResultLabel.Name = "rawExecutionResultLabel";
            this.rawExecutionResultLabel.Size = new System.Drawing.Size(67, 18);
            this.rawExecutionResultLabel.TabIndex = 16;
            this.rawExecutionResultLabel.Text = "raw file time";
            // Hidden until setRawFileResults receives non-null rawFileResults. The text set here
            // is replaced before the label is ever shown.
            this.rawExecutionResultLabel.Visible = false;
            // 
            // processedMS2ResultLabel
            // 
            this.processedMS2ResultLabel.Location = new System.Drawing.Point(378, 174);
            this.processedMS2ResultLabel.Name = "processedMS2ResultLabel";
            this.processedMS2ResultLabel.Size = new System.Drawing.Size(87, 18);
            this.processedMS2ResultLabel.TabIndex = 14;
            this.processedMS2ResultLabel.Text = "processed scans";
            this.processedMS2ResultLabel.Visible = false;
            // 
            // emptyResultLabel
            // 
            this.emptyResultLabel.Location = new System.Drawing.Point(411, 154);
            this.emptyResultLabel.Name = "emptyResultLabel";
            this.emptyResultLabel.Size = new System.Drawing.Size(108, 18);
            this.emptyResultLabel.TabIndex = 12;
            this.emptyResultLabel.Text = "no peaks or features";
            this.emptyResultLabel.Visible = false;
            // 
            // peakResultLabel
            // 
            this.peakResultLabel.Location = new System.Drawing.Point(411, 130);
            this.peakResultLabel.Name = "peakResultLabel";
            this.peakResultLabel.Size = new System.Drawing.Size(35, 18);
            this.peakResultLabel.TabIndex = 10;
            this.peakResultLabel.Text = "peaks";
            this.peakResultLabel.Visible = false;
            // 
            // featureResultLabel
            // 
            this.featureResultLabel.Location = new System.Drawing.Point(411, 101);
            this.featureResultLabel.Name = "featureResultLabel";
            this.featureResultLabel.Size = new System.Drawing.Size(46, 18);
            this.featureResultLabel.TabIndex = 8;
            this.featureResultLabel.Text = "features";
            this.featureResultLabel.Visible = false;
            // 
            // ms2ResultLabel
            // 
            this.ms2ResultLabel.Location = new System.Drawing.Point(378, 77);
            this.ms2ResultLabel.Name = "ms2ResultLabel";
            this.ms2ResultLabel.Size = new System.Drawing.Size(89, 18);
            this.ms2ResultLabel.TabIndex = 6;
            this.ms2ResultLabel.Text = "MS2 scans in file";
            this.ms2ResultLabel.Visible = false;
            // 
            // ms1ResultLabel
            // 
            this.ms1ResultLabel.Location = new System.Drawing.Point(378, 53);
            this.ms1ResultLabel.Name = "ms1ResultLabel";
            this.ms1ResultLabel.Size = new System.Drawing.Size(89, 18);
            this.ms1ResultLabel.TabIndex = 4;
            this.ms1ResultLabel.Text = "MS1 scans in file";
            this.ms1ResultLabel.Visible = false;
            // 
            // rawNameResultLabel
            // 
            this.rawNameResultLabel.Location = new System.Drawing.Point(378, 28);
            this.rawNameResultLabel.Name = "rawNameResultLabel";
            this.rawNameResultLabel.Size = new System.Drawing.Size(76, 18);
            this.rawNameResultLabel.TabIndex = 2;
            // Not hidden here, and setInputValues never hides it, so this text is visible until
            // setInputValues writes the file name.
            this.rawNameResultLabel.Text = "RAW file used";
            // 
            // searchSpaceGroupBox
            // 
            this.searchSpaceGroupBox.BackColor = System.Drawing.Color.White;
            this.searchSpaceGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            // The order of Add calls only affects z-order within the box. It has no effect on
            // position, since every child has an absolute Location.
            this.searchSpaceGroupBox.Controls.Add(this.avgIMPGDecoyResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.avgIMPGTargetResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.avgIMPGDecoyLabel);
            this.searchSpaceGroupBox.Controls.Add(this.avgIMPGTargetLabel);
            this.searchSpaceGroupBox.Controls.Add(this.maxIMPGDecoyResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.maxIMPGTargetResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.maxIMPGDecoyLabel);
            this.searchSpaceGroupBox.Controls.Add(this.maxIMPGTargetLabel);
            this.searchSpaceGroupBox.Controls.Add(this.totalIMPGDecoyResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.totalIMPGTargetResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.totalIMPGDecoyLabel);
            this.searchSpaceGroupBox.Controls.Add(this.totalIMPGTargetLabel);
            this.searchSpaceGroupBox.Controls.Add(this.searchSpaceExecutionResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.NResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.avgIMPResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.maxIMPResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.totalIMPResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.bucketSizeResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.bucketResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.sizeResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.estimateSizeResultLabel);
            this.searchSpaceGroupBox.Controls.Add(this.searchSpaceExecutionLabel);
            this.searchSpaceGroupBox.Controls.Add(this.NLabel);
            this.searchSpaceGroupBox.Controls.Add(this.avgIMPlabel);
            this.searchSpaceGroupBox.Controls.Add(this.maxIMPlabel);
            this.searchSpaceGroupBox.Controls.Add(this.totalIMPLabel);
            this.searchSpaceGroupBox.Controls.Add(this.bucketSizeLabel);
            this.searchSpaceGroupBox.Controls.Add(this.bucketLabel);
            this.searchSpaceGroupBox.Controls.Add(this.sizeLabel);
            this.searchSpaceGroupBox.Controls.Add(this.estimateSizeLabel);
            this.searchSpaceGroupBox.HeaderImage = null;
            // Sits below Digestion, which ends at 287, with a 6-pixel gap. Its height of 400 takes
            // it to 693, level with the bottom of the plot holder.
            this.searchSpaceGroupBox.Location = new System.Drawing.Point(10, 293);
            this.searchSpaceGroupBox.Name = "searchSpaceGroupBox";
            this.searchSpaceGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.searchSpaceGroupBox.Size = new System.Drawing.Size(560, 400);
            this.searchSpaceGroupBox.TabIndex = 2;
            this.searchSpaceGroupBox.Title = "Search Space";
            // 
            // avgIMPGDecoyResultLabel
            // 
            this.avgIMPGDecoyResultLabel.Location = new System.Drawing.Point(399, 323);
            this.avgIMPGDecoyResultLabel.Name = "avgIMPGDecoyResultLabel";
            this.avgIMPGDecoyResultLabel.Size = new System.Drawing.Size(110, 18);
            this.avgIMPGDecoyResultLabel.TabIndex = 30;
            this.avgIMPGDecoyResultLabel.Text = "avg IMPG for decoys";
            this.avgIMPGDecoyResultLabel.Visible = false;
            // 
            // avgIMPGTargetResultLabel
            // 
            this.avgIMPGTargetResultLabel.Location = new System.Drawing.Point(399, 299);
            this.avgIMPGTargetResultLabel.Name = "avgIMPGTargetResultLabel";
            this.avgIMPGTargetResultLabel.Size = new System.Drawing.Size(110, 18);
            this.avgIMPGTargetResultLabel.TabIndex = 29;
            this.avgIMPGTargetResultLabel.Text = "avg IMPG for targets";
            this.avgIMPGTargetResultLabel.Visible = false;
            // 
            // avgIMPGDecoyLabel
            // 
            this.avgIMPGDecoyLabel.Location = new System.Drawing.Point(48, 323);
            this.avgIMPGDecoyLabel.Name = "avgIMPGDecoyLabel";
            this.avgIMPGDecoyLabel.Size = new System.Drawing.Size(155, 18);
            this.avgIMPGDecoyLabel.TabIndex = 28;
            this.avgIMPGDecoyLabel.Text = "Avg IMPG for decoy peptides:";
            this.toolTip.SetToolTip(this.avgIMPGDecoyLabel, "This is the average number of isobaric modified peptide groups for 1 digested dec" +
        "oy peptide");
            // 
            // avgIMPGTargetLabel
            // 
            this.avgIMPGTargetLabel.Location = new System.Drawing.Point(48, 299);
            this.avgIMPGTargetLabel.Name = "avgIMPGTargetLabel";
            this.avgIMPGTargetLabel.Size = new System.Drawing.Size(155, 18);
            this.avgIMPGTargetLabel.TabIndex = 27;
            this.avgIMPGTargetLabel.Text = "Avg IMPG for target peptides:";
            this.toolTip.SetToolTip(this.avgIMPGTargetLabel, "This is the average number of isobaric modified peptide groups for 1 digested pep" +
        "tide");
            // 
            // maxIMPGDecoyResultLabel
            // 
            this.maxIMPGDecoyResultLabel.Location = new System.Drawing.Point(399, 251);
            this.maxIMPGDecoyResultLabel.Name = "maxIMPGDecoyResultLabel";
            this.maxIMPGDecoyResultLabel.Size = new System.Drawing.Size(112, 18);
            this.maxIMPGDecoyResultLabel.TabIndex = 26;
            this.maxIMPGDecoyResultLabel.Text = "max IMPG for decoys";
            this.maxIMPGDecoyResultLabel.Visible = false;
            // 
            // maxIMPGTargetResultLabel
            // 
            this.maxIMPGTargetResultLabel.Location = new System.Drawing.Point(399, 227);
            this.maxIMPGTargetResultLabel.Name = "maxIMPGTargetResultLabel";
            this.maxIMPGTargetResultLabel.Size = new System.Drawing.Size(112, 18);
            this.maxIMPGTargetResultLabel.TabIndex = 25;
            this.maxIMPGTargetResultLabel.Text = "max IMPG for targets";
            this.maxIMPGTargetResultLabel.Visible = false;
            // 
            // maxIMPGDecoyLabel
            // 
            this.maxIMPGDecoyLabel.Location = new System.Drawing.Point(48, 251);
            this.maxIMPGDecoyLabel.Name = "maxIMPGDecoyLabel";
            this.maxIMPGDecoyLabel.Size = new System.Drawing.Size(157, 18);
            this.maxIMPGDecoyLabel.TabIndex = 24;
            this.maxIMPGDecoyLabel.Text = "Max IMPG for decoy peptides:";
            this.toolTip.SetToolTip(this.maxIMPGDecoyLabel, "The maximum number of isobaric modified peptide groups among all decoy peptides.");
            // 
            // maxIMPGTargetLabel
            // 
            this.maxIMPGTargetLabel.Location = new System.Drawing.Point(48, 227);
            this.maxIMPGTargetLabel.Name = "maxIMPGTargetLabel";
            this.maxIMPGTargetLabel.Size = new System.Drawing.Size(157, 18);
            this.maxIMPGTargetLabel.TabIndex = 23;
            this.maxIMPGTargetLabel.Text = "Max IMPG for target peptides:";
            this.toolTip.SetToolTip(this.maxIMPGTargetLabel, "The maximum number of isobaric modified peptide groups among all target peptides." +
        "");
            // 
            // totalIMPGDecoyResultLabel
            // 
            this.totalIMPGDecoyResultLabel.Location = new System.Drawing.Point(399, 178);
            this.totalIMPGDecoyResultLabel.Name = "totalIMPGDecoyResultLabel";
            this.totalIMPGDecoyResultLabel.Size = new System.Drawing.Size(130, 18);
            this.totalIMPGDecoyResultLabel.TabIndex = 22;
            this.totalIMPGDecoyResultLabel.Text = "IMPG for decoy peptides";
            this.totalIMPGDecoyResultLabel.Visible = false;
            // 
            // totalIMPGTargetResultLabel
            // 
            this.totalIMPGTargetResultLabel.Location = new System.Drawing.Point(399, 154);
            this.totalIMPGTargetResultLabel.Name = "totalIMPGTargetResultLabel";
            this.totalIMPGTargetResultLabel.Size = new System.Drawing.Size(130, 18);
            this.totalIMPGTargetResultLabel.TabIndex = 21;
            this.totalIMPGTargetResultLabel.Text = "IMPG for target peptides";
            this.totalIMPGTargetResultLabel.Visible = false;
            // 
            // totalIMPGDecoyLabel
            // 
            this.totalIMPGDecoyLabel.Location = new System.Drawing.Point(48, 179);
            this.totalIMPGDecoyLabel.Name = "totalIMPGDecoyLabel";
            this.totalIMPGDecoyLabel.Size = new System.Drawing.Size(161, 18);
            this.totalIMPGDecoyLabel.TabIndex = 20;
            this.totalIMPGDecoyLabel.Text = "Total IMPG for decoy peptides:";
            this.toolTip.SetToolTip(this.totalIMPGDecoyLabel, "The total number of isobaric modified peptide groups created by spanning the sear" +
        "ch space for the decoys.");
            // 
            // totalIMPGTargetLabel
            // 
            this.totalIMPGTargetLabel.Location = new System.Drawing.Point(48, 154);
            this.totalIMPGTargetLabel.Name = "totalIMPGTargetLabel";
            this.totalIMPGTargetLabel.Size = new System.Drawing.Size(161, 18);
            this.totalIMPGTargetLabel.TabIndex = 19;
            this.totalIMPGTargetLabel.Text = "Total IMPG for target peptides:";
            this.toolTip.SetToolTip(this.totalIMPGTargetLabel, "The total number of isobaric modified peptide groups created by spanning the sear" +
        "ch space for the targets.");
            // 
            // searchSpaceExecutionResultLabel
            // 
            this.searchSpaceExecutionResultLabel.Location = new System.Drawing.Point(406, 371);
            // At x=406 with a width of 144, this label ends at 550, inside the box width of 560.
            // It sits further right than the other summary values at 366.
            this.searchSpaceExecutionResultLabel.Name = "searchSpaceExecutionResultLabel";
            this.searchSpaceExecutionResultLabel.Size = new System.Drawing.Size(144, 18);
            this.searchSpaceExecutionResultLabel.TabIndex = 18;
            this.searchSpaceExecutionResultLabel.Text = "search space spanning time";
            this.searchSpaceExecutionResultLabel.Visible = false;
            // 
            // NResultLabel
            // 
            this.NResultLabel.Location = new System.Drawing.Point(366, 347);
            this.NResultLabel.Name = "NResultLabel";
            this.NResultLabel.Size = new System.Drawing.Size(15, 18);
            this.NResultLabel.TabIndex = 17;
            this.NResultLabel.Text = "N";
            this.NResultLabel.Visible = false;
            // 
            // avgIMPResultLabel
            // 
            this.avgIMPResultLabel.Location = new System.Drawing.Point(366, 275);
            this.avgIMPResultLabel.Name = "avgIMPResultLabel";
            this.avgIMPResultLabel.Size = new System.Drawing.Size(24, 18);
            this.avgIMPResultLabel.TabIndex = 16;
            this.avgIMPResultLabel.Text = "avg";
            this.avgIMPResultLabel.Visible = false;
            // 
            // maxIMPResultLabel
            // 
            this.maxIMPResultLabel.Location = new System.Drawing.Point(366, 203);
            this.maxIMPResultLabel.Name = "maxIMPResultLabel";
            this.maxIMPResultLabel.Size = new System.Drawing.Size(27, 18);
            this.maxIMPResultLabel.TabIndex = 15;
            this.maxIMPResultLabel.Text = "max";
            this.maxIMPResultLabel.Visible = false;
            // 
            // totalIMPResultLabel
            // 
            this.totalIMPResultLabel.Location = new System.Drawing.Point(366, 129);
            this.totalIMPResultLabel.Name = "totalIMPResultLabel";
            this.totalIMPResultLabel.Size = new System.Drawing.Size(64, 18);
            this.totalIMPResultLabel.TabIndex = 14;
            this.totalIMPResultLabel.Text = "IMP groups";
            this.totalIMPResultLabel.Visible = false;
            // 
            // bucketSizeResultLabel
            // 
            this.bucketSizeResultLabel.Location = new System.Drawing.Point(366, 104);
            this.bucketSizeResultLabel.Name = "bucketSizeResultLabel";
            this.bucketSizeResultLabel.Size = new System.Drawing.Size(104, 18);
            this.bucketSizeResultLabel.TabIndex = 13;
            this.bucketSizeResultLabel.Text = "average bucket size";
            this.bucketSizeResultLabel.Visible = false;
            // 
            // bucketResultLabel
            // 
            this.bucketResultLabel.Location = new System.Drawing.Point(366, 79);
            this.bucketResultLabel.Name = "bucketResultLabel";
            this.bucketResultLabel.Size = new System.Drawing.Size(45, 18);
            this.bucketResultLabel.TabIndex = 12;
            this.bucketResultLabel.Text = "buckets";
            this.bucketResultLabel.Visible = false;
            // 
            // sizeResultLabel
            // 
            this.sizeResultLabel.Location = new System.Drawing.Point(366, 54);
            this.sizeResultLabel.Name = "sizeResultLabel";
            this.sizeResultLabel.Size = new System.Drawing.Size(25, 18);
            this.sizeResultLabel.TabIndex = 11;
            this.sizeResultLabel.Text = "size";
            this.sizeResultLabel.Visible = false;
            // 
            // estimateSizeResultLabel
            // 
            this.estimateSizeResultLabel.Location = new System.Drawing.Point(366, 29);
            this.estimateSizeResultLabel.Name = "estimateSizeResultLabel";
            this.estimateSizeResultLabel.Size = new System.Drawing.Size(59, 18);
            this.estimateSizeResultLabel.TabIndex = 10;
            this.estimateSizeResultLabel.Text = "estimation";
            this.estimateSizeResultLabel.Visible = false;
            // 
            // digestionGroupBox
            // 
            this.digestionGroupBox.BackColor = System.Drawing.Color.White;
            this.digestionGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            this.digestionGroupBox.Controls.Add(this.decoyPeptidesResultLabel);
            this.digestionGroupBox.Controls.Add(this.targetPeptidesResultLabel);
            this.digestionGroupBox.Controls.Add(this.decoyPeptidesLabel);
            this.digestionGroupBox.Controls.Add(this.targetPeptidesLabel);
            this.digestionGroupBox.Controls.Add(this.digestionExecutionResultLabel);
            this.digestionGroupBox.Controls.Add(this.peptidesResultLabel);
            this.digestionGroupBox.Controls.Add(this.digestionExecutionLabel);
            this.digestionGroupBox.Controls.Add(this.peptidesLabel);
            this.digestionGroupBox.HeaderImage = null;
            // Fills the gap between Input, which ends at 157, and Search Space, which starts at
            // 293: 163 plus 124 gives 287, leaving 6 pixels on each side.
            this.digestionGroupBox.Location = new System.Drawing.Point(10, 163);
            this.digestionGroupBox.Name = "digestionGroupBox";
            this.digestionGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.digestionGroupBox.Size = new System.Drawing.Size(560, 124);
            this.digestionGroupBox.TabIndex = 1;
            this.digestionGroupBox.Title = "Digestion";
            // 
            // decoyPeptidesResultLabel
            // 
            this.decoyPeptidesResultLabel.Location = new System.Drawing.Point(399, 78);
            this.decoyPeptidesResultLabel.Name = "decoyPeptidesResultLabel";
            this.decoyPeptidesResultLabel.Size = new System.Drawing.Size(138, 18);
            this.decoyPeptidesResultLabel.TabIndex = 8;
            this.decoyPeptidesResultLabel.Text = "number of decoy peptides";
            this.decoyPeptidesResultLabel.Visible = false;
            // 
            // targetPeptidesResultLabel
            // 
            this.targetPeptidesResultLabel.Location = new System.Drawing.Point(399, 54);
            this.targetPeptidesResultLabel.Name = "targetPeptidesResultLabel";
            this.targetPeptidesResultLabel.Size = new System.Drawing.Size(138, 18);
            this.targetPeptidesResultLabel.TabIndex = 7;
            this.targetPeptidesResultLabel.Text = "number of target peptides";
            this.targetPeptidesResultLabel.Visible = false;
            // 
            // decoyPeptidesLabel
            // 
            this.decoyPeptidesLabel.Location = new System.Drawing.Point(48, 78);
            this.decoyPeptidesLabel.Name = "decoyPeptidesLabel";
            this.decoyPeptidesLabel.Size = new System.Drawing.Size(142, 18);
            this.decoyPeptidesLabel.TabIndex = 6;
            this.decoyPeptidesLabel.Text = "Number of decoy peptides:";
            this.toolTip.SetToolTip(this.decoyPeptidesLabel, "Number of peptides generated by digesting the decoy proteins.");
            // 
            // targetPeptidesLabel
            // 
            this.targetPeptidesLabel.Location = new System.Drawing.Point(48, 54);
            this.targetPeptidesLabel.Name = "targetPeptidesLabel";
            this.targetPeptidesLabel.Size = new System.Drawing.Size(142, 18);
            this.targetPeptidesLabel.TabIndex = 5;
            this.targetPeptidesLabel.Text = "Number of target peptides:";
            this.toolTip.SetToolTip(this.targetPeptidesLabel, "Number of peptides generated by digesting the target proteins.");
            // 
            // digestionExecutionResultLabel
            // 
            this.digestionExecutionResultLabel.Location = new System.Drawing.Point(366, 102);
            // The digestion time and the total peptide count use the summary column at x=366. The
            // target and decoy counts use x=399, under their headings indented to x=48.
            this.digestionExecutionResultLabel.Name = "digestionExecutionResultLabel";
            this.digestionExecutionResultLabel.Size = new System.Drawing.Size(62, 18);
            this.digestionExecutionResultLabel.TabIndex = 4;
            this.digestionExecutionResultLabel.Text = "digest time";
            this.digestionExecutionResultLabel.Visible = false;
            // 
            // peptidesResultLabel
            // 
            this.peptidesResultLabel.Location = new System.Drawing.Point(366, 30);
            this.peptidesResultLabel.Name = "peptidesResultLabel";
            this.peptidesResultLabel.Size = new System.Drawing.Size(105, 18);
            this.peptidesResultLabel.TabIndex = 3;
            this.peptidesResultLabel.Text = "number of peptides";
            this.peptidesResultLabel.Visible = false;
            // 
            // inputGroupBox
            // 
            this.inputGroupBox.AutoScroll = true;
            // Top of the left column at (10,15), the same y as the RAW box, so both columns start
            // level.
            this.inputGroupBox.BackColor = System.Drawing.Color.White;
            this.inputGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            this.inputGroupBox.Controls.Add(this.decoyProteinsResultLabel);
            this.inputGroupBox.Controls.Add(this.targetProteinsResultLabel);
            this.inputGroupBox.Controls.Add(this.decoyProteinsLabel);
            this.inputGroupBox.Controls.Add(this.targetProteinsLabel);
            this.inputGroupBox.Controls.Add(this.analysisResultLabel);
            this.inputGroupBox.Controls.Add(this.fastaResultLabel);
            this.inputGroupBox.Controls.Add(this.analysisLabel);
            this.inputGroupBox.Controls.Add(this.fastaLabel);
            this.inputGroupBox.HeaderImage = null;
            this.inputGroupBox.Location = new System.Drawing.Point(10, 15);
            this.inputGroupBox.Name = "inputGroupBox";
            this.inputGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.inputGroupBox.Size = new System.Drawing.Size(560, 142);
            this.inputGroupBox.TabIndex = 0;
            this.inputGroupBox.Title = "Input";
            // 
            // decoyProteinsResultLabel
            // 
            this.decoyProteinsResultLabel.Location = new System.Drawing.Point(399, 77);
            this.decoyProteinsResultLabel.Name = "decoyProteinsResultLabel";
            this.decoyProteinsResultLabel.Size = new System.Drawing.Size(136, 18);
            this.decoyProteinsResultLabel.TabIndex = 8;
            this.decoyProteinsResultLabel.Text = "number of decoy proteins";
            this.decoyProteinsResultLabel.Visible = false;
            // 
            // targetProteinsResultLabel
            // 
            this.targetProteinsResultLabel.Location = new System.Drawing.Point(399, 53);
            this.targetProteinsResultLabel.Name = "targetProteinsResultLabel";
            this.targetProteinsResultLabel.Size = new System.Drawing.Size(136, 18);
            this.targetProteinsResultLabel.TabIndex = 7;
            this.targetProteinsResultLabel.Text = "number of target proteins";
            this.targetProteinsResultLabel.Visible = false;
            // 
            // decoyProteinsLabel
            // 
            this.decoyProteinsLabel.Location = new System.Drawing.Point(48, 77);
            this.decoyProteinsLabel.Name = "decoyProteinsLabel";
            this.decoyProteinsLabel.Size = new System.Drawing.Size(140, 18);
            this.decoyProteinsLabel.TabIndex = 6;
            this.decoyProteinsLabel.Text = "Number of decoy proteins:";
            this.toolTip.SetToolTip(this.decoyProteinsLabel, "Number of decoy proteins generated from the fasta files");
            // 
            // targetProteinsLabel
            // 
            this.targetProteinsLabel.Location = new System.Drawing.Point(48, 53);
            this.targetProteinsLabel.Name = "targetProteinsLabel";
            this.targetProteinsLabel.Size = new System.Drawing.Size(140, 18);
            this.targetProteinsLabel.TabIndex = 5;
            this.targetProteinsLabel.Text = "Number of target proteins:";
            this.toolTip.SetToolTip(this.targetProteinsLabel, "Number of proteins in the used fasta files.");
            // 
            // analysisResultLabel
            // 
            this.analysisResultLabel.Location = new System.Drawing.Point(366, 101);
            // Like fastaResultLabel, this label is not hidden at start. setInputValues sets its
            // text from getAnalysisSchemaName with no null or visibility check.
            this.analysisResultLabel.Name = "analysisResultLabel";
            this.analysisResultLabel.Size = new System.Drawing.Size(113, 18);
            this.analysisResultLabel.TabIndex = 4;
            this.analysisResultLabel.Text = "analysis schema used";
            // 
            // fastaResultLabel
            // 
            this.fastaResultLabel.Location = new System.Drawing.Point(366, 29);
            this.fastaResultLabel.Name = "fastaResultLabel";
            this.fastaResultLabel.Size = new System.Drawing.Size(75, 18);
            this.fastaResultLabel.TabIndex = 3;
            this.fastaResultLabel.Text = "fasta file used";
            // 
            // plotPanelHolder
            // 
            this.plotPanelHolder.Location = new System.Drawing.Point(576, 241);
            // Covers y=241 to 693 in the right column, filling the space between the bottom of the
            // RAW box at 235 and the results box at 699, with 6-pixel gaps.
            this.plotPanelHolder.Name = "plotPanelHolder";
            this.plotPanelHolder.Size = new System.Drawing.Size(753, 452);
            this.plotPanelHolder.TabIndex = 3;
            // The plotting panel is created here rather than as a field initializer because it
            // takes the software version and a layout orientation; it fills the holder panel
            // placed beside the RAW group box.
            this.plottingPanel = new GuiTemplates.GuiPlottingPanel(Util.SOFTWAREVERSION, Orientation.Horizontal);
            // Fill docking makes the plotting panel cover the holder's full 753 by 452 area and
            // follow the holder if it is ever resized.
            this.plottingPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plotPanelHolder.Controls.Add(this.plottingPanel);
            // The drop-down is typed to SuperRun, so every plot added to it must accept the
            // SuperRun passed in through setPlots.
            GuiTemplates.PlottingDropDownList layoutList = this.plottingPanel.addNewContextDropDownMenu<SuperRun>("Panel");
            // featuresPerScanBarPlot is the only item added here, so the drop-down offers a single
            // plot.
            layoutList.AddItem(this.featuresPerScanBarPlot);
            // 
            // psmLabel
            // 
            this.psmLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            // Each label in the results box creates its own Font object rather than sharing one.
            // All ten of them use bold Segoe UI at 8.25 points, so a style change has to be
            // repeated for each.
            this.psmLabel.Location = new System.Drawing.Point(15, 29);
            this.psmLabel.Name = "psmLabel";
            this.psmLabel.Size = new System.Drawing.Size(34, 18);
            this.psmLabel.TabIndex = 0;
            this.psmLabel.Text = "Number of PSMs:";
            this.toolTip.SetToolTip(this.psmLabel, "Number of found PSMs (CMID-scan) among all runs");
            // 
            // strippedSeqLabel
            // 
            this.strippedSeqLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            // The count rows step by 25 pixels from y=29: PSMs, stripped sequences, modified
            // peptides and precursors at 29, 54, 79 and 104.
            this.strippedSeqLabel.Location = new System.Drawing.Point(15, 54);
            this.strippedSeqLabel.Name = "strippedSeqLabel";
            this.strippedSeqLabel.Size = new System.Drawing.Size(34, 18);
            this.strippedSeqLabel.TabIndex = 1;
            this.strippedSeqLabel.Text = "Number of stripped sequences:";
            this.toolTip.SetToolTip(this.strippedSeqLabel, "The number of unique stripped sequences created from the PSMs among all runs");
            // 
            // modPeptLabel
            // 
            this.modPeptLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.modPeptLabel.Location = new System.Drawing.Point(15, 79);
            this.modPeptLabel.Name = "modPeptLabel";
            this.modPeptLabel.Size = new System.Drawing.Size(34, 18);
            this.modPeptLabel.TabIndex = 2;
            this.modPeptLabel.Text = "Number of modified peptides:";
            this.toolTip.SetToolTip(this.modPeptLabel, "Number of unique modified peptides created from the PSMs among all runs");
            // 
            // precursorLabel
            // 
            this.precursorLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.precursorLabel.Location = new System.Drawing.Point(15, 104);
            this.precursorLabel.Name = "precursorLabel";
            this.precursorLabel.Size = new System.Drawing.Size(34, 18);
            this.precursorLabel.TabIndex = 3;
            this.precursorLabel.Text = "Number of precursors:";
            this.toolTip.SetToolTip(this.precursorLabel, "The number of unique precursors (modified peptide+charge) created from the PSMs " +
        "among all runs");
            // 
            // precursorResultLabel
            // 
            this.precursorResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            // Value column at x=366, 351 pixels right of its heading. The execution-time pair uses
            // the same offset, from 620 to 971.
            this.precursorResultLabel.Location = new System.Drawing.Point(366, 104);
            this.precursorResultLabel.Name = "precursorResultLabel";
            this.precursorResultLabel.Size = new System.Drawing.Size(34, 18);
            this.precursorResultLabel.TabIndex = 7;
            this.precursorResultLabel.Text = "precursors";
            // Hidden until setSuperRunResults finds a nonzero ExecutionTimePSMFDR on the run's
            // parent.
            this.precursorResultLabel.Visible = false;
            // 
            // modPeptResultLabel
            // 
            this.modPeptResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.modPeptResultLabel.Location = new System.Drawing.Point(366, 79);
            this.modPeptResultLabel.Name = "modPeptResultLabel";
            this.modPeptResultLabel.Size = new System.Drawing.Size(34, 18);
            this.modPeptResultLabel.TabIndex = 6;
            this.modPeptResultLabel.Text = "modified peptides";
            this.modPeptResultLabel.Visible = false;
            // 
            // strippedSeqResultLabel
            // 
            this.strippedSeqResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.strippedSeqResultLabel.Location = new System.Drawing.Point(366, 54);
            this.strippedSeqResultLabel.Name = "strippedSeqResultLabel";
            this.strippedSeqResultLabel.Size = new System.Drawing.Size(34, 18);
            this.strippedSeqResultLabel.TabIndex = 5;
            this.strippedSeqResultLabel.Text = "stripped sequences";
            this.strippedSeqResultLabel.Visible = false;
            // 
            // psmResultLabel
            // 
            this.psmResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.psmResultLabel.Location = new System.Drawing.Point(366, 29);
            this.psmResultLabel.Name = "psmResultLabel";
            this.psmResultLabel.Size = new System.Drawing.Size(34, 18);
            this.psmResultLabel.TabIndex = 4;
            this.psmResultLabel.Text = "PSMs";
            this.psmResultLabel.Visible = false;
            // 
            // executionTimeLabel
            // 
            this.executionTimeLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            // The second column starts at x=620. The box is 1319 wide, so both columns fit side by
            // side.
            this.executionTimeLabel.Location = new System.Drawing.Point(620, 29);
            this.executionTimeLabel.Name = "executionTimeLabel";
            this.executionTimeLabel.Size = new System.Drawing.Size(34, 18);
            this.executionTimeLabel.TabIndex = 1;
            this.executionTimeLabel.Text = "Total execution time [min]:";
            this.toolTip.SetToolTip(this.executionTimeLabel, "Time for analyzing this raw file");
            // 
            // executionTimeResultLabel
            // 
            this.executionTimeResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.executionTimeResultLabel.Location = new System.Drawing.Point(971, 29);
            this.executionTimeResultLabel.Name = "executionTimeResultLabel";
            this.executionTimeResultLabel.Size = new System.Drawing.Size(34, 18);
            this.executionTimeResultLabel.TabIndex = 3;
            this.executionTimeResultLabel.Text = "Execution time in minutes";
            this.executionTimeResultLabel.Visible = false;
            // 
            // superRunResultsGroupBox
            // 
            this.superRunResultsGroupBox.BackColor = System.Drawing.Color.White;
            this.superRunResultsGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            this.superRunResultsGroupBox.HeaderImage = null;
            // Spans the full width below both columns: 699 plus 124 gives 823, well past the base
            // height of 527 set in InitializeComponent.
            this.superRunResultsGroupBox.Location = new System.Drawing.Point(10, 699);
            this.superRunResultsGroupBox.Name = "superRunResultsGroupBox";
            this.superRunResultsGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.superRunResultsGroupBox.Size = new System.Drawing.Size(1319, 124);
            this.superRunResultsGroupBox.TabIndex = 0;
            this.superRunResultsGroupBox.Title = "SuperRun results";
            // Unlike the other boxes, this one adds its children after its own properties are set.
            // With absolute positions the result is the same.
            this.superRunResultsGroupBox.Controls.Add(this.psmLabel);
            this.superRunResultsGroupBox.Controls.Add(this.psmResultLabel);
            this.superRunResultsGroupBox.Controls.Add(this.strippedSeqLabel);
            this.superRunResultsGroupBox.Controls.Add(this.strippedSeqResultLabel);
            this.superRunResultsGroupBox.Controls.Add(this.modPeptLabel);
            this.superRunResultsGroupBox.Controls.Add(this.modPeptResultLabel);
            this.superRunResultsGroupBox.Controls.Add(this.precursorLabel);
            this.superRunResultsGroupBox.Controls.Add(this.precursorResultLabel);
            this.superRunResultsGroupBox.Controls.Add(this.executionTimeLabel);
            this.superRunResultsGroupBox.Controls.Add(this.executionTimeResultLabel);

            // The group boxes are added to the control only after all their children are
            // configured, so each box's layout is complete when it joins the form.
            this.Controls.Add(rawGroupBox);
            this.Controls.Add(searchSpaceGroupBox);
            this.Controls.Add(digestionGroupBox);
            this.Controls.Add(inputGroupBox);
            this.Controls.Add(this.plotPanelHolder);
            // Added last, so it is last in this control's Controls collection. No two boxes
            // overlap at the coordinates above, so the z-order this gives them changes nothing on
            // screen.
            this.Controls.Add(this.superRunResultsGroupBox);
        }
        #region Setter
        /// <summary>
        /// Fills every section from one SuperRun. Each setter handles its own missing data, so the
        /// order matters only for display, and each one can also be called alone to refresh a
        /// single section.
        /// </summary>
        public void setSuperRun(SuperRun superRun)
        {
            // superRun must not be null. setInputValues dereferences it first, so a null argument
            // throws a NullReferenceException before any label changes.
            setInputValues(superRun);
            setSearchSpaceResults(superRun);
            setRawFileResults(superRun);
            // setPlots runs before the identification totals. The plot is therefore already
            // updated if setSuperRunResults then throws because getParent returns null.
            setPlots(superRun);
            // Runs last and calls superRun.getParent(), whose result must be non-null for the
            // ExecutionTimePSMFDR check inside.
            setSuperRunResults(superRun);
        }

        /// <summary>
        /// Writes three labels that are never hidden. None of them depends on searchSpaceResults or
        /// rawFileResults, so they update even for a run that has neither.
        /// </summary>
        public void setInputValues(SuperRun superRun)
        {
            fastaResultLabel.Text = superRun.getFastaFiles();
            analysisResultLabel.Text = superRun.getAnalysisSchemaName();
            // Only the file name is shown; the directory part of rawFilePath is stripped before
            // display.
            rawNameResultLabel.Text = Util.getFileNameFromPath( superRun.rawFilePath); 
        }

        /// <summary>
        /// Fills the Input protein counts, the Digestion box and the Search Space box from one
        /// searchSpaceResults object. When that object is null, all 21 value labels are hidden and
        /// keep whatever text they had.
        /// </summary>
        public void setSearchSpaceResults(SuperRun superRun)
        {
            // The null check on the whole object is the only guard. Once it passes, every field is
            // read and written without further checks.
            if (superRun.searchSpaceResults != null)
            {
                // The protein counts appear in the Input box but come from searchSpaceResults.
                // They therefore follow this null check, not setInputValues.
                targetProteinsResultLabel.Text = superRun.searchSpaceResults.numberOfTargetProteins.ToString();
                decoyProteinsResultLabel.Text = superRun.searchSpaceResults.numberOfDecoyProteins.ToString();

                digestionExecutionResultLabel.Text = superRun.searchSpaceResults.digestionTimeInSeconds.ToString();
                // The peptide total is the sum of target and decoy digest counts, so the three
                // digestion labels always agree: 1000 targets and 250 decoys show 1250.
                peptidesResultLabel.Text = (superRun.searchSpaceResults.numberOfDigestPeptides + superRun.searchSpaceResults.numberOfDecoyPeptides).ToString();
                targetPeptidesResultLabel.Text = superRun.searchSpaceResults.numberOfDigestPeptides.ToString();
                decoyPeptidesResultLabel.Text = superRun.searchSpaceResults.numberOfDecoyPeptides.ToString();

                // The estimate, bucket count, N and spanning time are shown as stored, with no
                // rounding or unit conversion. The MB and second units appear only in the heading
                // text.
                estimateSizeResultLabel.Text = superRun.searchSpaceResults.estimatedSize.ToString();
                bucketResultLabel.Text = superRun.searchSpaceResults.numberOfBuckets.ToString();
                NResultLabel.Text = superRun.searchSpaceResults.N.ToString();
                searchSpaceExecutionResultLabel.Text = superRun.searchSpaceResults.modifyTimeInSeconds.ToString();
                // The total IMPG count adds the target and decoy totals, matching the two
                // breakdown rows below it: 40000 and 10000 give 50000.
                totalIMPResultLabel.Text = (superRun.searchSpaceResults.totalIMPG + superRun.searchSpaceResults.totalDecoyIMPG).ToString();
                totalIMPGTargetResultLabel.Text = superRun.searchSpaceResults.totalIMPG.ToString();
                totalIMPGDecoyResultLabel.Text = superRun.searchSpaceResults.totalDecoyIMPG.ToString();
                // The overall maximum is the larger of the target and decoy maxima, not their sum:
                // 12 and 9 show 12.
                maxIMPResultLabel.Text = Math.Max(superRun.searchSpaceResults.maxIMPG, superRun.searchSpaceResults.maxDecoyIMPG).ToString();
                maxIMPGTargetResultLabel.Text = superRun.searchSpaceResults.maxIMPG.ToString();
                maxIMPGDecoyResultLabel.Text = superRun.searchSpaceResults.maxDecoyIMPG.ToString();
                // This is the mean of the two averages weighted by peptide count, computed in
                // floating point: averages 4 and 2 with 1000 targets and 250 decoys show 3.6.
                double totalPeptides = (double)superRun.searchSpaceResults.numberOfDigestPeptides + superRun.searchSpaceResults.numberOfDecoyPeptides;
                // When both peptide counts are zero, the weighted formula would divide 0 by 0 and
                // give NaN. The plain mean of the two averages is shown instead, so averages of 4
                // and 2 with no peptides show 3. The double is printed with ToString's default
                // format, so a value such as 10/3 appears with many digits rather than rounded.
                avgIMPResultLabel.Text = (totalPeptides > 0
                    ? ((double)superRun.searchSpaceResults.avgIMPG * superRun.searchSpaceResults.numberOfDigestPeptides + (double)superRun.searchSpaceResults.avgDecoyIMPG * superRun.searchSpaceResults.numberOfDecoyPeptides) / totalPeptides
                    : ((double)superRun.searchSpaceResults.avgIMPG + (double)superRun.searchSpaceResults.avgDecoyIMPG) / 2).ToString();
                avgIMPGTargetResultLabel.Text = superRun.searchSpaceResults.avgIMPG.ToString();
                avgIMPGDecoyResultLabel.Text = superRun.searchSpaceResults.avgDecoyIMPG.ToString();
                // Actual size and average bucket size are copied as stored. Unlike the peptide and
                // IMPG totals, no value in this part is derived by the view.
                sizeResultLabel.Text = superRun.searchSpaceResults.trueSizeInMB.ToString();
                bucketSizeResultLabel.Text = superRun.searchSpaceResults.averageBucketSize.ToString();

                // Result labels start hidden in initGUI and are shown only after their text is
                // filled, so a placeholder such as "avg" is never seen next to a real heading.
                targetProteinsResultLabel.Visible = true;
                decoyProteinsResultLabel.Visible = true;
                digestionExecutionResultLabel.Visible = true;
                peptidesResultLabel.Visible = true;
                targetPeptidesResultLabel.Visible = true ;
                decoyPeptidesResultLabel.Visible = true ;
                estimateSizeResultLabel.Visible = true;
                bucketResultLabel.Visible = true;
                NResultLabel.Visible = true;
                searchSpaceExecutionResultLabel.Visible = true;
                totalIMPResultLabel.Visible = true;
                totalIMPGTargetResultLabel.Visible = true;
                totalIMPGDecoyResultLabel.Visible = true;
                maxIMPResultLabel.Visible = true;
                maxIMPGTargetResultLabel.Visible = true;
                maxIMPGDecoyResultLabel.Visible = true;
                avgIMPResultLabel.Visible = true;
                avgIMPGTargetResultLabel.Visible = true;
                avgIMPGDecoyResultLabel.Visible = true;
                sizeResultLabel.Visible = true;
                bucketSizeResultLabel.Visible = true;
            }
            else
            {
                // Hiding does not clear the text. A later call with results overwrites all 21
                // texts before showing them, so no stale value from a previous run becomes
                // visible.
                targetProteinsResultLabel.Visible = false;
                decoyProteinsResultLabel.Visible =  false;
                digestionExecutionResultLabel.Visible = false;
                peptidesResultLabel.Visible =  false;
                targetPeptidesResultLabel.Visible =  false;
                decoyPeptidesResultLabel.Visible =  false;
                estimateSizeResultLabel.Visible = false;
                bucketResultLabel.Visible =  false;
                NResultLabel.Visible = false;
                searchSpaceExecutionResultLabel.Visible = false;
                totalIMPResultLabel.Visible = false;
                totalIMPGTargetResultLabel.Visible = false;
                totalIMPGDecoyResultLabel.Visible = false;
                maxIMPResultLabel.Visible =  false;
                maxIMPGTargetResultLabel.Visible =  false;
                maxIMPGDecoyResultLabel.Visible =  false;
                avgIMPResultLabel.Visible =  false;
                avgIMPGTargetResultLabel.Visible =  false;
                avgIMPGDecoyResultLabel.Visible =  false;
                sizeResultLabel.Visible =  false;
                bucketSizeResultLabel.Visible = false;
            }
        }

        /// <summary>
        /// Same show-or-hide pattern as the search-space section, applied to the seven RAW value
        /// labels. The RAW file name is set in setInputValues and is not part of this toggle.
        /// </summary>
        public void setRawFileResults(SuperRun superRun)
        {
            if (superRun.rawFileResults != null)
            {
                ms1ResultLabel.Text = superRun.rawFileResults.ms1Scans.ToString();
                ms2ResultLabel.Text = superRun.rawFileResults.ms2Scans.ToString();
                // The feature, peak and empty counts fill the three indented rows under the MS2
                // count. Each is shown as stored; this section derives no totals of its own.
                featureResultLabel.Text = superRun.rawFileResults.ms2FeatureScans.ToString();
                peakResultLabel.Text = superRun.rawFileResults.ms2PeakScans.ToString();
                emptyResultLabel.Text = superRun.rawFileResults.ms2NoFeatureNoPeakScans.ToString();
                processedMS2ResultLabel.Text = superRun.rawFileResults.processedMS2Scans.ToString();
                rawExecutionResultLabel.Text = superRun.rawFileResults.executionTime.ToString();

                ms1ResultLabel.Visible = true;
                ms2ResultLabel.Visible = true;
                featureResultLabel.Visible = true;
                peakResultLabel.Visible = true;
                emptyResultLabel.Visible = true;
                processedMS2ResultLabel.Visible = true;
                rawExecutionResultLabel.Visible = true;
            }
            else
            {
                // Hidden labels keep the previous run's text. The non-null branch rewrites all
                // seven before showing them.
                ms1ResultLabel.Visible = false;
                ms2ResultLabel.Visible = false;
                featureResultLabel.Visible =  false;
                peakResultLabel.Visible = false;
                emptyResultLabel.Visible =  false;
                processedMS2ResultLabel.Visible = false;
                rawExecutionResultLabel.Visible = false;
            }
        }

        /// <summary>
        /// Passes the whole run to the plotting panel. plottingPanel is assigned in initGUI, so
        /// this works only on a fully constructed view.
        /// </summary>
        public void setPlots(SuperRun superRun)
        {
            this.plottingPanel.setSelection(superRun);
        }

        /// <summary>
        /// Uses the parent's ExecutionTimePSMFDR as the switch. A nonzero value shows the run's
        /// execution time and four counts, and zero hides all five value labels. The five headings
        /// stay visible either way.
        /// </summary>
        public void setSuperRunResults(SuperRun superRun)
        {
            if (superRun.getParent().ExecutionTimePSMFDR != 0)
            {
                // The execution time shown is read from this run itself, while the decision above
                // is made on its parent.
                this.executionTimeResultLabel.Text = superRun.executionTime.ToString();
                // The false argument is passed through to nrOfPSMs unchanged; its meaning belongs
                // to SuperRun.
                this.psmResultLabel.Text = (superRun.nrOfPSMs(false)).ToString();
                this.strippedSeqResultLabel.Text = superRun.NrOfStrippedSequenes.ToString();
                this.modPeptResultLabel.Text = superRun.NrOfModifiedSequences.ToString();
                this.precursorResultLabel.Text = superRun.NrOfPrecursors.ToString();
                this.executionTimeResultLabel.Visible = true;
                this.psmResultLabel.Visible = true;
                this.strippedSeqResultLabel.Visible = true;
                this.modPeptResultLabel.Visible = true;
                this.precursorResultLabel.Visible = true;
            }
            else
            {
                // As in the other setters, hiding leaves the old text in place. The nonzero branch
                // writes all five texts before making them visible.
                this.executionTimeResultLabel.Visible = false;
                this.psmResultLabel.Visible = false;
                this.strippedSeqResultLabel.Visible = false;
                this.modPeptResultLabel.Visible = false;
                this.precursorResultLabel.Visible = false;
            }
        }
        #endregion

        /// <summary>
        /// components is disposed only when disposing is true and it has been assigned.
        /// base.Dispose then releases the control itself and, as for any WinForms Control, the
        /// child controls in its Controls tree, such as the group boxes and labels.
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
        /// Sets only this control's own properties. ResumeLayout(false) ends the suspended block
        /// without forcing a layout pass. The base size of 1208 by 527 is smaller than the 1329 by
        /// 823 area the boxes cover, so with AutoScroll both a horizontal and a vertical scroll bar
        /// appear while the control keeps that size.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SuperRunResultView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Name = "SuperRunResultView";
            this.Size = new System.Drawing.Size(1208, 527);
            this.ResumeLayout(false);

        }
    }
}
