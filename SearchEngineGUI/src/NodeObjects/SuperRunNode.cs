/*
 * Tree node for one raw file run; its text and tooltip show the file name taken from the raw file
 * path. Precursor children are created only on open. On close they are replaced by a placeholder,
 * and the run's PSMs are cleared from memory.
 */
using System.Drawing;
using Telerik.WinControls.UI;
using SearchEngine_TransferObjects;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer.Caching;

namespace SearchEngine_GUI.NodeObjects {
    public class SuperRunNode : TransferObjectNode {
        private SuperRun superRun;
        public SuperRunNode(SuperRun superRun) {
            this.superRun = superRun;
            this.Text = Util.getFileNameFromPath(superRun.rawFilePath);
            this.Image = nodeImage;
            this.ToolTipText = Util.getFileNameFromPath(superRun.rawFilePath)+ "\nThis raw file contains "+this.Nodes.Count+ " precursor windows";
            Nodes.Add(new RadTreeNode(text: ""));
        }
        private static Image nodeImage = IconHandler.getIconFromResourceAsImage( IconHandler.TREE_RUN_ICO_KEY );

        public SuperRun SuperRun {
            get { return superRun; }
        }

        /// <summary>
        /// Adds one PrecursorNode per precursor, each with its own placeholder, so the next level
        /// also stays unloaded until it is opened.
        /// </summary>
        private void addPrecursors() {
            foreach(Precursor prec in this.SuperRun.getPrecursors()) {
                PrecursorNode tmp = new PrecursorNode(prec);
                this.Nodes.Add(tmp);
            }
        }

        public override void open() {
            TreeView.BeginUpdate();
            this.Nodes.Clear();
            addPrecursors();            
            TreeView.EndUpdate();
        }
        public override void close() {
            TreeView.BeginUpdate();

            Nodes.Clear();
            // Called with the whole run rather than with a single precursor.
            StoreManager.ClearPSMsFromRAM(superRun);

            this.Nodes.Add(new RadTreeNode(text: ""));
            TreeView.EndUpdate();
        }
    }
}
