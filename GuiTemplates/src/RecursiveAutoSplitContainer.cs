using System.Collections.Generic;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace GuiTemplates
{
    /// <summary>
    /// Shows any number of split panels at once. The panels are halved recursively with the
    /// orientation alternating at each level: three panels in a vertical container give the first
    /// panel on the left and the other two stacked on the right, four give a two by two grid.
    /// </summary>
    public class RecursiveAutoSplitContainer : RadSplitContainer
    {
        /// <summary>
        /// The nested containers built for the current panels; the caller's panels are not owned
        /// here and are never disposed.
        /// </summary>
        private readonly List<RadSplitContainer> innerContainers = new List<RadSplitContainer>();

        public RecursiveAutoSplitContainer(Orientation orientation) : this(orientation, Padding.Empty)
        {
        }

        public RecursiveAutoSplitContainer(Orientation orientation, Padding padding)
        {
            this.Orientation = orientation;
            this.Padding = padding;
        }

        /// <summary>
        /// Replaces the shown panels with the given ones, in list order.
        /// </summary>
        public void setSplitPanels(List<SplitPanel> panels)
        {
            SuspendLayout();
            foreach (RadSplitContainer container in innerContainers)
            {
                // The caller's panels are taken out first, so disposing the container leaves them
                // intact.
                container.Controls.Clear();
                container.Dispose();
            }
            innerContainers.Clear();
            Controls.Clear();
            if (panels != null)
            {
                addPanels(this, panels, 0, panels.Count);
            }
            ResumeLayout(true);
        }

        private void addPanels(RadSplitContainer target, List<SplitPanel> panels, int start, int count)
        {
            if (count <= 2)
            {
                for (int i = start; i < start + count; i++)
                {
                    target.SplitPanels.Add(panels[i]);
                }
                return;
            }
            int firstHalf = (count + 1) / 2;
            addHalf(target, panels, start, firstHalf);
            addHalf(target, panels, start + firstHalf, count - firstHalf);
        }

        private void addHalf(RadSplitContainer target, List<SplitPanel> panels, int start, int count)
        {
            if (count == 1)
            {
                target.SplitPanels.Add(panels[start]);
                return;
            }
            RadSplitContainer inner = new RadSplitContainer();
            inner.Orientation = target.Orientation == Orientation.Vertical ? Orientation.Horizontal : Orientation.Vertical;
            inner.SplitterWidth = this.SplitterWidth;
            inner.BackColor = this.BackColor;
            innerContainers.Add(inner);
            addPanels(inner, panels, start, count);
            target.SplitPanels.Add(inner);
        }
    }
}
