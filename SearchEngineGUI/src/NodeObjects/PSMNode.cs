/*
 * Leaf tree node for one PSM, labelled like "Scan: 1203; score: 0.87", with MS1RT as its tooltip.
 */
using System.Drawing;
using Telerik.WinControls.UI;
using SearchEngine_TransferObjects.CachingObjects;

namespace SearchEngine_GUI.NodeObjects {
    public class PSMNode : TransferObjectNode {
        private PSM psm;
        public PSMNode(PSM psm) {
            this.psm = psm;
            Text = "Scan: "+psm.MS2ScanNumber+"; score: "+psm.Score;
            Image = nodeImage;
            ToolTipText = psm.MS1RT.ToString();
        }

        /// <summary>
        /// One 16-pixel image shared by all PSM nodes.
        /// </summary>
        public static Image nodeImage = IconHandler.getIconFromResourceAsImage( IconHandler.SEARCH_KEY, 16);

        public PSM PSM {
            get { return psm; }
        }
    }
}
