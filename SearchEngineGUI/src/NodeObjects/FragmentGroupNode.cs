/*
 * Tree node for a fragment group. Its PSM children are created when open is called and discarded
 * again by close.
 */
using System.Drawing;
using Telerik.WinControls.UI;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngine_GUI;

namespace SearchEngine_GUI.NodeObjects {
    public class FragmentGroupNode : TransferObjectNode {
        private FragmentGroup fragmentGroup;
        public FragmentGroupNode(FragmentGroup fg) {
            this.fragmentGroup = fg;
            Text = fg.MonoisotopicMZ + " m/z";
            Image = nodeImage;
            ToolTipText = fg.CMIDCharge;
            // Empty placeholder child, so the node has something to expand before its PSMs are
            // loaded.
            Nodes.Add(new RadTreeNode(text: ""));
        }

        public override void open() {
            // BeginUpdate and EndUpdate batch the child changes into one redraw. TreeView must be
            // set, so the node must already be in a tree.
            TreeView.BeginUpdate();
            this.Nodes.Clear();
            foreach(PSM psm in this.fragmentGroup) {
                Nodes.Add(new PSMNode(psm));
            }
            TreeView.EndUpdate();
        }
        public override void close() {
            TreeView.BeginUpdate();
            this.Nodes.Clear();
            this.Nodes.Add(new RadTreeNode(text: ""));
            TreeView.EndUpdate();
        }

        public static Image nodeImage = IconHandler.getIconFromResourceAsImage( IconHandler.TREE_TRANSITIONGROUP_ICO_KEY );

        public FragmentGroup FragmentGroup {
            get { return fragmentGroup; }
        }
    }
}
