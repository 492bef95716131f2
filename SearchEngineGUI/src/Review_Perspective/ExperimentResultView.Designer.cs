using System.Windows.Forms;
using SearchEngine_TransferObjects;
using GuiTemplates;
using SearchEngineProcessLayer.Settings;
using Telerik.WinControls.UI;
using System.Drawing;

namespace SearchEngine_GUI.Review_Perspective
{
    public class ExperimentResultView : UserControl
    {
        private System.ComponentModel.IContainer components = null;

        ToolTip toolTip = new ToolTip();

        // Labels in experiment details
        RadLabel expNameLabel = new RadLabel();
        RadLabel expNameResultLabel = new RadLabel();
        RadLabel superRunCountLabel = new RadLabel();
        RadLabel superRunCountResultLabel = new RadLabel();
        GroupBoxTemplate inputGroupBox = new GroupBoxTemplate();

        // Labels in experiment results
        RadLabel psmLabel = new RadLabel();
        RadLabel strippedSeqLabel = new RadLabel();
        RadLabel modPeptLabel = new RadLabel();
        RadLabel precursorLabel = new RadLabel();
        RadLabel precursorResultLabel = new RadLabel();
        RadLabel modPeptResultLabel = new RadLabel();
        RadLabel strippedSeqResultLabel = new RadLabel();
        RadLabel psmResultLabel = new RadLabel();
        RadLabel proteinLabel = new RadLabel();
        RadLabel proteinResultLabel = new RadLabel();
        RadLabel proteinGroupLabel = new RadLabel();
        RadLabel proteinGroupResultLabel = new RadLabel();
        RadLabel executionTimeLabel = new RadLabel();
        RadLabel executionTimeResultLabel = new RadLabel();
        GroupBoxTemplate expResultsGroupBox = new GroupBoxTemplate();

        // Labels in  execution time
        RadLabel psmFDRTimeLabel = new RadLabel();
        RadLabel psmFDRTimeResultLabel = new RadLabel();
        RadLabel protInfTimeLabel = new RadLabel();
        RadLabel protInfTimeResultLabel = new RadLabel();
        RadLabel protFDRLabel = new RadLabel();
        RadLabel protFDRResultLabel = new RadLabel();
        RadLabel speclibgenLabel = new RadLabel();
        RadLabel speclibgenResultLabel = new RadLabel();
        RadLabel qcTimeLabel = new RadLabel();
        RadLabel qcTimeResultLabel = new RadLabel();
        GroupBoxTemplate executionTimeGroupBox = new GroupBoxTemplate();


        /// <summary>
        /// Constructor.
        /// </summary>
        public ExperimentResultView()
        {
            InitializeComponent();
            initGUI();
        }

