/*
 * Shows the results of one pipeline by stacking three result views (run, super run, experiment)
 * over a bottom status strip with a progress bar and a message label. Only the view picked by the
 * last setRun, setSuperRun or setExperiment call is visible. The pipeline constructor registers
 * the panel as an observer before starting the pipeline. notify then receives progress, status and
 * update messages and moves them onto the UI thread first. Update messages are routed by their
 * exact text and applied only when the object they carry matches the one currently selected, so
 * results for objects not on screen are dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GuiTemplates;
using ObserverLib;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Pipeline;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI.Review_Perspective {
    /// <summary>
    /// This class represents a panel that shows the results from running the different software components.
    /// </summary>
    public class ResultPanel : SplitPanelTemplate, IObserver {
        /// <summary>
        /// All three views share the fill area; the set methods make exactly one of them visible.
        /// </summary>
        private RunResultView runPage = new RunResultView();
        private SuperRunResultView superRunPage = new SuperRunResultView();
        private ExperimentResultView experimentPage = new ExperimentResultView();

        private RadProgressBar progressBar = new RadProgressBar();
        private RadLabel progressLabel = new RadLabel();
        private RadPanel statusPanel = new RadPanel();

        /// <summary>
        /// At most one of these three is non-null, set by the matching set method; notify uses them
        /// to decide whether an update concerns what is on screen.
        /// </summary>
        private Run selectedRun;
        private SuperRun selectedSuperRun;
        private Experiment selectedExperiment;
        /// <summary>
        /// Only assigned by the pipeline constructor; it stays null with the default constructor.
        /// </summary>
        private AbstractPipeline pipeline;
                
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ResultPanel() {
            InitializeComponent();
            InitGUI();
        }

        /// <summary>
        /// Initializes the GUI controls.
        /// </summary>
        public void InitGUI() {
            //init progress indication
            progressBar.Location = new System.Drawing.Point(7, 6);
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(220, 24);
            progressBar.TabIndex = 3;
            progressLabel.Location = new System.Drawing.Point(236, 10);
            progressLabel.Name = "progressLabel";
            progressLabel.Size = new System.Drawing.Size(220, 24);
            // Hidden until a StatusBarMessage arrives; progress messages hide it again.
            progressLabel.Visible = false;
            statusPanel.Controls.Add(progressBar);
            statusPanel.Controls.Add(progressLabel);
            statusPanel.Dock = DockStyle.Bottom;
            statusPanel.Location = new System.Drawing.Point(0, 706);
            statusPanel.Name = "statusPanel";
            statusPanel.Size = new System.Drawing.Size(1412, 33);
            statusPanel.TabIndex = 4;

            //add result view tabs and status panel
            Controls.Add(experimentPage);
            experimentPage.Dock = DockStyle.Fill;
            // All views start hidden, so nothing shows until a set method is called.
            experimentPage.Visible = false;
            Controls.Add(superRunPage);
            superRunPage.Dock = DockStyle.Fill;
            superRunPage.Visible = false;
            Controls.Add(runPage);
            runPage.Dock = DockStyle.Fill;
            runPage.Visible = false;
            // Added last so that it is docked first, because WinForms lays out docked children in
            // reverse order of addition; the fill-docked views then take only the space above it.
            Controls.Add(statusPanel);
        }
        
        /// <summary>
        /// Pipeline constructor (registers observer and runs pipeline).
        /// </summary>
        public ResultPanel(AbstractPipeline pipeline)  : this() {
            this.pipeline = pipeline;
            // Registered before run so that messages raised once the pipeline starts reach this
            // panel; this() has already built the controls that notify writes to.
            this.pipeline.addObserver(this);
            this.pipeline.run(true);
        }

        /// <summary>
        /// Implementation of IObserver. This function is called by any object that the result panel
        /// observes.
        /// </summary>
        public void notify(ObserverMessage message) {

            // Pipeline messages may arrive on a worker thread; Invoke re-enters notify on the UI
            // thread and blocks the caller until the UI thread has handled the message.
            if (this.InvokeRequired) {
                // We're not in the UI thread so we need to call Invoke
                this.Invoke(new Action<ObserverMessage>(notify), message);
                return;
            }

            //if notified by process bar
            if (message is ProcessMessage) {
                ProcessMessage pm = (ProcessMessage)message;

                // Progress for an Experiment or SuperRun updates the bar text and value and hides
                // the status label; progress for any other value type is ignored.
                if (!pm.Done) {

                    if(message.Value is Experiment) {
                        progressBar.Text = message.Text;
                        progressBar.Value1 = (int) pm.Percentage;
                        progressLabel.Visible = false;

                    } else if (message.Value is SuperRun) {
                        progressBar.Text = message.Text;
                        progressBar.Value1 = (int)pm.Percentage;
                        progressLabel.Visible = false;
                    }
                } else if (pm.Done) {
                    
                    // Completion fills the bar and then hides it.
                    progressBar.Value1 = 100;
                    progressBar.Visible = false;
                }

            } else if (message is StatusBarMessage) {

                //set status message
                StatusBarMessage m = (StatusBarMessage)message;
                progressLabel.Text = m.Text;
                progressLabel.Visible = true;

            } else if (message is UpdateGUIMessage) {

                // The text decides the type of Value: SuperRun for the first two texts, Run for
                // the search texts, and Experiment for the last two; a different type throws on
                // the cast, and any other text is ignored.
                UpdateGUIMessage uim = (UpdateGUIMessage)message;

                //update super run result page
                if (uim.Text.Equals("Search space created")) {

                    // Compared by ID so that an update for a super run not currently shown is
                    // dropped.
                    if(selectedSuperRun != null && ((SuperRun)uim.Value).ID == selectedSuperRun.ID)
                        superRunPage.setSearchSpaceResults((SuperRun)uim.Value);

                }else if (uim.Text.Equals("Raw file processed")) {

                    if (selectedSuperRun != null && ((SuperRun)uim.Value).ID == selectedSuperRun.ID) {
                        superRunPage.setRawFileResults((SuperRun)uim.Value);
                        superRunPage.setPlots((SuperRun)uim.Value);
                    }

                //update run result page
                } else if (uim.Text.Equals("Calibration search done") || uim.Text.Equals("First search done")) {

                    // Calibration and first-search completion both refresh the plots and all three
                    // run result sections from the same Run.
                    if (selectedRun != null && ((Run)uim.Value).ID == selectedRun.ID) {                        
                        runPage.setPlots((Run)uim.Value);
                        runPage.setCalibrationSearchResult((Run)uim.Value);
                        runPage.setFirstSearchResult((Run)uim.Value);                        
                    }
                    
                } else if (uim.Text.Equals("Search done")) {

                    if (selectedRun != null && ((Run)uim.Value).ID == selectedRun.ID) {
                        runPage.setPlots((Run)uim.Value);
                        runPage.setOtherSearchesResult((Run)uim.Value);
                    }

                //update experiment result page
                } else if (uim.Text.Equals("PSM FDR done")) {

                    // The Experiment is enumerated as SuperRuns, and their runPerMZRange lists are
                    // flattened to find the selected run by ID; First throws if no run has that
                    // ID.
                    if (selectedRun != null) {

                        //gather all runs
                        List<Run> runs = new List<Run>();
                        foreach (SuperRun sr in (Experiment)uim.Value) {
                            runs.AddRange(sr.runPerMZRange);
                        }
                        runPage.setRunResults(runs.Where(x => x.ID == selectedRun.ID).First());
                        
                    } else if (selectedSuperRun != null) {
                        // For a selected super run, the match is taken from the experiment's runs
                        // list instead, and First again throws when there is no match.
                        superRunPage.setSuperRunResults(((Experiment)uim.Value).runs.Where(x => x.ID == selectedSuperRun.ID).First());
                    }

                } else if (uim.Text.Equals("Experiment done")) {
                    // Experiments are matched by ExperimentDateName rather than by an ID.
                    if (selectedExperiment != null && ((Experiment)uim.Value).ExperimentDateName==selectedExperiment.ExperimentDateName) {
                        experimentPage.setExperimentResults((Experiment)uim.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Set displayed run.
        /// </summary>
        public void setRun(Run run) {
            // Clearing the other two selections means notify applies only updates for this run.
            selectedRun = run;
            selectedSuperRun = null;
            selectedExperiment = null;

            superRunPage.Visible = false;
            experimentPage.Visible = false;
            // The view is filled before it is made visible.
            runPage.setRun(run);
            runPage.Visible = true;
        }

        /// <summary>
        /// Set displayed super run.
        /// </summary>
        public void setSuperRun(SuperRun superRun) {
            // Only super-run updates match after this, since the run and experiment selections are
            // cleared.
            selectedRun = null;
            selectedSuperRun = superRun;
            selectedExperiment = null;

            runPage.Visible = false;
            experimentPage.Visible = false;
            superRunPage.setSuperRun(superRun);
            superRunPage.Visible = true;
        }

        /// <summary>
        /// Set displayed experiment.
        /// </summary>        
        public void setExperiment(Experiment experiment) {
            // Only "Experiment done" updates match after this, since run and super-run selections
            // are cleared.
            selectedRun = null;
            selectedSuperRun = null;
            selectedExperiment = experiment;

            runPage.Visible = false;
            superRunPage.Visible = false;
            experimentPage.setExperiment(experiment);
            experimentPage.Visible = true;
        }
        
        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // The designer container is disposed only during explicit disposal and only if one was
            // assigned.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // The base call runs in every case and releases the panel's own resources.
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            //
            // root element
            //
            this.RootElement.MinSize = new System.Drawing.Size(25, 25);
            //
            // ResultPanel
            // 
            this.Size = new System.Drawing.Size(756, 285);            
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);        
        }                
        #endregion  
    }
}
