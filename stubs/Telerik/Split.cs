// Stand-in for Telerik UI for WinForms, written from the project's callers: the split container
// and its split panels, and the docking containers built on them. The container lays its panels
// out side by side (or stacked) from their SizeInfo (absolute sizes, relative ratios, minimum and
// maximum sizes) and lets the user drag the splitters between them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI.Docking;

namespace Telerik.WinControls.UI.Docking
{
    /// <summary>
    /// How a split panel wants to be sized. A relative panel without a ratio shares the space the
    /// others leave.
    /// </summary>
    public class SplitPanelSizeInfo
    {
        private readonly SplitPanel owner;
        /// <summary>
        /// The size mode starts as Relative in this stub, while Telerik's SplitPanelSizeInfo starts
        /// in Auto mode. With no ratio set, ComputeSizes still puts such a panel among those that
        /// share the space the others leave.
        /// </summary>
        private SplitPanelSizeMode sizeMode = SplitPanelSizeMode.Relative;
        private SizeF relativeRatio = SizeF.Empty;
        private Size absoluteSize = Size.Empty;
        private Size minimumSize = Size.Empty;
        private Size maximumSize = Size.Empty;

        internal SplitPanelSizeInfo(SplitPanel owner)
        {
            this.owner = owner;
        }

        public SplitPanelSizeMode SizeMode
        {
            get { return sizeMode; }
            set
            {
                sizeMode = value;
                owner.SizeInfoChanged();
            }
        }

        public SizeF RelativeRatio
        {
            get { return relativeRatio; }
            set
            {
                relativeRatio = value;
                owner.SizeInfoChanged();
            }
        }

        public Size AbsoluteSize
        {
            get { return absoluteSize; }
            set
            {
                absoluteSize = value;
                owner.SizeInfoChanged();
            }
        }

        public Size MinimumSize
        {
            get { return minimumSize; }
            set
            {
                minimumSize = value;
                owner.SizeInfoChanged();
            }
        }

        public Size MaximumSize
        {
            get { return maximumSize; }
            set
            {
                maximumSize = value;
                owner.SizeInfoChanged();
            }
        }

        /// <summary>
        /// This stub only stores AutoSizeScale and SplitterCorrection, and ComputeSizes reads
        /// neither of them. Telerik's split container layout takes both into account when it sizes
        /// its panels.
        /// </summary>
        public SizeF AutoSizeScale { get; set; }

        public Size SplitterCorrection { get; set; }
    }

    /// <summary>
    /// A panel of a RadDock that holds the documents.
    /// </summary>
    public class DocumentContainer : SplitPanel
    {
        public DocumentContainer(RadDock dock)
        {
            SplitPanelElement.Border.Width = 0;
        }
    }

    /// <summary>
    /// A dock host: a split container whose windows ask before they close.
    /// </summary>
    public class RadDock : RadSplitContainer
    {
        public event EventHandler<DockWindowCancelEventArgs> DockWindowClosing;

        internal bool RaiseClosing(DockWindow window)
        {
            DockWindowCancelEventArgs e = new DockWindowCancelEventArgs(window);
            if (DockWindowClosing != null)
            {
                DockWindowClosing(this, e);
            }
            return !e.Cancel;
        }
    }

    public class DockWindowCancelEventArgs : CancelEventArgs
    {
        internal DockWindowCancelEventArgs(DockWindow newWindow)
        {
            NewWindow = newWindow;
        }

        public DockWindow NewWindow { get; private set; }
    }

    /// <summary>
    /// A window of a dock tab strip.
    /// </summary>
    public class DockWindow : Panel
    {
        public DockState PreviousDockState { get; set; }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    public class DocumentWindow : DockWindow
    {
    }

    public class ToolWindow : DockWindow
    {
    }

    /// <summary>
    /// A split panel that shows one of its windows at a time under a caption with a close button.
    /// </summary>
    public abstract class DockTabStrip : SplitPanel
    {
        private readonly Label caption = new Label();
        private int selectedIndex = -1;

        protected DockTabStrip()
        {
            // Telerik's tab strips show a tab for each window, so the user can switch between
            // windows. This stub shows no tabs: only the window at SelectedIndex is visible. Above
            // it sits a caption label holding the close mark, and a click anywhere on that label
            // closes the selected window.
            caption.Dock = DockStyle.Top;
            caption.Height = 18;
            caption.TextAlign = ContentAlignment.MiddleLeft;
            caption.BackColor = SystemColors.ControlLight;
            caption.Text = "\u00D7";
            caption.Click += (s, e) => CloseSelected();
        }

