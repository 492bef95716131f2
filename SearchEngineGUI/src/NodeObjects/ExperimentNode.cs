/*
 * Tree node for one experiment, with one child node per run, all created at once from the
 * experiment's run list.
 */
using System.Drawing;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI.NodeObjects {
    public class ExperimentNode : TransferObjectNode {
        private SearchEngine_TransferObjects.Experiment exp;
        public ExperimentNode(SearchEngine_TransferObjects.Experiment exp) {
            this.exp = exp;
            this.Text = exp.ExperimentName;
            this.Image = nodeImage;

            foreach(SearchEngine_TransferObjects.SuperRun superRun in exp.runs) {
                this.Nodes.Add(new SuperRunNode(superRun));
            }

            // Built after the loop, so the count equals the number of runs in exp.runs.
            this.ToolTipText =exp.ExperimentName + "\n"+ "Experiment contains "+ this.Nodes.Count + " raw files.";
        }       

        /// <summary>
        /// One 16-pixel icon shared by every experiment node.
        /// </summary>
        private static Image nodeImage = IconHandler.getIconFromResourceAsImage( IconHandler.SEARCH_KEY, 16 );

        public SearchEngine_TransferObjects.Experiment Experiment {
            get { return exp; }
        }
    }
}
