/*
 * Hosts the given load panel as a page titled "Load Experiment", docking it to fill the whole page
 * so it resizes with the page.
 */
using GuiTemplates;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI
{
    /// <summary>
    /// A wrapper for analysis loader gui
    /// </summary>
    public class LoadAnalysisPage : RadPageViewPage
    {
        public LoadAnalysisPage(LoadAnalysisPanel analysisPanel)
            : base()
        {
            analysisPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(analysisPanel);

            Text = "Load Experiment";
        }
    }
}