        public bool CanUpdateChildIndex { get; set; }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                ShowSelected();
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is DockWindow)
            {
                e.Control.Dock = DockStyle.Fill;
                if (selectedIndex < 0)
                {
                    selectedIndex = 0;
                }
                ShowSelected();
            }
        }

        private List<DockWindow> Windows
        {
            get { return Controls.OfType<DockWindow>().ToList(); }
        }

        private void ShowSelected()
        {
            List<DockWindow> windows = Windows;
            for (int i = 0; i < windows.Count; i++)
            {
                windows[i].Visible = i == selectedIndex;
            }
            if (!Controls.Contains(caption) && windows.Count > 0)
            {
                Controls.Add(caption);
            }
        }

        private void CloseSelected()
        {
            List<DockWindow> windows = Windows;
            if (selectedIndex < 0 || selectedIndex >= windows.Count)
            {
                return;
            }
            Control p = Parent;
            while (p != null && !(p is RadDock))
            {
                p = p.Parent;
            }
            if (p == null || ((RadDock)p).RaiseClosing(windows[selectedIndex]))
            {
                Controls.Remove(windows[selectedIndex]);
                selectedIndex = Math.Min(selectedIndex, Windows.Count - 1);
                ShowSelected();
            }
        }
    }

    public class DocumentTabStrip : DockTabStrip
    {
    }

    public class ToolTabStrip : DockTabStrip
    {
    }
}

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// The element of a split panel: its border and fill.
    /// </summary>
    public class SplitPanelElement : LightVisualElement
    {
        private readonly FillPrimitive fill = new FillPrimitive();
        private readonly BorderPrimitive border = new BorderPrimitive();

        internal SplitPanelElement()
        {
            Children.Add(fill);
            Children.Add(border);
        }

        public BorderPrimitive Border
        {
            get { return border; }
        }

        public FillPrimitive Fill
        {
            get { return fill; }
        }

        public override Color BackColor
        {
            get { return fill.BackColor; }
            set { fill.BackColor = value; }
        }
    }

    /// <summary>
    /// A panel of a RadSplitContainer.
    /// </summary>
    public class SplitPanel : RadControl
    {
        private readonly SplitPanelElement splitPanelElement = new SplitPanelElement();
        private readonly SplitPanelSizeInfo sizeInfo;
        private bool collapsed;

        public SplitPanel()
        {
            sizeInfo = new SplitPanelSizeInfo(this);
            RootElement.Children.Add(splitPanelElement);
            splitPanelElement.Border.Width = 1f;
        }

        public SplitPanelElement SplitPanelElement
        {
            get { return splitPanelElement; }
        }

        public SplitPanelSizeInfo SizeInfo
        {
            get { return sizeInfo; }
        }

        public bool Collapsed
        {
            get { return collapsed; }
            set
            {
                collapsed = value;
                SizeInfoChanged();
            }
        }

        internal void SizeInfoChanged()
        {
            if (Parent != null)
            {
                Parent.PerformLayout();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            splitPanelElement.Fill.PaintFill(e.Graphics, ClientRectangle);
            splitPanelElement.Border.PaintBorder(e.Graphics, ClientRectangle);
        }
    }

    /// <summary>
    /// The split panels of a container; they are its child controls.
    /// </summary>
    public class SplitPanelCollection
    {
        private readonly RadSplitContainer owner;

        internal SplitPanelCollection(RadSplitContainer owner)
        {
            this.owner = owner;
        }

        public void Add(SplitPanel panel)
        {
            owner.Controls.Add(panel);
        }

        public bool Remove(SplitPanel panel)
        {
            bool contained = owner.Controls.Contains(panel);
            owner.Controls.Remove(panel);
            return contained;
        }
    }

    /// <summary>
    /// Lays its split panels out in a row (Orientation.Vertical, the default) or a column, with
    /// draggable splitters between them.
    /// </summary>
    public class RadSplitContainer : SplitPanel
    {
        private readonly SplitPanelCollection splitPanels;
        private Orientation orientation = Orientation.Vertical;
        private int splitterWidth = 4;
        private int dragIndex = -1;
        private int dragStart;
        private int[] dragSizes;

        public RadSplitContainer()
        {
            splitPanels = new SplitPanelCollection(this);
            SplitPanelElement.Border.Width = 0;
        }

        public SplitPanelCollection SplitPanels
        {
            get { return splitPanels; }
        }

        public Orientation Orientation
        {
            get { return orientation; }
            set
            {
                orientation = value;
                PerformLayout();
            }
        }

        public int SplitterWidth
        {
            get { return splitterWidth; }
            set
            {
                splitterWidth = Math.Max(0, value);
                PerformLayout();
            }
        }

        public bool EnableTheming { get; set; }

        private bool Horizontal
        {
            get { return orientation == Orientation.Vertical; }
        }

        private List<SplitPanel> Shown
        {
            get { return Controls.OfType<SplitPanel>().Where(p => p.Visible && !p.Collapsed).ToList(); }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Panels are laid out in the order they were added; WinForms puts a new control on top,
            // so it is moved to the end of the collection.
            if (e.Control is SplitPanel)
            {
                e.Control.Dock = DockStyle.None;
                e.Control.VisibleChanged += Panel_VisibleChanged;
                Controls.SetChildIndex(e.Control, Controls.Count - 1);
            }
            PerformLayout();
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            e.Control.VisibleChanged -= Panel_VisibleChanged;
            PerformLayout();
        }

        private void Panel_VisibleChanged(object sender, EventArgs e)
        {
            PerformLayout();
        }

        private static int Along(Size s, bool horizontal)
        {
            return horizontal ? s.Width : s.Height;
        }

        private static float Along(SizeF s, bool horizontal)
        {
            return horizontal ? s.Width : s.Height;
        }

        /// <summary>
        /// The length each shown panel gets along the split direction.
        /// </summary>
        private int[] ComputeSizes(List<SplitPanel> panels, int available)
        {
            int n = panels.Count;
            double[] sizes = new double[n];
            bool[] isFixed = new bool[n];
            bool h = Horizontal;
            double remaining = available;
            for (int i = 0; i < n; i++)
            {
                if (panels[i].SizeInfo.SizeMode == SplitPanelSizeMode.Absolute)
                {
                    sizes[i] = Along(panels[i].SizeInfo.AbsoluteSize, h);
                    isFixed[i] = true;
                    remaining -= sizes[i];
                }
            }
            remaining = Math.Max(0, remaining);
            List<int> ratioPanels = new List<int>();
            List<int> autoPanels = new List<int>();
            for (int i = 0; i < n; i++)
            {
                if (isFixed[i])
                {
                    continue;
                }
                float ratio = Along(panels[i].SizeInfo.RelativeRatio, h);
                if (panels[i].SizeInfo.SizeMode == SplitPanelSizeMode.Relative && ratio > 0)
                {
                    ratioPanels.Add(i);
                }
                else
                {
                    autoPanels.Add(i);
                }
            }
            double ratioSum = ratioPanels.Sum(i => (double)Along(panels[i].SizeInfo.RelativeRatio, h));
            double scale = autoPanels.Count == 0 || ratioSum > 1 ? (ratioSum > 0 ? 1 / ratioSum : 0) : 1;
            double used = 0;
            foreach (int i in ratioPanels)
            {
                sizes[i] = remaining * Along(panels[i].SizeInfo.RelativeRatio, h) * scale;
                used += sizes[i];
            }
            foreach (int i in autoPanels)
            {
                sizes[i] = Math.Max(0, remaining - used) / autoPanels.Count;
            }
            // Minimum and maximum sizes are honoured; what they take or give is shared by the
            // panels that are free to change.
            for (int pass = 0; pass < 3; pass++)
            {
                double excess = 0;
                List<int> free = new List<int>();
                for (int i = 0; i < n; i++)
                {
                    if (isFixed[i])
                    {
                        continue;
                    }
                    int min = Along(panels[i].SizeInfo.MinimumSize, h);
                    int max = Along(panels[i].SizeInfo.MaximumSize, h);
                    if (min > 0 && sizes[i] < min)
                    {
                        excess -= min - sizes[i];
                        sizes[i] = min;
                        isFixed[i] = true;
                    }
                    else if (max > 0 && sizes[i] > max)
                    {
                        excess += sizes[i] - max;
                        sizes[i] = max;
                        isFixed[i] = true;
                    }
                    else
                    {
                        free.Add(i);
                    }
                }
                if (Math.Abs(excess) < 0.5 || free.Count == 0)
                {
                    break;
                }
                foreach (int i in free)
                {
                    sizes[i] = Math.Max(0, sizes[i] + excess / free.Count);
                }
            }
            int[] result = new int[n];
            int total = 0;
            for (int i = 0; i < n; i++)
            {
                result[i] = (int)Math.Round(sizes[i]);
                total += result[i];
            }
            // Rounding is settled on the last panel that is not absolute.
            for (int i = n - 1; i >= 0; i--)
            {
                if (panels[i].SizeInfo.SizeMode != SplitPanelSizeMode.Absolute)
                {
                    result[i] = Math.Max(0, result[i] + available - total);
                    break;
                }
            }
            return result;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            List<SplitPanel> panels = Shown;
            if (panels.Count == 0)
            {
                return;
            }
            Rectangle area = DisplayRectangle;
            bool h = Horizontal;
            int length = h ? area.Width : area.Height;
            int available = Math.Max(0, length - splitterWidth * (panels.Count - 1));
            int[] sizes = ComputeSizes(panels, available);
            int pos = h ? area.Left : area.Top;
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].Bounds = h ? new Rectangle(pos, area.Top, sizes[i], area.Height)
                    : new Rectangle(area.Left, pos, area.Width, sizes[i]);
                pos += sizes[i] + splitterWidth;
            }
        }

        private int SplitterAt(Point p)
        {
            List<SplitPanel> panels = Shown;
            for (int i = 0; i < panels.Count - 1; i++)
            {
                Rectangle b = panels[i].Bounds;
                int edge = Horizontal ? b.Right : b.Bottom;
                int pos = Horizontal ? p.X : p.Y;
                if (pos >= edge && pos < edge + Math.Max(splitterWidth, 1))
                {
                    return i;
                }
            }
            return -1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragIndex = e.Button == MouseButtons.Left ? SplitterAt(e.Location) : -1;
            if (dragIndex >= 0)
            {
                List<SplitPanel> panels = Shown;
                dragStart = Horizontal ? e.X : e.Y;
                dragSizes = panels.Select(p => Horizontal ? p.Width : p.Height).ToArray();
                Capture = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragIndex < 0)
            {
                Cursor = SplitterAt(e.Location) >= 0 ? (Horizontal ? Cursors.VSplit : Cursors.HSplit) : Cursors.Default;
                return;
            }
            List<SplitPanel> panels = Shown;
            if (dragIndex + 1 >= panels.Count || dragSizes.Length != panels.Count)
            {
                return;
            }
            int delta = (Horizontal ? e.X : e.Y) - dragStart;
            int a = dragSizes[dragIndex] + delta;
            int b = dragSizes[dragIndex + 1] - delta;
            if (a < 0 || b < 0)
            {
                return;
            }
            int[] sizes = (int[])dragSizes.Clone();
            sizes[dragIndex] = a;
            sizes[dragIndex + 1] = b;
            // The panels keep the sizes the user gave them: absolute panels by size, the others
            // as ratios of the space the absolute panels leave.
            int relativeSpace = 0;
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels[i].SizeInfo.SizeMode != SplitPanelSizeMode.Absolute)
                {
                    relativeSpace += sizes[i];
                }
            }
            SuspendLayout();
            for (int i = 0; i < panels.Count; i++)
            {
                SplitPanelSizeInfo info = panels[i].SizeInfo;
                if (info.SizeMode == SplitPanelSizeMode.Absolute)
                {
                    info.AbsoluteSize = Horizontal ? new Size(sizes[i], info.AbsoluteSize.Height) : new Size(info.AbsoluteSize.Width, sizes[i]);
                }
                else if (relativeSpace > 0)
                {
                    float ratio = (float)sizes[i] / relativeSpace;
                    info.SizeMode = SplitPanelSizeMode.Relative;
                    info.RelativeRatio = Horizontal ? new SizeF(ratio, info.RelativeRatio.Height) : new SizeF(info.RelativeRatio.Width, ratio);
                }
            }
            ResumeLayout(true);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (dragIndex >= 0)
            {
                dragIndex = -1;
                Capture = false;
            }
        }
    }
}
