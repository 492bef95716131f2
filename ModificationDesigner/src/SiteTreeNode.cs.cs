/*
 * Three Telerik tree node subclasses pair a display caption with one modification-related object,
 * so a handler can read the object back from the selected node's typed property.
 */
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using Telerik.WinControls.UI;

namespace ModificationDesigner
{
    public class SiteTreeNode : RadTreeNode
    {
        public SiteTreeNode(string title, SiteInfo siteInfo)
        {
            this.Text = title;
            // The caption is not derived from the stored object, so the two can drift apart if
            // either is reassigned later.
            MySiteInfo = siteInfo;
        }

        public SiteInfo MySiteInfo { get; set; }
    }

    public class DiagnosticPeakNode : RadTreeNode
    {
        public DiagnosticPeakNode(string title, ModificationDiagnosticPeakType dp)
        {
            this.Text = title;
            DiagnosticPeak = dp;
        }

        public ModificationDiagnosticPeakType DiagnosticPeak { get; set; }
    }

    public class NeutralLossNode : RadTreeNode
    {
        public NeutralLossNode(string title, ModificationNeutralLossType nl)
        {
            this.Text = title;
            NeutralLossType = nl;
        }

        public ModificationNeutralLossType NeutralLossType { get; set; }
    }


}