        private void initGUI()
        {
            // Labels for each result

            #region Experiment details labels

            //  
            // expNameLabel
            //  
            this.expNameLabel.Location = new System.Drawing.Point(15, 29);
            this.expNameLabel.Name = "expNameLabel";
            this.expNameLabel.Size = new System.Drawing.Size(34, 18);
            this.expNameLabel.TabIndex = 0;
            this.expNameLabel.Text = "Experiment name:";

            this.toolTip.SetToolTip(this.expNameLabel, "Name of the experiment");

            //  
            // superRunCountLabel
            //  
            this.superRunCountLabel.Location = new System.Drawing.Point(15, 54);
            this.superRunCountLabel.Name = "superRunCountLabel";
            this.superRunCountLabel.Size = new System.Drawing.Size(34, 18);
            this.superRunCountLabel.TabIndex = 1;
            this.superRunCountLabel.Text = "Number of superruns:";

            this.toolTip.SetToolTip(this.superRunCountLabel, "The number of RAW files in experiment");

            //  
            // expNameResultLabel
            //  
            this.expNameResultLabel.Location = new System.Drawing.Point(366, 29);
            this.expNameResultLabel.Name = "expNameResultLabel";
            this.expNameResultLabel.Size = new System.Drawing.Size(34, 18);
            this.expNameResultLabel.TabIndex = 4;
            this.expNameResultLabel.Text = "exp name";

            // 
            // superRunCountResultLabel
            // 
            this.superRunCountResultLabel.Location = new System.Drawing.Point(366, 54);
            this.superRunCountResultLabel.Name = "superRunCountResultLabel";
            this.superRunCountResultLabel.Size = new System.Drawing.Size(34, 18);
            this.superRunCountResultLabel.TabIndex = 5;
            this.superRunCountResultLabel.Text = "number of superruns";

            // Experiment settings GroupBoxTemplate
            this.inputGroupBox.BackColor = System.Drawing.Color.White;
            this.inputGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int) (((byte) (59)))), ((int) (((byte) (90)))), ((int) (((byte) (130)))));
            this.inputGroupBox.HeaderImage = null;
            this.inputGroupBox.Location = new System.Drawing.Point(10, 15);
            this.inputGroupBox.Name = "inputGroupBox";
            this.inputGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.inputGroupBox.Size = new System.Drawing.Size(1319, 90);
            this.inputGroupBox.TabIndex = 0;
            this.inputGroupBox.Title = "Experiment settings";
            this.inputGroupBox.Controls.Add(this.expNameLabel);
            this.inputGroupBox.Controls.Add(this.expNameResultLabel);
            this.inputGroupBox.Controls.Add(this.superRunCountLabel);
            this.inputGroupBox.Controls.Add(this.superRunCountResultLabel);

            #endregion Experiment details labels

            #region Experiment results labels

            //  
            // psmLabel
            //  
            this.psmLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.psmLabel.Location = new System.Drawing.Point(15, 29);
            this.psmLabel.Name = "psmLabel";
            this.psmLabel.Size = new System.Drawing.Size(34, 18);
            this.psmLabel.TabIndex = 0;
            this.psmLabel.Text = "Number of PSMs:";

            this.toolTip.SetToolTip(this.psmLabel, "Number of found PSMs (CMID-scan) in the whole experiment");

            //  
            // strippedSeqLabel
            //  
            this.strippedSeqLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.strippedSeqLabel.Location = new System.Drawing.Point(15, 54);
            this.strippedSeqLabel.Name = "strippedSeqLabel";
            this.strippedSeqLabel.Size = new System.Drawing.Size(34, 18);
            this.strippedSeqLabel.TabIndex = 1;
            this.strippedSeqLabel.Text = "Number of stripped sequences:";

            this.toolTip.SetToolTip(this.strippedSeqLabel, "The number of unique stripped sequences created from the PSMs in the whole experim" +
                    "ent");

            //  
            // modPeptLabel
            //  
            this.modPeptLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.modPeptLabel.Location = new System.Drawing.Point(15, 79);
            this.modPeptLabel.Name = "modPeptLabel";
            this.modPeptLabel.Size = new System.Drawing.Size(34, 18);
            this.modPeptLabel.TabIndex = 2;
            this.modPeptLabel.Text = "Number of modified peptides:";

            this.toolTip.SetToolTip(this.modPeptLabel, "Number of unique modified peptides created from the PSMs in the whole experiment");

            //  
            // precursorLabel
            //  
            this.precursorLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.precursorLabel.Location = new System.Drawing.Point(15, 104);
            this.precursorLabel.Name = "precursorLabel";
            this.precursorLabel.Size = new System.Drawing.Size(34, 18);
            this.precursorLabel.TabIndex = 3;
            this.precursorLabel.Text = "Number of precursors:";

            this.toolTip.SetToolTip(this.precursorLabel, "The number of unique precursors (modified peptide+charge) created from the PSMs in" +
                    " the whole experiment");

            //  
            // precursorResultLabel
            //  
            this.precursorResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.precursorResultLabel.Location = new System.Drawing.Point(366, 104);
            this.precursorResultLabel.Name = "precursorResultLabel";
            this.precursorResultLabel.Size = new System.Drawing.Size(34, 18);
            this.precursorResultLabel.TabIndex = 7;
            this.precursorResultLabel.Text = "precursors";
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
            // proteinLabel
            //  
            this.proteinLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.proteinLabel.Location = new System.Drawing.Point(620, 29);
            this.proteinLabel.Name = "proteinLabel";
            this.proteinLabel.Size = new System.Drawing.Size(34, 18);
            this.proteinLabel.TabIndex = 0;
            this.proteinLabel.Text = "Number of proteins:";

            this.toolTip.SetToolTip(this.proteinLabel, "Number of proteins");

            //  
            // proteinGroupLabel
            //  
            this.proteinGroupLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.proteinGroupLabel.Location = new System.Drawing.Point(620, 54);
            this.proteinGroupLabel.Name = "proteinGroupLabel";
            this.proteinGroupLabel.Size = new System.Drawing.Size(34, 18);
            this.proteinGroupLabel.TabIndex = 0;
            this.proteinGroupLabel.Text = "Number of protein groups:";

            this.toolTip.SetToolTip(this.proteinGroupLabel, "Number of protein groups");

            //  
            // proteinResultLabel
            //  
            this.proteinResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.proteinResultLabel.Location = new System.Drawing.Point(971, 29);
            this.proteinResultLabel.Name = "proteinLabel";
            this.proteinResultLabel.Size = new System.Drawing.Size(34, 18);
            this.proteinResultLabel.TabIndex = 0;
            this.proteinResultLabel.Text = "proteins";
            this.proteinResultLabel.Visible = false;

            //  
            // proteinGroupResultLabel
            //  
            this.proteinGroupResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.proteinGroupResultLabel.Location = new System.Drawing.Point(971, 54);
            this.proteinGroupResultLabel.Name = "proteinGroupLabel";
            this.proteinGroupResultLabel.Size = new System.Drawing.Size(34, 18);
            this.proteinGroupResultLabel.TabIndex = 0;
            this.proteinGroupResultLabel.Text = "protein groups";
            this.proteinGroupResultLabel.Visible = false;

            //  
            // executionTimeLabel
            //  
            this.executionTimeLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.executionTimeLabel.Location = new System.Drawing.Point(620, 79);
            this.executionTimeLabel.Name = "executionTimeLabel";
            this.executionTimeLabel.Size = new System.Drawing.Size(34, 18);
            this.executionTimeLabel.TabIndex = 0;
            this.executionTimeLabel.Text = "Execution time [min]:";

            this.toolTip.SetToolTip(this.executionTimeLabel, "Time used for searching all the files in the experiment");

            //  
            // executionTimeResultLabel
            //  
            this.executionTimeResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.executionTimeResultLabel.Location = new System.Drawing.Point(971, 79);
            this.executionTimeResultLabel.Name = "executionTimeResultLabel";
            this.executionTimeResultLabel.Size = new System.Drawing.Size(34, 18);
            this.executionTimeResultLabel.TabIndex = 0;
            this.executionTimeResultLabel.Text = "experiment search time";
            this.executionTimeResultLabel.Visible = false;

            this.toolTip.SetToolTip(this.executionTimeResultLabel, "Total time");

            // Experiment results GroupBoxTemplate
            this.expResultsGroupBox.BackColor = System.Drawing.Color.White;
            this.expResultsGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int) (((byte) (59)))), ((int) (((byte) (90)))), ((int) (((byte) (130)))));
            this.expResultsGroupBox.HeaderImage = null;
            this.expResultsGroupBox.Location = new System.Drawing.Point(10, 239);
            this.expResultsGroupBox.Name = "expResultsGroupBox";
            this.expResultsGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.expResultsGroupBox.Size = new System.Drawing.Size(1319, 124);
            this.expResultsGroupBox.TabIndex = 0;
            this.expResultsGroupBox.Title = "Experiment results";
            this.expResultsGroupBox.Controls.Add(this.psmLabel);
            this.expResultsGroupBox.Controls.Add(this.strippedSeqLabel);
            this.expResultsGroupBox.Controls.Add(this.modPeptLabel);
            this.expResultsGroupBox.Controls.Add(this.precursorLabel);
            this.expResultsGroupBox.Controls.Add(this.proteinLabel);
            this.expResultsGroupBox.Controls.Add(this.proteinGroupLabel);
            this.expResultsGroupBox.Controls.Add(this.executionTimeLabel);
            this.expResultsGroupBox.Controls.Add(this.psmResultLabel);
            this.expResultsGroupBox.Controls.Add(this.strippedSeqResultLabel);
            this.expResultsGroupBox.Controls.Add(this.modPeptResultLabel);
            this.expResultsGroupBox.Controls.Add(this.precursorResultLabel);
            this.expResultsGroupBox.Controls.Add(this.proteinResultLabel);
            this.expResultsGroupBox.Controls.Add(this.proteinGroupResultLabel);
            this.expResultsGroupBox.Controls.Add(this.executionTimeResultLabel);

            #endregion Experiment results labels

            #region Execution time labels

            //  
            // psmFDRTimeLabel
            //  
            this.psmFDRTimeLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.psmFDRTimeLabel.Location = new System.Drawing.Point(15, 29);
            this.psmFDRTimeLabel.Name = "psmFDRTimeLabel";
            this.psmFDRTimeLabel.Size = new System.Drawing.Size(34, 18);
            this.psmFDRTimeLabel.TabIndex = 0;
            this.psmFDRTimeLabel.Text = "Execution time of PSM FDR [sec]:";

            this.toolTip.SetToolTip(this.psmFDRTimeLabel, "The time it takes to calculate an experiment-wide PSM FDR");

            //  
            // psmFDRTimeResultLabel
            //  
            this.psmFDRTimeResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.psmFDRTimeResultLabel.Location = new System.Drawing.Point(366, 29);
            this.psmFDRTimeResultLabel.Name = "psmFDRTimeResultLabel";
            this.psmFDRTimeResultLabel.Size = new System.Drawing.Size(34, 18);
            this.psmFDRTimeResultLabel.TabIndex = 4;
            this.psmFDRTimeResultLabel.Text = "PSM FDR execution time";
            this.psmFDRTimeResultLabel.Visible = false;

            //  
            // protInfTimeLabel
            //  
            this.protInfTimeLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.protInfTimeLabel.Location = new System.Drawing.Point(15, 54);
            this.protInfTimeLabel.Name = "protInfTimeLabel";
            this.protInfTimeLabel.Size = new System.Drawing.Size(34, 18);
            this.protInfTimeLabel.TabIndex = 1;
            this.protInfTimeLabel.Text = "Execution time of protein inference [sec]:";

            this.toolTip.SetToolTip(this.protInfTimeLabel, "The time it takes to calculate the protein groups");

            //  
            // protInfTimeResultLabel
            //  
            this.protInfTimeResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.protInfTimeResultLabel.Location = new System.Drawing.Point(366, 54);
            this.protInfTimeResultLabel.Name = "protInfTimeResultLabel";
            this.protInfTimeResultLabel.Size = new System.Drawing.Size(34, 18);
            this.protInfTimeResultLabel.TabIndex = 5;
            this.protInfTimeResultLabel.Text = "Protein inference execution time";
            this.protInfTimeResultLabel.Visible = false;

            //  
            // protFDRLabel
            //  
            this.protFDRLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.protFDRLabel.Location = new System.Drawing.Point(15, 79);
            this.protFDRLabel.Name = "protFDRLabel";
            this.protFDRLabel.Size = new System.Drawing.Size(34, 18);
            this.protFDRLabel.TabIndex = 2;
            this.protFDRLabel.Text = "Execution time of the protein FDR [sec]:";

            this.toolTip.SetToolTip(this.protFDRLabel, "The time it takes to calculate an experiment-wide protein FDR");

            //  
            // protFDRResultLabel
            //  
            this.protFDRResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.protFDRResultLabel.Location = new System.Drawing.Point(366, 79);
            this.protFDRResultLabel.Name = "protFDRResultLabel";
            this.protFDRResultLabel.Size = new System.Drawing.Size(34, 18);
            this.protFDRResultLabel.TabIndex = 6;
            this.protFDRResultLabel.Text = "execution time protein FDR";
            this.protFDRResultLabel.Visible = false;

            //  
            // speclibgenLabel
            //  
            this.speclibgenLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.speclibgenLabel.Location = new System.Drawing.Point(15, 104);
            this.speclibgenLabel.Name = "speclibgenLabel";
            this.speclibgenLabel.Size = new System.Drawing.Size(34, 18);
            this.speclibgenLabel.TabIndex = 3;
            this.speclibgenLabel.Text = "Execution time of speclib generation [sec]:";

            this.toolTip.SetToolTip(this.speclibgenLabel, "The time it takes to create a spectral library from the search results");

            //  
            // speclibgenResultLabel
            //  
            this.speclibgenResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.speclibgenResultLabel.Location = new System.Drawing.Point(366, 104);
            this.speclibgenResultLabel.Name = "speclibgenResultLabel";
            this.speclibgenResultLabel.Size = new System.Drawing.Size(34, 18);
            this.speclibgenResultLabel.TabIndex = 7;
            this.speclibgenResultLabel.Text = "execution time speclib generation";
            this.speclibgenResultLabel.Visible = false;

            //  
            // qcTimeLabel
            //  
            this.qcTimeLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.qcTimeLabel.Location = new System.Drawing.Point(620, 29);
            this.qcTimeLabel.Name = "qcTimeLabel";
            this.qcTimeLabel.Size = new System.Drawing.Size(34, 18);
            this.qcTimeLabel.TabIndex = 0;
            this.qcTimeLabel.Text = "Execution time of QC data processing [sec]:";

            this.toolTip.SetToolTip(this.qcTimeLabel, "The time it takes to calculate some QC-related values");

            //  
            // qcTimeResultLabel
            //  
            this.qcTimeResultLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.qcTimeResultLabel.Location = new System.Drawing.Point(971, 29);
            this.qcTimeResultLabel.Name = "qcTimeResultLabel";
            this.qcTimeResultLabel.Size = new System.Drawing.Size(34, 18);
            this.qcTimeResultLabel.TabIndex = 0;
            this.qcTimeResultLabel.Text = "QC execution time";
            this.qcTimeResultLabel.Visible = false;

            // Execution times GroupBoxTemplate
            this.executionTimeGroupBox.BackColor = System.Drawing.Color.White;
            this.executionTimeGroupBox.BorderColor = System.Drawing.Color.FromArgb(((int) (((byte) (59)))), ((int) (((byte) (90)))), ((int) (((byte) (130)))));
            this.executionTimeGroupBox.HeaderImage = null;
            this.executionTimeGroupBox.Location = new System.Drawing.Point(10, 110);
            this.executionTimeGroupBox.Name = "executionTimeGroupBox";
            this.executionTimeGroupBox.Padding = new System.Windows.Forms.Padding(1, 26, 1, 1);
            this.executionTimeGroupBox.Size = new System.Drawing.Size(1319, 124);
            this.executionTimeGroupBox.TabIndex = 0;
            this.executionTimeGroupBox.Title = "Execution times of experiment post-processes";
            this.executionTimeGroupBox.Controls.Add(this.psmFDRTimeLabel);
            this.executionTimeGroupBox.Controls.Add(this.psmFDRTimeResultLabel);
            this.executionTimeGroupBox.Controls.Add(this.protInfTimeLabel);
            this.executionTimeGroupBox.Controls.Add(this.protInfTimeResultLabel);
            this.executionTimeGroupBox.Controls.Add(this.protFDRLabel);
            this.executionTimeGroupBox.Controls.Add(this.protFDRResultLabel);
            this.executionTimeGroupBox.Controls.Add(this.speclibgenLabel);
            this.executionTimeGroupBox.Controls.Add(this.speclibgenResultLabel);
            this.executionTimeGroupBox.Controls.Add(this.qcTimeLabel);
            this.executionTimeGroupBox.Controls.Add(this.qcTimeResultLabel);

            #endregion Execution time labels

            this.Controls.Add(this.inputGroupBox);
            this.Controls.Add(this.expResultsGroupBox);
            this.Controls.Add(this.executionTimeGroupBox);
        }

        public void setExperiment(Experiment experiment)
        {
            setExperimentDetails(experiment);
            setExperimentResults(experiment);
        }

        public void setExperimentDetails(Experiment experiment)
        {
            this.expNameResultLabel.Text = experiment.ExperimentName;
            this.superRunCountResultLabel.Text = experiment.Count.ToString();
        }

        public void setExperimentResults(Experiment experiment)
        {
            // Result values are only shown while the experiment is not locked
            if (experiment.isLocked() == false)
            {
                if (SearchEngineGlobalSettings.getInstance().performProteinFDR() == true)
                {
                    this.psmResultLabel.Text = experiment.PSMSWithinProteinFDR.ToString() + " (" +
                        experiment.PSMSWithoutProteinFDR.ToString() + " without protein FDR)";
                    this.strippedSeqResultLabel.Text = experiment.StrippedSequencesWithinProteinFDR.ToString() + " (" +
                        experiment.StrippedSequencesWithoutProteinFDR.ToString() + " without protein FDR)";
                    this.modPeptResultLabel.Text = experiment.PICMIDWithinProteinFDR.ToString() + " (" +
                        experiment.PICMIDWithoutProteinFDR.ToString() + " without protein FDR)";
                    this.precursorResultLabel.Text = experiment.PrecursorsWithinProteinFDR.ToString() + " (" +
                        experiment.PrecursorsWithoutProteinFDR.ToString() + " without protein FDR)";
                    this.proteinResultLabel.Text = experiment.NrOfProteinsWithinProteinFDR.ToString() + " (" +
                        experiment.NrOfProteinsWithoutProteinFDR.ToString() + " without protein FDR)";
                    this.proteinGroupResultLabel.Text = experiment.NrOfProteinGroupsWithinProteinFDR.ToString() + " (" +
                        experiment.NrOfProteinGroupsWithoutProteinFDR.ToString() + " without protein FDR)";
                    this.protFDRResultLabel.Text = experiment.ExecutionTimeProteinFDR.ToString();
                }
                else
                {
                    this.psmResultLabel.Text = experiment.PSMSWithoutProteinFDR.ToString();
                    this.strippedSeqResultLabel.Text = experiment.StrippedSequencesWithoutProteinFDR.ToString();
                    this.modPeptResultLabel.Text = experiment.PICMIDWithoutProteinFDR.ToString();
                    this.precursorResultLabel.Text = experiment.PrecursorsWithoutProteinFDR.ToString();
                    this.proteinResultLabel.Text = experiment.NrOfProteinsWithoutProteinFDR.ToString();
                    this.proteinGroupResultLabel.Text = experiment.NrOfProteinGroupsWithoutProteinFDR.ToString();
                    this.protFDRResultLabel.Text = "Not performed";
                }

                if (experiment.GenerateSpeclib == true)
                {
                    this.speclibgenResultLabel.Text = experiment.ExecutionTimeLibraryGeneration.ToString();
                }
                else
                {
                    this.speclibgenResultLabel.Text = "Not performed";
                }

                this.psmFDRTimeResultLabel.Text = experiment.ExecutionTimePSMFDR.ToString();
                this.protInfTimeResultLabel.Text = experiment.ExecutionTimeProteinInference.ToString();
                this.qcTimeResultLabel.Text = experiment.ExecutionTimeQcDataGeneration.ToString();
                this.executionTimeResultLabel.Text = experiment.TotalExecutionTime.ToString();

                this.psmResultLabel.Visible = true;
                this.strippedSeqResultLabel.Visible = true;
                this.modPeptResultLabel.Visible = true;
                this.precursorResultLabel.Visible = true;
                this.proteinResultLabel.Visible = true;
                this.proteinGroupResultLabel.Visible = true;
                this.psmFDRTimeResultLabel.Visible = true;
                this.protInfTimeResultLabel.Visible = true;
                this.protFDRResultLabel.Visible = true;
                this.speclibgenResultLabel.Visible = true;
                this.qcTimeResultLabel.Visible = true;
                this.executionTimeResultLabel.Visible = true;

            }
            else
            {
                this.psmResultLabel.Visible = false;
                this.strippedSeqResultLabel.Visible = false;
                this.modPeptResultLabel.Visible = false;
                this.precursorResultLabel.Visible = false;
                this.proteinResultLabel.Visible = false;
                this.proteinGroupResultLabel.Visible = false;
                this.psmFDRTimeResultLabel.Visible = false;
                this.protInfTimeResultLabel.Visible = false;
                this.protFDRResultLabel.Visible = false;
                this.speclibgenResultLabel.Visible = false;
                this.qcTimeResultLabel.Visible = false;
                this.executionTimeResultLabel.Visible = false;
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ExperimentResultView
            // 
            this.Name = "ExperimentResultView";
            this.Size = new System.Drawing.Size(1437, 535);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
