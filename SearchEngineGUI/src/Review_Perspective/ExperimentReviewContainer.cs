/*
 * Splits the review view into a run list and a result panel, and keeps the run list in step with
 * the pipeline. At construction the container registers itself as an observer of the pipeline and
 * builds the tree from the pipeline's current experiment. It rebuilds the tree whenever an update
 * message carrying an Experiment with the text "PSM FDR done" arrives. Notifications raised on
 * other threads are moved onto the UI thread before any control is touched.
 */
using GuiTemplates;
using ObserverLib;
using ProcessLayer;
using SearchEngine_TransferObjects;
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using SearchEngineProcessLayer.Pipeline;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using Telerik.WinControls;

namespace SearchEngine_GUI.Review_Perspective
{
    class ExperimentReviewContainer : GuiTemplates.SplitContainerTemplate, ObserverLib.IObserver
    {
        public Run run;
        public SuperRun superRun;
        public Experiment experiment;

        private NewResultPanel resultPanel;
        private RunlistPanel runlistPanel;

        private AbstractPipeline pipeline;

        public ExperimentReviewContainer(AbstractPipeline pipeline)
        : base()
        {
            this.pipeline = pipeline;
            pipeline.addObserver(this);

            resultPanel = new NewResultPanel();
            resultPanel.SplitPanelElement.Fill.BackColor = Color.White;
            resultPanel.SplitPanelElement.Fill.GradientStyle = Telerik.WinControls.GradientStyles.Solid;

            // The run list receives the result panel and the pipeline, and is added first, so it
            // takes the first split slot.
            runlistPanel = new RunlistPanel(resultPanel, pipeline);
            SplitPanels.Add(runlistPanel);
            SplitPanels.Add(resultPanel);

            this.SplitPanelElement.BackColor = Color.White;

            runlistPanel.buildTree(pipeline.Experiment);
        }

        public void notify(ObserverMessage message)
        {
            if (InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has run notify with the
                // same message.
                Invoke(new Action<ObserverMessage>(notify), message);
                return;
            }

            if (message is UpdateGUIMessage)
            {
                UpdateGUIMessage msg = (UpdateGUIMessage)message;

                if (msg.Value is Experiment && msg.Text == "PSM FDR done")
                {
                    runlistPanel.buildTree((Experiment)msg.Value);
                }
            }
        }
    }
}
