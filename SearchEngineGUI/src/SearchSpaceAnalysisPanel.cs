/*
 * A panel that shows statistics for a selected run: input and digestion counts, search-space
 * figures, RAW-file scan counts, per-search timings, final result numbers and a set of plots. When
 * it is built with a pipeline, it registers itself as an observer and starts the pipeline.
 * Progress messages then reach notify, which moves to the UI thread, drives the progress bar and
 * refreshes label groups when certain message texts arrive for the selected run. setRun switches
 * the selected run and rebuilds every group. Each result label starts hidden, and the Update
 * methods show it only when the backing result object exists.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GuiTemplates;
using ObserverLib;
using SearchEngine_TransferObjects;
using SearchEngine_GUI.Review_Perspective.Graphs;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer.Pipeline;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI {

    public partial class SearchSpaceAnalysisPanel : SplitPanelTemplate, IObserver {

        //plotting
        private MatchesPerScanBlockPlot matchesPerScanBlockPlot = new MatchesPerScanBlockPlot();
        /// <summary>
        /// The same plot type is built twice with opposite constructor flags, and initGUI adds both
        /// to the plot drop-down.
        /// </summary>
        private MassShiftPlot ms1MassShiftPlot = new MassShiftPlot(true);
        private MassShiftPlot ms2MassShiftPlot = new MassShiftPlot(false);
        private PSMsPerSearchPlot psmsPerSearchPlot = new PSMsPerSearchPlot();
        private FeaturesPerScanBarPlot featuresPerScanBarPlot = new FeaturesPerScanBarPlot();
        /// <summary>
        /// Created in initGUI rather than here. notify and setRun call setSelection on it, so
        /// initGUI must have run before any message or run selection arrives.
        /// </summary>
        private GuiPlottingPanel plottingPanel;

        /// <summary>
        /// Stays null until setRun is called. While it is null, notify ignores per-run progress and
        /// "Run done" messages, and only experiment-level progress moves the bar.
        /// </summary>
        public Run selectedRun;

        /// <summary>
        /// Set only by the pipeline constructor; it remains null when the parameterless constructor
        /// is used on its own.
        /// </summary>
        AbstractPipeline pipeline;

        /// <summary>
        /// Designer layout comes first so that plotPanelHolder exists when initGUI adds the
        /// plotting panel to it.
        /// </summary>
        public SearchSpaceAnalysisPanel() {
            InitializeComponent();
            initGUI();
        }

        /// <summary>
        /// Builds one plotting panel that fills plotPanelHolder and registers the five plot fields
        /// in a single drop-down. A second call would add another panel and another menu beside the
        /// first.
        /// </summary>
        public void initGUI() {
            //panel setup
            this.BackColor = System.Drawing.Color.White;

            //plotting
            plottingPanel = new GuiPlottingPanel(Util.SOFTWAREVERSION, Orientation.Horizontal);
            plottingPanel.Dock = DockStyle.Fill;
            plotPanelHolder.Controls.Add(plottingPanel);
            // The drop-down is typed on Run, which matches the Run object later passed to
            // plottingPanel.setSelection.
            PlottingDropDownList rawFileList = plottingPanel.addNewContextDropDownMenu<Run>("Panel");
            rawFileList.AddItem(matchesPerScanBlockPlot);
            rawFileList.AddItem(ms1MassShiftPlot);
            rawFileList.AddItem(ms2MassShiftPlot);
            rawFileList.AddItem(psmsPerSearchPlot);
            rawFileList.AddItem(featuresPerScanBarPlot);
        }

        /// <summary>
        /// Chains to the parameterless constructor so all controls exist first. The observer is
        /// registered before run(true) so that messages sent during the run reach notify.
        /// </summary>
        public SearchSpaceAnalysisPanel(AbstractPipeline pipeline) : this() {
            this.pipeline = pipeline;
            this.pipeline.addObserver(this);

            this.pipeline.run(true);
        }

        #region events from oberservable

        /// <summary>
        /// Handles pipeline callbacks. Only ProcessMessage is acted on, and the branches are tested
        /// in order: experiment progress, progress of the selected run (matched by ID), "Run done",
        /// and finally the Done flag.
        /// </summary>
        public void notify(ObserverMessage message) {

            // Callbacks from another thread are re-sent synchronously through Invoke. On the UI
            // thread InvokeRequired is false, so the rest of the method runs there.
            if (InvokeRequired) {
                Invoke(new Action<ObserverMessage>(notify), new object[] { message });
                return;
            }

            if (message is ProcessMessage) {
                ProcessMessage processMessage = (ProcessMessage)message;

                progressBar.Text = processMessage.Text;

                if (!processMessage.Done && processMessage.Value is Experiment) {
                    // Experiment progress updates the bar whatever run is selected, but it still
                    // requires Done to be false.
                    progressBar.Value1 = (int)processMessage.Percentage;
                } else if (!processMessage.Done && processMessage.Value is Run && selectedRun != null && ((Run)processMessage.Value).ID == selectedRun.ID) {
                    progressBar.Value1 = (int)processMessage.Percentage;

                    //Start of search
                    if (processMessage.Text == "SuperRun divided") {
                        UpdateValues((Run)processMessage.Value);
                        UpdateRawFileValues((Run)processMessage.Value);
                        return;
                    } else if (processMessage.Text == "Calibration search done") {
                        return;
                    } else if (processMessage.Text == "Main search done") {
                        // After the main search, the plots switch to this run and timing labels
                        // are appended to resultPanel. resultPanel is not cleared here; only
                        // setRun clears it.
                        plottingPanel.setSelection(((Run)processMessage.Value));
                        UpdateExecutionTimes((Run)processMessage.Value);
                        return;
                    }

                } else if (!processMessage.Done && processMessage.Text == "Run done") {

                    // The message value is the finished run; only a run of the selected run's
                    // super-run refreshes the total time.
                    if (selectedRun != null && selectedRun.getParent().Equals(((Run)processMessage.Value).getParent()))
                        UpdateExecutionTime((Run)processMessage.Value);

                } else if (processMessage.Done) {
                    // The bar is filled and then hidden. Nothing in this class makes it visible
                    // again.
                    progressBar.Value1 = 100;
                    progressBar.Visible = false;
                }

            }

        }
        #endregion

        #region GUI
        /// <summary>
        /// Fills the input, digestion and search-space groups from the parent super-run. It returns
        /// true when searchSpaceResults exists and the labels are shown. Fasta and analysis texts
        /// are written in both cases, but they are hidden when the results are missing.
        /// </summary>
        internal bool UpdateValues(Run run) {
            SuperRun superRun = run.getParent();

            //Updating values in the input box
            fastaResultLabel.Text = superRun.getFastaFiles();
            analysisResultLabel.Text = superRun.getAnalysisSchemaName();

            if (superRun.searchSpaceResults != null) {//To prevent updating the values when triggerd by progress bar
                targetProteinsResultLabel.Text = superRun.searchSpaceResults.numberOfTargetProteins.ToString();
                decoyProteinsResultLabel.Text = superRun.searchSpaceResults.numberOfDecoyProteins.ToString();

                //Updating values in the digestion box
                digestionExecutionResultLabel.Text = superRun.searchSpaceResults.digestionTimeInSeconds.ToString();
                // The combined count is target plus decoy: with 1000 target and 250 decoy peptides
                // it shows 1250.
                peptidesResultLabel.Text = (superRun.searchSpaceResults.numberOfDigestPeptides + superRun.searchSpaceResults.numberOfDecoyPeptides).ToString();
                targetPeptidesResultLabel.Text = superRun.searchSpaceResults.numberOfDigestPeptides.ToString();
                decoyPeptidesResultLabel.Text = superRun.searchSpaceResults.numberOfDecoyPeptides.ToString();

                //Updating values in the search space box
                estimateSizeResultLabel.Text = superRun.searchSpaceResults.estimatedSize.ToString();
                bucketResultLabel.Text = superRun.searchSpaceResults.numberOfBuckets.ToString();
                NResultLabel.Text = superRun.searchSpaceResults.N.ToString();
                searchSpaceExecutionResultLabel.Text = superRun.searchSpaceResults.modifyTimeInSeconds.ToString();
                // The total sums the target and decoy groups, while the maximum below takes the
                // larger of the two, so maxima of 7 and 9 show 9.
                totalIMPResultLabel.Text = (superRun.searchSpaceResults.totalIMPG + superRun.searchSpaceResults.totalDecoyIMPG).ToString();
                totalIMPGTargetResultLabel.Text = superRun.searchSpaceResults.totalIMPG.ToString();
                totalIMPGDecoyResultLabel.Text = superRun.searchSpaceResults.totalDecoyIMPG.ToString();
                maxIMPResultLabel.Text = (Math.Max(superRun.searchSpaceResults.maxIMPG, superRun.searchSpaceResults.maxDecoyIMPG)).ToString();
                maxIMPGTargetResultLabel.Text = superRun.searchSpaceResults.maxIMPG.ToString();
                maxIMPGDecoyResultLabel.Text = superRun.searchSpaceResults.maxDecoyIMPG.ToString();
                // The overall average is the mean of the two averages weighted by peptide count,
                // computed in floating point: averages 4 and 2 with 1000 targets and 250 decoys
                // show 3.6.
                double totalPeptides = (double)superRun.searchSpaceResults.numberOfDigestPeptides + superRun.searchSpaceResults.numberOfDecoyPeptides;
                // With no peptides at all, the weighted form would divide by zero, so it falls
                // back to the plain mean of the two averages: 4 and 2 show 3.
                avgIMPResultLabel.Text = (totalPeptides > 0
                    ? ((double)superRun.searchSpaceResults.avgIMPG * superRun.searchSpaceResults.numberOfDigestPeptides + (double)superRun.searchSpaceResults.avgDecoyIMPG * superRun.searchSpaceResults.numberOfDecoyPeptides) / totalPeptides
                    : ((double)superRun.searchSpaceResults.avgIMPG + (double)superRun.searchSpaceResults.avgDecoyIMPG) / 2).ToString();
                avgIMPGTargetResultLabel.Text = superRun.searchSpaceResults.avgIMPG.ToString();
                avgIMPGDecoyResultLabel.Text = superRun.searchSpaceResults.avgDecoyIMPG.ToString();
                sizeResultLabel.Text = superRun.searchSpaceResults.trueSizeInMB.ToString();
                bucketSizeResultLabel.Text = superRun.searchSpaceResults.averageBucketSize.ToString();

                //show the values
                targetProteinsResultLabel.Visible = true;
                decoyProteinsResultLabel.Visible = true;
                fastaResultLabel.Visible = true;
                analysisResultLabel.Visible = true;
                digestionExecutionResultLabel.Visible = true;
                peptidesResultLabel.Visible = true;
                targetPeptidesResultLabel.Visible = true;
                decoyPeptidesResultLabel.Visible = true;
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
                return true;
            } else {
                //hide the values
                targetProteinsResultLabel.Visible = false;
                decoyProteinsResultLabel.Visible = false;
                fastaResultLabel.Visible = false;
                analysisResultLabel.Visible = false;
                digestionExecutionResultLabel.Visible = false;
                peptidesResultLabel.Visible = false;
                targetPeptidesResultLabel.Visible = false;
                decoyPeptidesResultLabel.Visible = false;
                estimateSizeResultLabel.Visible = false;
                bucketResultLabel.Visible = false;
                NResultLabel.Visible = false;
                searchSpaceExecutionResultLabel.Visible = false;
                totalIMPResultLabel.Visible = false;
                totalIMPGTargetResultLabel.Visible = false;
                totalIMPGDecoyResultLabel.Visible = false;
                maxIMPResultLabel.Visible = false;
                maxIMPGTargetResultLabel.Visible = false;
                maxIMPGDecoyResultLabel.Visible = false;
                avgIMPResultLabel.Visible = false;
                avgIMPGTargetResultLabel.Visible = false;
                avgIMPGDecoyResultLabel.Visible = false;
                sizeResultLabel.Visible = false;
                bucketSizeResultLabel.Visible = false;
                return false;
            }
        }

        /// <summary>
        /// Fills the RAW-file group from the parent super-run and returns whether rawFileResults
        /// existed.
        /// </summary>
        internal bool UpdateRawFileValues(Run run) {
            SuperRun superRun = run.getParent();
            if (superRun.rawFileResults != null) {//To prevent updating the values when triggerd by progress bar

                // Keeps only the text after the last backslash, so "dir\sample.raw" shows
                // "sample.raw". A path with no backslash gives LastIndexOf -1, plus one is 0, and
                // the whole path is shown.
                rawNameResultLabel.Text = superRun.rawFilePath.Substring(superRun.rawFilePath.LastIndexOf('\\') + 1);
                ms1ResultLabel.Text = superRun.rawFileResults.ms1Scans.ToString();
                ms2ResultLabel.Text = superRun.rawFileResults.ms2Scans.ToString();
                featureResultLabel.Text = superRun.rawFileResults.ms2FeatureScans.ToString();
                peakResultLabel.Text = superRun.rawFileResults.ms2PeakScans.ToString();
                emptyResultLabel.Text = superRun.rawFileResults.ms2NoFeatureNoPeakScans.ToString();
                processedMS2ResultLabel.Text = superRun.rawFileResults.processedMS2Scans.ToString();
                rawExecutionResultLabel.Text = superRun.rawFileResults.executionTime.ToString();

                //show the values
                rawNameResultLabel.Visible = true;
                ms1ResultLabel.Visible = true;
                ms2ResultLabel.Visible = true;
                featureResultLabel.Visible = true;
                peakResultLabel.Visible = true;
                emptyResultLabel.Visible = true;
                processedMS2ResultLabel.Visible = true;
                rawExecutionResultLabel.Visible = true;
                return true;
            } else {
                //hide the values
                rawNameResultLabel.Visible = false;
                ms1ResultLabel.Visible = false;
                ms2ResultLabel.Visible = false;
                featureResultLabel.Visible = false;
                peakResultLabel.Visible = false;
                emptyResultLabel.Visible = false;
                processedMS2ResultLabel.Visible = false;
                rawExecutionResultLabel.Visible = false;
                return false;
            }
        }

        /// <summary>
        /// Adds a calibration time label, then one label per search, to resultPanel. This happens
        /// only when no entry of searchResultsPerSearch is null; otherwise it adds nothing and
        /// returns false.
        /// </summary>
        internal bool UpdateExecutionTimes(Run run) {
            if (run.searchResultsPerSearch.Where(x => x == null).ToList() == null
            || run.searchResultsPerSearch.Where(x => x == null).ToList().Count == 0) {
                //Panel on the right side
                RadLabel label;
                label = new RadLabel();
                label.Text = "Execution time calibration search [s]: " + run.calibrationResults.executionTime;
                // Labels are stacked by their own height h: calibration sits at 53 + h and search
                // i at 53 + (i + 2)·h. With h = 18, calibration is at 71, search 1 at 89 and
                // search 2 at 107.
                label.Location = new System.Drawing.Point(10, 53 + label.Size.Height);
                resultPanel.Controls.Add(label);

                for (int i = 0; i < run.searchResultsPerSearch.Length; i++) {
                    label = new RadLabel();
                    label.Text = "Execution time search " + (i + 1) + " [s]: " + run.searchResultsPerSearch[i].executionTime;
                    label.Location = new System.Drawing.Point(10, 53 + (i + 2) * label.Size.Height);
                    resultPanel.Controls.Add(label);
                }

                return true;
            } else
                return false;
        }

        /// <summary>
        /// Fills the results group from the run's own resultsInNumbers rather than from the
        /// super-run. In this class it is called only from setRun.
        /// </summary>
        internal void UpdateFinalNumbers(Run run) {
            if (run.resultsInNumbers != null) {
                psmResultLabel.Text = run.resultsInNumbers.PSMs.ToString();
                strippedSeqResultLabel.Text = run.resultsInNumbers.strippedSequences.ToString();
                modPeptResultLabel.Text = run.resultsInNumbers.modifiedPeptides.ToString();
                precursorResultLabel.Text = run.resultsInNumbers.precursors.ToString();

                psmResultLabel.Visible = true;
                strippedSeqResultLabel.Visible = true;
                modPeptResultLabel.Visible = true;
                precursorResultLabel.Visible = true;
            } else {
                psmResultLabel.Visible = false;
                strippedSeqResultLabel.Visible = false;
                modPeptResultLabel.Visible = false;
                precursorResultLabel.Visible = false;
            }
        }

        /// <summary>
        /// Shows the super-run's total time once it is non-zero. A zero value leaves the label as
        /// it was, so it is never hidden again here.
        /// </summary>
        internal void UpdateExecutionTime(Run run) {
            if (run.getParent().executionTime != 0) {
                totalExTimeResult.Text = run.getParent().executionTime.ToString();
                totalExTimeResult.Visible = true;
            }
        }
        #endregion

        #region set and get

        /// <summary>
        /// Switches the panel to another run. Clearing resultPanel first stops the timing labels of
        /// the previous run from piling up under the ones UpdateExecutionTimes adds for the new
        /// run.
        /// </summary>
        public void setRun(Run run) {
            this.selectedRun = run;
            resultPanel.Controls.Clear();
            UpdateValues(run);
            UpdateRawFileValues(run);
            UpdateExecutionTimes(run);
            // The plots follow the new selection even when the run's results are not ready and the
            // label groups stay hidden.
            plottingPanel.setSelection(run);
            UpdateFinalNumbers(run);
        }
        #endregion
    }
}
