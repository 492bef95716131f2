// Stand-in for Telerik UI for WinForms, written from the project's callers: the page view. A
// ToolStrip of tab buttons (top or bottom, with optional close and "new page" buttons) selects
// which page is shown in the content panel; a SelectedPageChanging handler can keep the old page.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// A page of a RadPageView: a container whose Text is its tab's text.
    /// </summary>
    public class RadPageViewPage : Panel
    {
        public RadPageViewPage()
        {
        }

        public RadPageViewPage(string text)
        {
            Text = text;
        }

        internal RadPageView Owner { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (Owner != null)
            {
                Owner.UpdateStrip();
            }
        }
    }

    public class RadPageViewPageCollection : Collection<RadPageViewPage>
    {
        private readonly RadPageView owner;

        internal RadPageViewPageCollection(RadPageView owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, RadPageViewPage item)
        {
            if (Contains(item))
            {
                return;
            }
            base.InsertItem(index, item);
            owner.PageAdded(item);
        }

        protected override void SetItem(int index, RadPageViewPage item)
        {
            RadPageViewPage old = this[index];
            base.SetItem(index, item);
            owner.PageRemoved(old, index);
            owner.PageAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            RadPageViewPage old = this[index];
            base.RemoveItem(index);
            owner.PageRemoved(old, index);
        }

        protected override void ClearItems()
        {
            RadPageViewPage[] old = this.ToArray();
            base.ClearItems();
            foreach (RadPageViewPage page in old)
            {
                owner.PageRemoved(page, 0);
            }
        }
    }

    /// <summary>
    /// The strip element of a page view: where the tabs are, which buttons they have, and the
    /// content area's colours, padding and border.
    /// </summary>
    public class RadPageViewStripElement : LightVisualElement
    {
        private readonly LightVisualElement contentArea = new LightVisualElement();
        private readonly LightVisualElement itemContainer = new LightVisualElement();
        private StripViewAlignment stripAlignment = StripViewAlignment.Top;
        private StripViewNewItemVisibility newItemVisibility = StripViewNewItemVisibility.Hidden;
        private bool showItemCloseButton;

        internal RadPageViewStripElement()
        {
            contentArea.DrawBorder = true;
            Children.Add(itemContainer);
            Children.Add(contentArea);
        }

        public LightVisualElement ContentArea
        {
            get { return contentArea; }
        }

        public LightVisualElement ItemContainer
        {
            get { return itemContainer; }
        }

        public StripViewAlignment StripAlignment
        {
            get { return stripAlignment; }
            set
            {
                stripAlignment = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The value is only stored: UpdateStrip adds no scroll or item-list buttons for any
        /// setting, unlike Telerik, which shows the strip buttons this property names.
        /// </summary>
        public StripViewButtons StripButtons { get; set; }

        public StripViewNewItemVisibility NewItemVisibility
        {
            get { return newItemVisibility; }
            set
            {
                newItemVisibility = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The value is only stored: the tab buttons that UpdateStrip builds have no drag handling,
        /// so no mode lets tabs be reordered, unlike Telerik, where a drag mode other than None
        /// lets the user drag a tab to a new place.
        /// </summary>
        public PageViewItemDragMode ItemDragMode { get; set; }

        public bool ShowItemCloseButton
        {
            get { return showItemCloseButton; }
            set
            {
                showItemCloseButton = value;
                Invalidate();
            }
        }
    }

    /// <summary>
    /// A set of pages with a tab strip.
    /// </summary>
    public class RadPageView : RadControl
    {
        private readonly RadPageViewPageCollection pages;
        private readonly RadPageViewStripElement viewElement = new RadPageViewStripElement();
        private readonly ToolStrip strip = new ToolStrip();
        private readonly ContentPanel content = new ContentPanel();
        private RadPageViewPage selectedPage;
        private bool updatingStrip;
        private Font selectedFont;

        public RadPageView()
        {
            pages = new RadPageViewPageCollection(this);
            content.Element = viewElement.ContentArea;
            RootElement.Children.Add(viewElement);
            strip.GripStyle = ToolStripGripStyle.Hidden;
            strip.RenderMode = ToolStripRenderMode.System;
            strip.CanOverflow = true;
            strip.Dock = DockStyle.Top;
            content.Dock = DockStyle.Fill;
            Controls.Add(content);
            Controls.Add(strip);
            ApplyElement();
        }

        public RadPageViewPageCollection Pages
        {
            get { return pages; }
        }

        public RadPageViewStripElement ViewElement
        {
            get { return viewElement; }
        }

        public RadPageViewPage SelectedPage
        {
            get { return selectedPage; }
            set { Select(value); }
        }

        public event EventHandler<RadPageViewCancelEventArgs> SelectedPageChanging;

        public event EventHandler SelectedPageChanged;

        public event EventHandler NewPageRequested;

        private bool Select(RadPageViewPage page)
        {
            if (page == selectedPage || (page != null && !pages.Contains(page)))
            {
                return page == selectedPage;
            }
            if (SelectedPageChanging != null)
            {
                RadPageViewCancelEventArgs e = new RadPageViewCancelEventArgs();
                SelectedPageChanging(this, e);
                if (e.Cancel)
                {
                    UpdateStrip();
                    return false;
                }
            }
            Show(page);
            if (SelectedPageChanged != null)
            {
                SelectedPageChanged(this, EventArgs.Empty);
            }
            return true;
        }

        private void Show(RadPageViewPage page)
        {
            RadPageViewPage old = selectedPage;
            selectedPage = page;
            if (page != null)
            {
                page.Visible = true;
                page.BringToFront();
            }
            if (old != null && old != page)
            {
                old.Visible = false;
            }
            UpdateStrip();
        }

        internal void PageAdded(RadPageViewPage page)
        {
            if (page.Owner != null && page.Owner != this)
            {
                page.Owner.Pages.Remove(page);
            }
            page.Owner = this;
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            content.Controls.Add(page);
            if (selectedPage == null)
            {
                Show(page);
                if (SelectedPageChanged != null)
                {
                    SelectedPageChanged(this, EventArgs.Empty);
                }
            }
            else
            {
                UpdateStrip();
            }
        }

        internal void PageRemoved(RadPageViewPage page, int index)
        {
            if (page.Owner == this)
            {
                page.Owner = null;
            }
            content.Controls.Remove(page);
            page.Visible = true;
            if (page == selectedPage)
            {
                // The neighbour that took the removed page's place is shown next.
                selectedPage = null;
                RadPageViewPage next = pages.Count == 0 ? null : pages[Math.Min(index, pages.Count - 1)];
                Show(next);
                if (SelectedPageChanged != null)
                {
                    SelectedPageChanged(this, EventArgs.Empty);
                }
            }
            else
            {
                UpdateStrip();
            }
        }

        private Font SelectedFont
        {
            get
            {
                if (selectedFont == null || selectedFont.Size != Font.Size || selectedFont.FontFamily.Name != Font.FontFamily.Name)
                {
                    selectedFont = new Font(Font, FontStyle.Bold);
                }
                return selectedFont;
            }
        }

        /// <summary>
        /// Rebuilds the tab buttons from the pages.
        /// </summary>
        internal void UpdateStrip()
        {
            if (updatingStrip)
            {
                return;
            }
            updatingStrip = true;
            strip.SuspendLayout();
            strip.Items.Clear();
            foreach (RadPageViewPage page in pages)
            {
                RadPageViewPage target = page;
                ToolStripButton tab = new ToolStripButton(page.Text);
                tab.Checked = page == selectedPage;
                tab.Font = page == selectedPage ? SelectedFont : Font;
                tab.Click += (s, e) => Select(target);
                strip.Items.Add(tab);
                if (viewElement.ShowItemCloseButton)
                {
                    ToolStripButton close = new ToolStripButton("\u00D7");
                    close.ToolTipText = "Close";
                    close.Margin = new Padding(0, 1, 6, 2);
                    close.Click += (s, e) => pages.Remove(target);
                    strip.Items.Add(close);
                }
            }
            // Only End adds a new-page button; with Front this stub shows none, while Telerik puts
            // that button before the first tab.
            if (viewElement.NewItemVisibility == StripViewNewItemVisibility.End)
            {
                ToolStripButton add = new ToolStripButton("+");
                add.ToolTipText = "New page";
                add.Click += (s, e) =>
                {
                    if (NewPageRequested != null)
                    {
                        NewPageRequested(this, EventArgs.Empty);
                    }
                };
                strip.Items.Add(add);
            }
            strip.ResumeLayout();
            updatingStrip = false;
        }

        internal override void ElementChanged()
        {
            ApplyElement();
            base.ElementChanged();
        }

        private void ApplyElement()
        {
            // Left and Right alignment also dock the strip to the top here, while Telerik lays the
            // strip along the left or right edge of the view for those values.
            strip.Dock = viewElement.StripAlignment == StripViewAlignment.Bottom ? DockStyle.Bottom : DockStyle.Top;
            strip.Visible = viewElement.ItemContainer.Visibility == ElementVisibility.Visible;
            // A see-through colour stays off the strip: Mono paints a transparent ToolStrip black.
            if (viewElement.BackColor.A == 255)
            {
                strip.BackColor = viewElement.BackColor;
            }
            content.ApplyElement();
            if (Padding != viewElement.Padding)
            {
                Padding = viewElement.Padding;
            }
            UpdateStrip();
        }

        /// <summary>
        /// The panel that holds the pages and paints the content area's border.
        /// </summary>
        private class ContentPanel : Panel
        {
            public LightVisualElement Element;

            public ContentPanel()
            {
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            }

            public void ApplyElement()
            {
                int border = Element.DrawBorder ? (int)Math.Ceiling(Element.BorderWidth) : 0;
                Padding wanted = new Padding(Element.Padding.Left + border, Element.Padding.Top + border,
                    Element.Padding.Right + border, Element.Padding.Bottom + border);
                if (Padding != wanted)
                {
                    Padding = wanted;
                }
                if (!Element.BackColor.IsEmpty && BackColor != Element.BackColor)
                {
                    BackColor = Element.BackColor;
                }
                Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                BorderPainter.Paint(e.Graphics, ClientRectangle, Element);
            }
        }
    }
}
