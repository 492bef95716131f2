/*
 * Tree node for a precursor. Its fragment-group children are built on open, loading PSMs from
 * storage when they are not in memory. On close the children are removed and the precursor's PSMs
 * are cleared from RAM.
 */
using System.Drawing;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngineProcessLayer.Caching;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI.NodeObjects {
    class PrecursorNode : TransferObjectNode {
        private Precursor precursor;
        private static readonly Image GREEN = IconHandler.getIconFromResourceAsImage( IconHandler.TREE_EG_GREEN_KEY );
        private static readonly Image DECOY = IconHandler.getIconFromResourceAsImage( IconHandler.TREE_EG_DECOY_KEY );

        public PrecursorNode(Precursor prec) {
            this.precursor = prec;                        
            this.Text = prec.PICMIDCharge;
            // Decoy precursors get the decoy icon; all others get the green one.
            this.Image = prec.IsDecoy ? DECOY : GREEN;
            this.ToolTipText = "Number of PSMs: " + prec.NrOfPSMs;
            this.Nodes.Add(new RadTreeNode(text: ""));
        }

        public Precursor Precursor {
            get { return precursor; }
        }

        public override void open() {
            // A null PSM list triggers loading from storage before the fragment groups are
            // enumerated.
            if(precursor.getPSMs() == null) {
                //when not loaded from persistent storage
                StoreManager.LoadPSMsFromPrecursor(precursor);
            }
            TreeView.BeginUpdate();
            this.Nodes.Clear();
            foreach(FragmentGroup ec in precursor) {
                this.Nodes.Add(new FragmentGroupNode(ec));                  
            }
            TreeView.EndUpdate();
        }

        public override void close()
        {
            TreeView.BeginUpdate();
            this.Nodes.Clear();

            // Releases the precursor's PSMs from memory after its child nodes are removed. open
            // checks for a null list and loads them again.
            StoreManager.ClearPSMsFromRAM(precursor);

            this.Nodes.Add(new RadTreeNode(text: ""));
            TreeView.EndUpdate();
        }
    }
}
