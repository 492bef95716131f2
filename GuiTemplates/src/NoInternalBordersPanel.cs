/*
 * Nests an inner RadPanel inside a border-free outer RadPanel. The inner panel sits one pixel
 * beyond each outer edge, so its border is clipped out of view. Child controls, back colour,
 * padding, margin and the panel element are passed through to the inner panel. Because these
 * members are declared with new, code holding the object as a RadPanel or Control reaches the
 * outer panel instead.
 */
using Telerik.WinControls.UI;

// Helper class to display a Graphical Basic Window without any internal borders
// 
// BasicForm -> BasicFormInternal -> NoInternalBordersPanel

namespace GuiTemplates
{
    public class NoInternalBordersPanel : RadPanel
    {
        RadPanel ContentPanel = new RadPanel();

        public NoInternalBordersPanel()
        {
            ContentPanel.Padding = new System.Windows.Forms.Padding(0);
            // Point(-1) gives X and Y both -1, pushing the inner top-left edge out of view.
            ContentPanel.Location = new System.Drawing.Point(-1);
            ContentPanel.PanelElement.PanelBorder.Width = 0;

            // Two pixels larger than the outer panel, so the bottom and right edges also fall
            // outside it. The anchors below keep that two-pixel margin as the outer panel resizes.
            ContentPanel.Size = new System.Drawing.Size(this.Size.Width + 2, this.Size.Height + 2);

            base.Controls.Add(ContentPanel);
            base.PanelElement.PanelBorder.Width = 0;

            ContentPanel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
        }

        public new System.Windows.Forms.Control.ControlCollection Controls { get { return ContentPanel.Controls; } }

        public new System.Drawing.Color BackColor
        {
            get { return ContentPanel.BackColor; }
            set { ContentPanel.BackColor = value; }
        }

        public new System.Windows.Forms.Padding Padding
        {
            get { return ContentPanel.Padding; }
            set { ContentPanel.Padding = value; }
        }

        public new System.Windows.Forms.Padding Margin
        {
            get { return ContentPanel.Margin; }
            set { ContentPanel.Margin = value; }
        }

        /// <summary>
        /// Unlike PanelElement, this returns the outer panel's border, whose width the constructor
        /// sets to zero.
        /// </summary>
        public new Telerik.WinControls.Primitives.BorderPrimitive PanelBorder
        {
            get { return base.PanelElement.PanelBorder; }
        }

        public new Telerik.WinControls.UI.RadPanelElement PanelElement
        {
            get { return ContentPanel.PanelElement; }
        }
    }
}
