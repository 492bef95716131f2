namespace SearchEngine_GUI {
    partial class SearchSpaceAnalysisPanel {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchSpaceAnalysisPanel));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.searchSpaceExecutionLabel = new Telerik.WinControls.UI.RadLabel();
            this.NLabel = new Telerik.WinControls.UI.RadLabel();
            this.avgIMPlabel = new Telerik.WinControls.UI.RadLabel();
            this.maxIMPlabel = new Telerik.WinControls.UI.RadLabel();
            this.totalIMPLabel = new Telerik.WinControls.UI.RadLabel();
            this.bucketSizeLabel = new Telerik.WinControls.UI.RadLabel();
            this.bucketLabel = new Telerik.WinControls.UI.RadLabel();
            this.sizeLabel = new Telerik.WinControls.UI.RadLabel();
            this.estimateSizeLabel = new Telerik.WinControls.UI.RadLabel();
            this.digestionExecutionLabel = new Telerik.WinControls.UI.RadLabel();
            this.peptidesLabel = new Telerik.WinControls.UI.RadLabel();
            this.analysisLabel = new Telerik.WinControls.UI.RadLabel();
            this.fastaLabel = new Telerik.WinControls.UI.RadLabel();
            this.psmLabel = new Telerik.WinControls.UI.RadLabel();
            this.strippedSeqLabel = new Telerik.WinControls.UI.RadLabel();
            this.modPeptLabel = new Telerik.WinControls.UI.RadLabel();
            this.precursorLabel = new Telerik.WinControls.UI.RadLabel();
            this.rawExecutionLabel = new Telerik.WinControls.UI.RadLabel();
            this.processedMS2Label = new Telerik.WinControls.UI.RadLabel();
            this.emptyLabel = new Telerik.WinControls.UI.RadLabel();
            this.peakLabel = new Telerik.WinControls.UI.RadLabel();
            this.featurelabel = new Telerik.WinControls.UI.RadLabel();
            this.ms2Label = new Telerik.WinControls.UI.RadLabel();
            this.ms1Label = new Telerik.WinControls.UI.RadLabel();
            this.rawNameLabel = new Telerik.WinControls.UI.RadLabel();
            this.progressBar = new Telerik.WinControls.UI.RadProgressBar();
            this.statusPanel = new Telerik.WinControls.UI.RadPanel();
            this.searchGroupBox = new GuiTemplates.GroupBoxTemplate();
            this.resultsGroupBox = new GuiTemplates.GroupBoxTemplate();
            this.precursorResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.modPeptResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.strippedSeqResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.psmResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.resultPanel = new Telerik.WinControls.UI.RadPanel();
            this.plotPanelHolder = new Telerik.WinControls.UI.RadPanel();
            this.rawGroupBox = new GuiTemplates.GroupBoxTemplate();
            this.rawExecutionResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.processedMS2ResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.emptyResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.peakResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.featureResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.ms2ResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.ms1ResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.rawNameResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.searchSpaceGroupBox = new GuiTemplates.GroupBoxTemplate();
            this.avgIMPGDecoyResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.avgIMPGTargetResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.avgIMPGDecoyLabel = new Telerik.WinControls.UI.RadLabel();
            this.avgIMPGTargetLabel = new Telerik.WinControls.UI.RadLabel();
            this.maxIMPGDecoyResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.maxIMPGTargetResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.maxIMPGDecoyLabel = new Telerik.WinControls.UI.RadLabel();
            this.maxIMPGTargetLabel = new Telerik.WinControls.UI.RadLabel();
            this.totalIMPGDecoyResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.totalIMPGTargetResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.totalIMPGDecoyLabel = new Telerik.WinControls.UI.RadLabel();
            this.totalIMPGTargetLabel = new Telerik.WinControls.UI.RadLabel();
            this.searchSpaceExecutionResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.NResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.avgIMPResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.maxIMPResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.totalIMPResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.bucketSizeResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.bucketResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.sizeResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.estimateSizeResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.digestionGroupBox = new GuiTemplates.GroupBoxTemplate();
            this.decoyPeptidesResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.targetPeptidesResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.decoyPeptidesLabel = new Telerik.WinControls.UI.RadLabel();
            this.targetPeptidesLabel = new Telerik.WinControls.UI.RadLabel();
            this.digestionExecutionResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.peptidesResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.inputGroupBox = new GuiTemplates.GroupBoxTemplate();
            this.decoyProteinsResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.targetProteinsResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.decoyProteinsLabel = new Telerik.WinControls.UI.RadLabel();
            this.targetProteinsLabel = new Telerik.WinControls.UI.RadLabel();
            this.analysisResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.fastaResultLabel = new Telerik.WinControls.UI.RadLabel();
            this.totalExTime = new Telerik.WinControls.UI.RadLabel();
            this.totalExTimeResult = new Telerik.WinControls.UI.RadLabel();
            ((System.ComponentModel.ISupportInitialize)(this.searchSpaceExecutionLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPlabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPlabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bucketSizeLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bucketLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sizeLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.estimateSizeLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.digestionExecutionLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peptidesLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysisLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fastaLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.psmLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.strippedSeqLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.modPeptLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.precursorLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rawExecutionLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.processedMS2Label)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptyLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peakLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.featurelabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ms2Label)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ms1Label)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rawNameLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusPanel)).BeginInit();
            this.statusPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.searchGroupBox)).BeginInit();
            this.searchGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resultsGroupBox)).BeginInit();
            this.resultsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.precursorResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.modPeptResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.strippedSeqResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.psmResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.resultPanel)).BeginInit();
            this.resultPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.plotPanelHolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rawGroupBox)).BeginInit();
            this.rawGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rawExecutionResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.processedMS2ResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptyResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peakResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.featureResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ms2ResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ms1ResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rawNameResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchSpaceGroupBox)).BeginInit();
            this.searchSpaceGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPGDecoyResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPGTargetResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPGDecoyLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPGTargetLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPGDecoyResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPGTargetResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPGDecoyLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPGTargetLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPGDecoyResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPGTargetResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPGDecoyLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPGTargetLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchSpaceExecutionResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bucketSizeResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bucketResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sizeResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.estimateSizeResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.digestionGroupBox)).BeginInit();
            this.digestionGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.decoyPeptidesResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPeptidesResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.decoyPeptidesLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPeptidesLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.digestionExecutionResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peptidesResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.inputGroupBox)).BeginInit();
            this.inputGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.decoyProteinsResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetProteinsResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.decoyProteinsLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetProteinsLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysisResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fastaResultLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalExTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalExTimeResult)).BeginInit();
            this.SuspendLayout();
            // 
            // searchSpaceExecutionLabel
            // 
            this.searchSpaceExecutionLabel.Location = new System.Drawing.Point(15, 371);
            this.searchSpaceExecutionLabel.Name = "searchSpaceExecutionLabel";
            this.searchSpaceExecutionLabel.Size = new System.Drawing.Size(97, 18);
            this.searchSpaceExecutionLabel.TabIndex = 9;
            this.searchSpaceExecutionLabel.Text = "Execution time [s]:";
            this.toolTip.SetToolTip(this.searchSpaceExecutionLabel, "Execution time of modifying the peptides given a list of digested peptides.");
            // 
            // NLabel
            // 
            this.NLabel.Location = new System.Drawing.Point(15, 347);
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
            this.toolTip.SetToolTip(this.maxIMPlabel, "Every digested peptide has a number of isobaric modified peptide groups.\r\nThis is " +
        "the maximum number for all digested peptides.");
            // 
            // totalIMPLabel
            // 
            this.totalIMPLabel.Location = new System.Drawing.Point(15, 130);
            this.totalIMPLabel.Name = "totalIMPLabel";
            this.totalIMPLabel.Size = new System.Drawing.Size(300, 18);
            this.totalIMPLabel.TabIndex = 5;
            this.totalIMPLabel.Text = "Total number of isobaric modified peptide groups (IMPGs):";
            this.toolTip.SetToolTip(this.totalIMPLabel, resources.GetString("totalIMPLabel.ToolTip"));
            // 
            // bucketSizeLabel
            // 
            this.bucketSizeLabel.Location = new System.Drawing.Point(15, 105);
            this.bucketSizeLabel.Name = "bucketSizeLabel";
            this.bucketSizeLabel.Size = new System.Drawing.Size(135, 18);
            this.bucketSizeLabel.TabIndex = 4;
            this.bucketSizeLabel.Text = "Average bucket size [MB]:";
            this.toolTip.SetToolTip(this.bucketSizeLabel, "Average size of 1 bucket in MB.\r\nCalculated as the total search space size / numb" +
        "er of buckets.");
            // 
            // bucketLabel
            // 
            this.bucketLabel.Location = new System.Drawing.Point(15, 80);
            this.bucketLabel.Name = "bucketLabel";
            this.bucketLabel.Size = new System.Drawing.Size(105, 18);
            this.bucketLabel.TabIndex = 3;
            this.bucketLabel.Text = "Number of Buckets:";
            this.toolTip.SetToolTip(this.bucketLabel, resources.GetString("bucketLabel.ToolTip"));
            // 
            // sizeLabel
            // 
            this.sizeLabel.Location = new System.Drawing.Point(15, 55);
            this.sizeLabel.Name = "sizeLabel";
            this.sizeLabel.Size = new System.Drawing.Size(162, 18);
            this.sizeLabel.TabIndex = 2;
            this.sizeLabel.Text = "Total size of search space [MB]:";
            this.toolTip.SetToolTip(this.sizeLabel, "Actual size in MB of the search space.\r\nSize is calculated as:\r\nmodified peptide" +
        "s * size of 1 modified peptide.");
            // 
            // estimateSizeLabel
            // 
            this.estimateSizeLabel.Location = new System.Drawing.Point(15, 30);
            this.estimateSizeLabel.Name = "estimateSizeLabel";
            this.estimateSizeLabel.Size = new System.Drawing.Size(179, 18);
            this.estimateSizeLabel.TabIndex = 1;
            this.estimateSizeLabel.Text = "Estimate of search space size [MB]:";
            this.toolTip.SetToolTip(this.estimateSizeLabel, "An estimation in MB on how big the search space will be. \r\nSize is calculated as:" +
        "\r\n1.2 * size of 1 modified peptide * number of modified peptides for N proteins" +
        " / N * total number of proteins.");
            // 
            // digestionExecutionLabel
            // 
            this.digestionExecutionLabel.Location = new System.Drawing.Point(15, 102);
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
            this.toolTip.SetToolTip(this.peptidesLabel, "Number of digested peptides. \r\nA digest peptide is uniquely defined by its prote" +
        "in index in the fasta file,\r\nits starting position, length and its sequence has" +
        "h.");
            // 
            // analysisLabel
            // 
            this.analysisLabel.Location = new System.Drawing.Point(15, 101);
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
            // psmLabel
            // 
            this.psmLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.psmLabel.Location = new System.Drawing.Point(4, 29);
            this.psmLabel.Name = "psmLabel";
            this.psmLabel.Size = new System.Drawing.Size(100, 18);
            this.psmLabel.TabIndex = 0;
            this.psmLabel.Text = "Number of PSMs:";
            this.toolTip.SetToolTip(this.psmLabel, "Number of found PSMs (CMID-scan)");
            // 
            // strippedSeqLabel
            // 
            this.strippedSeqLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.strippedSeqLabel.Location = new System.Drawing.Point(4, 53);
            this.strippedSeqLabel.Name = "strippedSeqLabel";
            this.strippedSeqLabel.Size = new System.Drawing.Size(173, 18);
            this.strippedSeqLabel.TabIndex = 1;
            this.strippedSeqLabel.Text = "Number of stripped sequences:";
            this.toolTip.SetToolTip(this.strippedSeqLabel, "The number of unique stripped sequences created from the PSMs");
            // 
            // modPeptLabel
            // 
            this.modPeptLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.modPeptLabel.Location = new System.Drawing.Point(4, 77);
            this.modPeptLabel.Name = "modPeptLabel";
            this.modPeptLabel.Size = new System.Drawing.Size(168, 18);
            this.modPeptLabel.TabIndex = 2;
            this.modPeptLabel.Text = "Number of modified peptides:";
            this.toolTip.SetToolTip(this.modPeptLabel, "Number of unique modified peptides created from the PSMs");
            // 
            // precursorLabel
            // 
            this.precursorLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.precursorLabel.Location = new System.Drawing.Point(4, 101);
            this.precursorLabel.Name = "precursorLabel";
            this.precursorLabel.Size = new System.Drawing.Size(126, 18);
            this.precursorLabel.TabIndex = 3;
            this.precursorLabel.Text = "Number of precursors:";
            this.toolTip.SetToolTip(this.precursorLabel, "The number of unique precursors (modified peptide+charge) created from the PSMs");
            // 
            // rawExecutionLabel
            // 
            this.rawExecutionLabel.Location = new System.Drawing.Point(15, 199);
            this.rawExecutionLabel.Name = "rawExecutionLabel";
            this.rawExecutionLabel.Size = new System.Drawing.Size(97, 18);
            this.rawExecutionLabel.TabIndex = 15;
            this.rawExecutionLabel.Text = "Execution time [s]:";
            this.toolTip.SetToolTip(this.rawExecutionLabel, "Execution time of processing the RAW file");
            // 
            // processedMS2Label
            // 
            this.processedMS2Label.Location = new System.Drawing.Point(15, 174);
            this.processedMS2Label.Name = "processedMS2Label";
            this.processedMS2Label.Size = new System.Drawing.Size(172, 18);
            this.processedMS2Label.TabIndex = 13;
            this.processedMS2Label.Text = "Number of processed MS2 scans:";
            this.toolTip.SetToolTip(this.processedMS2Label, resources.GetString("processedMS2Label.ToolTip"));
            // 
            // emptyLabel
            // 
            this.emptyLabel.Location = new System.Drawing.Point(48, 150);
            this.emptyLabel.Name = "emptyLabel";
            this.emptyLabel.Size = new System.Drawing.Size(191, 18);
            this.emptyLabel.TabIndex = 11;
            this.emptyLabel.Text = "MS2 scans without peaks or features:";
            this.toolTip.SetToolTip(this.emptyLabel, "Number of MS2 scans that cannot be connected to a feature or a peak in the corre" +
        "sponding MS1 scan");
            // 
            // peakLabel
            // 
            this.peakLabel.Location = new System.Drawing.Point(48, 126);
            this.peakLabel.Name = "peakLabel";
            this.peakLabel.Size = new System.Drawing.Size(183, 18);
            this.peakLabel.TabIndex = 9;
            this.peakLabel.Text = "MS2 scans with peaks (no features):";
            this.toolTip.SetToolTip(this.peakLabel, "Number of MS2 scans that cannot be connected to a feature in the corresponding" +
        " MS1 scan, but can be connected to a peak");
            // 
            // featurelabel
            // 
            this.featurelabel.Location = new System.Drawing.Point(48, 101);
            this.featurelabel.Name = "featurelabel";
            this.featurelabel.Size = new System.Drawing.Size(129, 18);
            this.featurelabel.TabIndex = 7;
            this.featurelabel.Text = "MS2 scans with features:";
            this.toolTip.SetToolTip(this.featurelabel, "Number of MS2 scans that can be connected to a feature in the corresponding MS1 s" +
        "can");
            // 
            // ms2Label
            // 
            this.ms2Label.Location = new System.Drawing.Point(15, 77);
            this.ms2Label.Name = "ms2Label";
            this.ms2Label.Size = new System.Drawing.Size(119, 18);
            this.ms2Label.TabIndex = 5;
            this.ms2Label.Text = "Number of MS2 scans:";
            this.toolTip.SetToolTip(this.ms2Label, "Number of MS2 scans in the RAW file");
            // 
            // ms1Label
            // 
            this.ms1Label.Location = new System.Drawing.Point(15, 53);
            this.ms1Label.Name = "ms1Label";
            this.ms1Label.Size = new System.Drawing.Size(119, 18);
            this.ms1Label.TabIndex = 3;
            this.ms1Label.Text = "Number of MS1 scans:";
            this.toolTip.SetToolTip(this.ms1Label, "Number of MS1 scans in the file");
            // 
            // rawNameLabel
            // 
            this.rawNameLabel.Location = new System.Drawing.Point(15, 29);
            this.rawNameLabel.Name = "rawNameLabel";
            this.rawNameLabel.Size = new System.Drawing.Size(98, 18);
            this.rawNameLabel.TabIndex = 1;
            this.rawNameLabel.Text = "Name of RAW file:";
            this.toolTip.SetToolTip(this.rawNameLabel, "Name of the RAW file on which the search is performed");
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(7, 6);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(204, 24);
            this.progressBar.TabIndex = 3;
            // 
            // statusPanel
            // 
            this.statusPanel.Controls.Add(this.progressBar);
            this.statusPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.statusPanel.Location = new System.Drawing.Point(0, 706);
            this.statusPanel.Name = "statusPanel";
            this.statusPanel.Size = new System.Drawing.Size(1412, 33);
            this.statusPanel.TabIndex = 4;
            // 
            // searchGroupBox
            // 
            this.searchGroupBox.BackColor = System.Drawing.Color.White;
            this.searchGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            this.searchGroupBox.Controls.Add(this.resultsGroupBox);
            this.searchGroupBox.Controls.Add(this.resultPanel);
            this.searchGroupBox.Controls.Add(this.plotPanelHolder);
            this.searchGroupBox.HeaderImage = null;
            this.searchGroupBox.Location = new System.Drawing.Point(576, 241);
            this.searchGroupBox.Name = "searchGroupBox";
            this.searchGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.searchGroupBox.Size = new System.Drawing.Size(753, 452);
            this.searchGroupBox.TabIndex = 6;
            this.searchGroupBox.Title = "Searches";
            // 
            // resultsGroupBox
            // 
            this.resultsGroupBox.BackColor = System.Drawing.Color.White;
            this.resultsGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
            this.resultsGroupBox.Controls.Add(this.totalExTimeResult);
            this.resultsGroupBox.Controls.Add(this.totalExTime);
            this.resultsGroupBox.Controls.Add(this.precursorResultLabel);
            this.resultsGroupBox.Controls.Add(this.modPeptResultLabel);
            this.resultsGroupBox.Controls.Add(this.psmLabel);
            this.resultsGroupBox.Controls.Add(this.strippedSeqResultLabel);
            this.resultsGroupBox.Controls.Add(this.strippedSeqLabel);
            this.resultsGroupBox.Controls.Add(this.psmResultLabel);
            this.resultsGroupBox.Controls.Add(this.modPeptLabel);
            this.resultsGroupBox.Controls.Add(this.precursorLabel);
            this.resultsGroupBox.HeaderImage = null;
            this.resultsGroupBox.Location = new System.Drawing.Point(0, 303);
            this.resultsGroupBox.Name = "resultsGroupBox";
            this.resultsGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.resultsGroupBox.Size = new System.Drawing.Size(330, 149);
            this.resultsGroupBox.TabIndex = 4;
            this.resultsGroupBox.Title = "Results";
            // 
            // precursorResultLabel
            // 
            this.precursorResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.precursorResultLabel.Location = new System.Drawing.Point(191, 98);
            this.precursorResultLabel.Name = "precursorResultLabel";
            this.precursorResultLabel.Size = new System.Drawing.Size(62, 18);
            this.precursorResultLabel.TabIndex = 7;
            this.precursorResultLabel.Text = "precursors";
            this.precursorResultLabel.Visible = false;
            // 
            // modPeptResultLabel
            // 
            this.modPeptResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.modPeptResultLabel.Location = new System.Drawing.Point(191, 74);
            this.modPeptResultLabel.Name = "modPeptResultLabel";
            this.modPeptResultLabel.Size = new System.Drawing.Size(103, 18);
            this.modPeptResultLabel.TabIndex = 6;
            this.modPeptResultLabel.Text = "modified peptides";
            this.modPeptResultLabel.Visible = false;
            // 
            // strippedSeqResultLabel
            // 
            this.strippedSeqResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.strippedSeqResultLabel.Location = new System.Drawing.Point(191, 50);
            this.strippedSeqResultLabel.Name = "strippedSeqResultLabel";
            this.strippedSeqResultLabel.Size = new System.Drawing.Size(108, 18);
            this.strippedSeqResultLabel.TabIndex = 5;
            this.strippedSeqResultLabel.Text = "stripped sequences";
            this.strippedSeqResultLabel.Visible = false;
            // 
            // psmResultLabel
            // 
            this.psmResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.psmResultLabel.Location = new System.Drawing.Point(191, 29);
            this.psmResultLabel.Name = "psmResultLabel";
            this.psmResultLabel.Size = new System.Drawing.Size(35, 18);
            this.psmResultLabel.TabIndex = 4;
            this.psmResultLabel.Text = "PSMs";
            this.psmResultLabel.Visible = false;
            // 
            // resultPanel
            // 
            this.resultPanel.AutoScroll = true;
            this.resultPanel.Location = new System.Drawing.Point(4, 29);
            this.resultPanel.Name = "resultPanel";
            this.resultPanel.Size = new System.Drawing.Size(326, 272);
            this.resultPanel.TabIndex = 4;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.resultPanel.GetChildAt(0).GetChildAt(1))).Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
            // 
            // plotPanelHolder
            // 
            this.plotPanelHolder.Location = new System.Drawing.Point(330, 0);
            this.plotPanelHolder.Name = "plotPanelHolder";
            this.plotPanelHolder.Size = new System.Drawing.Size(423, 452);
            this.plotPanelHolder.TabIndex = 3;
            // 
            // rawGroupBox
            // 
            this.rawGroupBox.BackColor = System.Drawing.Color.White;
            this.rawGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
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
            this.rawGroupBox.Location = new System.Drawing.Point(576, 15);
            this.rawGroupBox.Name = "rawGroupBox";
            this.rawGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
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
            this.rawNameResultLabel.Text = "RAW file used";
            this.rawNameResultLabel.Visible = false;
            // 
            // searchSpaceGroupBox
            // 
            this.searchSpaceGroupBox.BackColor = System.Drawing.Color.White;
            this.searchSpaceGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(90)))), ((int)(((byte)(130)))));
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
            // 
            // avgIMPGTargetLabel
            // 
            this.avgIMPGTargetLabel.Location = new System.Drawing.Point(48, 299);
            this.avgIMPGTargetLabel.Name = "avgIMPGTargetLabel";
            this.avgIMPGTargetLabel.Size = new System.Drawing.Size(155, 18);
            this.avgIMPGTargetLabel.TabIndex = 27;
            this.avgIMPGTargetLabel.Text = "Avg IMPG for target peptides:";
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
            // 
            // maxIMPGTargetLabel
            // 
            this.maxIMPGTargetLabel.Location = new System.Drawing.Point(48, 227);
            this.maxIMPGTargetLabel.Name = "maxIMPGTargetLabel";
            this.maxIMPGTargetLabel.Size = new System.Drawing.Size(157, 18);
            this.maxIMPGTargetLabel.TabIndex = 23;
            this.maxIMPGTargetLabel.Text = "Max IMPG for target peptides:";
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
            // 
            // totalIMPGTargetLabel
            // 
            this.totalIMPGTargetLabel.Location = new System.Drawing.Point(48, 154);
            this.totalIMPGTargetLabel.Name = "totalIMPGTargetLabel";
            this.totalIMPGTargetLabel.Size = new System.Drawing.Size(161, 18);
            this.totalIMPGTargetLabel.TabIndex = 19;
            this.totalIMPGTargetLabel.Text = "Total IMPG for target peptides:";
            // 
            // searchSpaceExecutionResultLabel
            // 
            this.searchSpaceExecutionResultLabel.Location = new System.Drawing.Point(406, 371);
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
            // 
            // targetPeptidesLabel
            // 
            this.targetPeptidesLabel.Location = new System.Drawing.Point(48, 54);
            this.targetPeptidesLabel.Name = "targetPeptidesLabel";
            this.targetPeptidesLabel.Size = new System.Drawing.Size(142, 18);
            this.targetPeptidesLabel.TabIndex = 5;
            this.targetPeptidesLabel.Text = "Number of target peptides:";
            // 
            // digestionExecutionResultLabel
            // 
            this.digestionExecutionResultLabel.Location = new System.Drawing.Point(366, 102);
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
            // 
            // targetProteinsLabel
            // 
            this.targetProteinsLabel.Location = new System.Drawing.Point(48, 53);
            this.targetProteinsLabel.Name = "targetProteinsLabel";
            this.targetProteinsLabel.Size = new System.Drawing.Size(140, 18);
            this.targetProteinsLabel.TabIndex = 5;
            this.targetProteinsLabel.Text = "Number of target proteins:";
            // 
            // analysisResultLabel
            // 
            this.analysisResultLabel.Location = new System.Drawing.Point(366, 101);
            this.analysisResultLabel.Name = "analysisResultLabel";
            this.analysisResultLabel.Size = new System.Drawing.Size(113, 18);
            this.analysisResultLabel.TabIndex = 4;
            this.analysisResultLabel.Text = "analysis schema used";
            this.analysisResultLabel.Visible = false;
            // 
            // fastaResultLabel
            // 
            this.fastaResultLabel.Location = new System.Drawing.Point(366, 29);
            this.fastaResultLabel.Name = "fastaResultLabel";
            this.fastaResultLabel.Size = new System.Drawing.Size(75, 18);
            this.fastaResultLabel.TabIndex = 3;
            this.fastaResultLabel.Text = "fasta file used";
            this.fastaResultLabel.Visible = false;
            // 
            // totalExTime
            // 
            this.totalExTime.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.totalExTime.Location = new System.Drawing.Point(4, 125);
            this.totalExTime.Name = "totalExTime";
            this.totalExTime.Size = new System.Drawing.Size(151, 18);
            this.totalExTime.TabIndex = 8;
            this.totalExTime.Text = "Total execution time [min]:";
            // 
            // totalExTimeResult
            // 
            this.totalExTimeResult.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.totalExTimeResult.Location = new System.Drawing.Point(191, 122);
            this.totalExTimeResult.Name = "totalExTimeResult";
            this.totalExTimeResult.Size = new System.Drawing.Size(30, 18);
            this.totalExTimeResult.TabIndex = 9;
            this.totalExTimeResult.Text = "time";
            this.totalExTimeResult.Visible = false;
            // 
            // SearchSpaceAnalysisPanel
            // 
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.searchGroupBox);
            this.Controls.Add(this.rawGroupBox);
            this.Controls.Add(this.statusPanel);
            this.Controls.Add(this.searchSpaceGroupBox);
            this.Controls.Add(this.digestionGroupBox);
            this.Controls.Add(this.inputGroupBox);
            this.Name = "SearchSpaceAnalysisPanel";
            this.Size = new System.Drawing.Size(1412, 739);
            ((System.ComponentModel.ISupportInitialize)(this.searchSpaceExecutionLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPlabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPlabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bucketSizeLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bucketLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sizeLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.estimateSizeLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.digestionExecutionLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peptidesLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysisLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fastaLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.psmLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.strippedSeqLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.modPeptLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.precursorLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rawExecutionLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.processedMS2Label)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptyLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peakLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.featurelabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ms2Label)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ms1Label)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rawNameLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusPanel)).EndInit();
            this.statusPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.searchGroupBox)).EndInit();
            this.searchGroupBox.ResumeLayout(false);
            this.searchGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resultsGroupBox)).EndInit();
            this.resultsGroupBox.ResumeLayout(false);
            this.resultsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.precursorResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.modPeptResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.strippedSeqResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.psmResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.resultPanel)).EndInit();
            this.resultPanel.ResumeLayout(false);
            this.resultPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.plotPanelHolder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rawGroupBox)).EndInit();
            this.rawGroupBox.ResumeLayout(false);
            this.rawGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rawExecutionResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.processedMS2ResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptyResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peakResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.featureResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ms2ResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ms1ResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rawNameResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchSpaceGroupBox)).EndInit();
            this.searchSpaceGroupBox.ResumeLayout(false);
            this.searchSpaceGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPGDecoyResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPGTargetResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPGDecoyLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPGTargetLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPGDecoyResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPGTargetResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPGDecoyLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPGTargetLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPGDecoyResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPGTargetResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPGDecoyLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPGTargetLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchSpaceExecutionResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.avgIMPResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxIMPResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalIMPResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bucketSizeResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bucketResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sizeResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.estimateSizeResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.digestionGroupBox)).EndInit();
            this.digestionGroupBox.ResumeLayout(false);
            this.digestionGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.decoyPeptidesResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPeptidesResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.decoyPeptidesLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPeptidesLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.digestionExecutionResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peptidesResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.inputGroupBox)).EndInit();
            this.inputGroupBox.ResumeLayout(false);
            this.inputGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.decoyProteinsResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetProteinsResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.decoyProteinsLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetProteinsLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysisResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fastaResultLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalExTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalExTimeResult)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private GuiTemplates.GroupBoxTemplate inputGroupBox;
        private Telerik.WinControls.UI.RadLabel analysisResultLabel;
        private Telerik.WinControls.UI.RadLabel fastaResultLabel;
        private Telerik.WinControls.UI.RadLabel analysisLabel;
        private Telerik.WinControls.UI.RadLabel fastaLabel;
        private GuiTemplates.GroupBoxTemplate digestionGroupBox;
        private GuiTemplates.GroupBoxTemplate searchSpaceGroupBox;
        private Telerik.WinControls.UI.RadLabel digestionExecutionResultLabel;
        private Telerik.WinControls.UI.RadLabel peptidesResultLabel;
        private Telerik.WinControls.UI.RadLabel digestionExecutionLabel;
        private Telerik.WinControls.UI.RadLabel peptidesLabel;
        private Telerik.WinControls.UI.RadLabel estimateSizeResultLabel;
        private Telerik.WinControls.UI.RadLabel searchSpaceExecutionLabel;
        private Telerik.WinControls.UI.RadLabel NLabel;
        private Telerik.WinControls.UI.RadLabel avgIMPlabel;
        private Telerik.WinControls.UI.RadLabel maxIMPlabel;
        private Telerik.WinControls.UI.RadLabel totalIMPLabel;
        private Telerik.WinControls.UI.RadLabel bucketSizeLabel;
        private Telerik.WinControls.UI.RadLabel bucketLabel;
        private Telerik.WinControls.UI.RadLabel sizeLabel;
        private Telerik.WinControls.UI.RadLabel estimateSizeLabel;
        private Telerik.WinControls.UI.RadLabel maxIMPResultLabel;
        private Telerik.WinControls.UI.RadLabel totalIMPResultLabel;
        private Telerik.WinControls.UI.RadLabel bucketSizeResultLabel;
        private Telerik.WinControls.UI.RadLabel bucketResultLabel;
        private Telerik.WinControls.UI.RadLabel sizeResultLabel;
        private Telerik.WinControls.UI.RadLabel searchSpaceExecutionResultLabel;
        private Telerik.WinControls.UI.RadLabel NResultLabel;
        private Telerik.WinControls.UI.RadLabel avgIMPResultLabel;
        private System.Windows.Forms.ToolTip toolTip;
        private Telerik.WinControls.UI.RadLabel decoyPeptidesResultLabel;
        private Telerik.WinControls.UI.RadLabel targetPeptidesResultLabel;
        private Telerik.WinControls.UI.RadLabel decoyPeptidesLabel;
        private Telerik.WinControls.UI.RadLabel targetPeptidesLabel;
        private Telerik.WinControls.UI.RadLabel avgIMPGDecoyResultLabel;
        private Telerik.WinControls.UI.RadLabel avgIMPGTargetResultLabel;
        private Telerik.WinControls.UI.RadLabel avgIMPGDecoyLabel;
        private Telerik.WinControls.UI.RadLabel avgIMPGTargetLabel;
        private Telerik.WinControls.UI.RadLabel maxIMPGDecoyResultLabel;
        private Telerik.WinControls.UI.RadLabel maxIMPGTargetResultLabel;
        private Telerik.WinControls.UI.RadLabel maxIMPGDecoyLabel;
        private Telerik.WinControls.UI.RadLabel maxIMPGTargetLabel;
        private Telerik.WinControls.UI.RadLabel totalIMPGDecoyResultLabel;
        private Telerik.WinControls.UI.RadLabel totalIMPGTargetResultLabel;
        private Telerik.WinControls.UI.RadLabel totalIMPGDecoyLabel;
        private Telerik.WinControls.UI.RadLabel totalIMPGTargetLabel;
        private Telerik.WinControls.UI.RadLabel decoyProteinsResultLabel;
        private Telerik.WinControls.UI.RadLabel targetProteinsResultLabel;
        private Telerik.WinControls.UI.RadLabel decoyProteinsLabel;
        private Telerik.WinControls.UI.RadLabel targetProteinsLabel;
        private Telerik.WinControls.UI.RadProgressBar progressBar;
        private Telerik.WinControls.UI.RadPanel statusPanel;
        private GuiTemplates.GroupBoxTemplate rawGroupBox;
        private Telerik.WinControls.UI.RadLabel processedMS2ResultLabel;
        private Telerik.WinControls.UI.RadLabel processedMS2Label;
        private Telerik.WinControls.UI.RadLabel emptyResultLabel;
        private Telerik.WinControls.UI.RadLabel emptyLabel;
        private Telerik.WinControls.UI.RadLabel peakResultLabel;
        private Telerik.WinControls.UI.RadLabel peakLabel;
        private Telerik.WinControls.UI.RadLabel featureResultLabel;
        private Telerik.WinControls.UI.RadLabel featurelabel;
        private Telerik.WinControls.UI.RadLabel ms2ResultLabel;
        private Telerik.WinControls.UI.RadLabel ms2Label;
        private Telerik.WinControls.UI.RadLabel ms1ResultLabel;
        private Telerik.WinControls.UI.RadLabel ms1Label;
        private Telerik.WinControls.UI.RadLabel rawNameResultLabel;
        private Telerik.WinControls.UI.RadLabel rawNameLabel;
        private Telerik.WinControls.UI.RadLabel rawExecutionResultLabel;
        private Telerik.WinControls.UI.RadLabel rawExecutionLabel;
        private GuiTemplates.GroupBoxTemplate searchGroupBox;
        private Telerik.WinControls.UI.RadPanel plotPanelHolder;
        private Telerik.WinControls.UI.RadLabel precursorResultLabel;
        private Telerik.WinControls.UI.RadLabel modPeptResultLabel;
        private Telerik.WinControls.UI.RadLabel strippedSeqResultLabel;
        private Telerik.WinControls.UI.RadLabel psmResultLabel;
        private Telerik.WinControls.UI.RadLabel precursorLabel;
        private Telerik.WinControls.UI.RadLabel modPeptLabel;
        private Telerik.WinControls.UI.RadLabel strippedSeqLabel;
        private Telerik.WinControls.UI.RadLabel psmLabel;
        private GuiTemplates.GroupBoxTemplate resultsGroupBox;
        private Telerik.WinControls.UI.RadPanel resultPanel;
        private Telerik.WinControls.UI.RadLabel totalExTimeResult;
        private Telerik.WinControls.UI.RadLabel totalExTime;
    }
}
