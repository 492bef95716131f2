/*
 * Exposes the score histogram as a selectable plot: one dropdown histogram panel is created once
 * and returned, updated with the run, for any Run selection; other selections give null.
 */
using GuiTemplates;
using SearchEngine_TransferObjects;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI.Review_Perspective.Graphs
{
    public class ScoreHistogramPlot : PlottingSelectionItem
    {
        private ScoreDropDownHistogramPanel histogramDropDown;

        public ScoreHistogramPlot() : base()
        {
            histogramDropDown = new ScoreDropDownHistogramPanel();
        }

        public override string getName()
        {
            return "Score distributions";
        }

        public override RadPanel getPanel(object selectedObject)
        {
            if(selectedObject != null && selectedObject is Run)
            {
                Run run = (Run)selectedObject;
                // Reusing one panel lets it keep the last chosen search across selections.
                histogramDropDown.UpdateGUI(run);
                return histogramDropDown;
            }

            return null;
        }
    }
}
