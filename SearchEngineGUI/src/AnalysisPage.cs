/*
 * Sets up a Telerik page that shows an experiment review container for a pipeline, with a white
 * status strip along the bottom that holds a progress bar and a hidden label. The pipeline
 * constructor lays out the strip, adds the review container and then the strip, and stores the
 * pipeline's experiment before raising its changed event. The parameterless constructor only lays
 * out the strip controls and does not add the strip to the page.
 */
using System.Drawing;
using System.Windows.Forms;
using SearchEngine_TransferObjects;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI
{
    public class AnalysisPage : RadPageViewPage
    {
        RadProgressBar progressBar = new RadProgressBar();
        RadLabel progressLabel = new RadLabel();
        RadPanel statusPanel = new RadPanel();
        Experiment experiment;

        private SearchEngine_GUI.Review_Perspective.ExperimentReviewContainer expReviewContainer;

        public AnalysisPage()
        {
            InitGUI();
        }

        public AnalysisPage(SearchEngineProcessLayer.Pipeline.AbstractPipeline pipeline)
        {
            InitGUI();
            this.expReviewContainer = new SearchEngine_GUI.Review_Perspective.ExperimentReviewContainer(pipeline);
            this.expReviewContainer.Dock = DockStyle.Fill;
            this.Controls.Add(this.expReviewContainer);

            // Because the fill-docked container is added before this bottom-docked panel, WinForms
            // docks the panel first and the container fills only the space left above it.
            Controls.Add(statusPanel);
            experiment = pipeline.Experiment;
            // The event is raised only once the experiment is stored, so getExperiment already
            // returns it at that point.
            experiment.triggerExperimentChangedEvent();
        }

        public Experiment getExperiment ()
        {
            return this.experiment;
        }

        /// <summary>
        /// Sets only the position, size and visibility of the three status controls, which start
        /// empty and unattached; the label begins hidden.
        /// </summary>
        public void InitGUI()
        {
            progressBar.Location = new Point(2, 5);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(200, 14);
            progressBar.TabIndex = 3;
            // progressLabel
            progressLabel.Location = new Point(236, 10);
            progressLabel.Name = "progressLabel";
            progressLabel.Size = new Size(205, 5);
            progressLabel.Visible = false;
            // statusPanel
            statusPanel.Controls.Add(this.progressBar);
            statusPanel.Controls.Add(this.progressLabel);
            statusPanel.Dock = DockStyle.Bottom;
            statusPanel.Name = "statusPanel";
            statusPanel.Size = new Size(100, 24);
            statusPanel.TabIndex = 4;
            statusPanel.BackColor = Color.White;
        }
    }
}
