// Stand-in for Telerik UI for WinForms, written from the project's callers: the list view. Its
// ListViewDataItems are the model; the visible ones are drawn by an owner-drawn
// System.Windows.Forms.ListBox with multi-line text, image and check box, and the list takes
// tree nodes dragged onto its items through the tree's drag service.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// Groups carry nothing in this stub and items are never drawn under group headers, whereas
    /// Telerik's ListViewDataItemGroup has its own text and items and the real list view can show
    /// items grouped under it.
    /// </summary>
    public class ListViewDataItemGroup
    {
    }

    /// <summary>
    /// An item of a RadListView.
    /// </summary>
    public class ListViewDataItem
    {
        internal ListViewDataItemCollection owner;
        private string text = "";
        private Image image;
        private bool visible = true;
        private ToggleState checkState = ToggleState.Off;

        public ListViewDataItem()
        {
        }

        public ListViewDataItem(object value)
        {
            Value = value;
            text = value != null ? value.ToString() : "";
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                Changed(false);
            }
        }

        public object Value { get; set; }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                Changed(false);
            }
        }

        public ContentAlignment ImageAlignment { get; set; }

        public TextImageRelation TextImageRelation { get; set; }

        public ListViewDataItemGroup Group { get; set; }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    Changed(true);
                }
            }
        }

        public ToggleState CheckState
        {
            get { return checkState; }
            set
            {
                if (checkState == value)
                {
                    return;
                }
                RadListView list = ListView;
                if (list != null && !list.OnItemCheckedChanging(this))
                {
                    return;
                }
                checkState = value;
                Changed(false);
                if (list != null)
                {
                    list.OnItemCheckedChanged(this);
                }
            }
        }

        internal RadListView ListView
        {
            get { return owner != null ? owner.List : null; }
        }

        public override string ToString()
        {
            return text;
        }

        private void Changed(bool layout)
        {
            RadListView list = ListView;
            if (list != null)
            {
                list.ItemChanged(this, layout);
            }
        }
    }

    public class ListViewDataItemCollection : Collection<ListViewDataItem>
    {
        internal ListViewDataItemCollection(RadListView list)
        {
            List = list;
        }

        internal RadListView List { get; private set; }

        protected override void InsertItem(int index, ListViewDataItem item)
        {
            if (item.owner != null && item.owner != this)
            {
                item.owner.Remove(item);
            }
            base.InsertItem(index, item);
            item.owner = this;
            List.ItemsChanged();
        }

        protected override void SetItem(int index, ListViewDataItem item)
        {
            this[index].owner = null;
            base.SetItem(index, item);
            item.owner = this;
            List.ItemsChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].owner = null;
            base.RemoveItem(index);
            List.ItemsChanged();
        }

        protected override void ClearItems()
        {
            foreach (ListViewDataItem item in this)
            {
                item.owner = null;
            }
            base.ClearItems();
            List.ItemsChanged();
        }
    }

    /// <summary>
    /// The element that stands for one list item in formatting, tool-tip and drop events.
    /// </summary>
    public class SimpleListViewVisualItem : LightVisualElement
    {
        public ListViewDataItem Data { get; internal set; }

        protected virtual void SynchronizeProperties()
        {
            if (Data != null)
            {
                Text = Data.Text;
                Image = Data.Image;
            }
        }

        internal void Synchronize(ListViewDataItem data)
        {
            Data = data;
            SynchronizeProperties();
        }
    }

    public class ListViewItemEventArgs : EventArgs
    {
        /// <summary>
        /// The item passed in is dropped, so handlers get no Item from these arguments, unlike
        /// Telerik, whose ListViewItemEventArgs exposes the item the event is about.
        /// </summary>
        internal ListViewItemEventArgs(ListViewDataItem item)
        {
        }
    }

    public class ListViewItemCancelEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The item is dropped here as well, so an ItemCheckedChanging handler cannot see which
        /// item is changing, unlike Telerik's ListViewItemCancelEventArgs, which exposes it.
        /// </summary>
        internal ListViewItemCancelEventArgs(ListViewDataItem item)
        {
        }
    }

    public class ListViewVisualItemEventArgs : EventArgs
    {
        internal ListViewVisualItemEventArgs(SimpleListViewVisualItem visualItem)
        {
            VisualItem = visualItem;
        }

        public SimpleListViewVisualItem VisualItem { get; private set; }
    }

    /// <summary>
    /// The element of a list view: its border settings and AllowDrop.
    /// </summary>
    public class RadListViewElement : LightVisualElement
    {
        private bool allowDrop;

        internal RadListViewElement()
        {
            DrawBorder = true;
        }

        public bool AllowDrop
        {
            get { return allowDrop; }
            set
            {
                allowDrop = value;
                Invalidate();
            }
        }
    }

    /// <summary>
    /// A list of items drawn one per row, each row ItemSize high.
    /// </summary>
    public class RadListView : RadControl
    {
        private readonly ItemBox box = new ItemBox();
        private readonly ListViewDataItemCollection items;
        private readonly RadListViewElement listViewElement = new RadListViewElement();
        private readonly SimpleListViewVisualItem visualItem = new SimpleListViewVisualItem();
        private readonly ToolTip toolTip = new ToolTip();
        private ListViewDataItem toolTipItem;
        private ListViewDataItem currentItem;
        private Size itemSize = new Size(200, 20);
        private bool showCheckBoxes;
        private int updateCount;
        private bool syncing;

        public RadListView()
        {
            items = new ListViewDataItemCollection(this);
            RootElement.Children.Add(listViewElement);
            BackColor = Color.White;
            box.BorderStyle = BorderStyle.None;
            box.IntegralHeight = false;
            box.DrawMode = DrawMode.OwnerDrawFixed;
            box.ItemHeight = itemSize.Height;
            box.DrawItem += Box_DrawItem;
            box.SelectedIndexChanged += Box_SelectedIndexChanged;
            box.MouseDown += Box_MouseDown;
            box.MouseDoubleClick += Box_MouseDoubleClick;
            box.MouseMove += Box_MouseMove;
            box.KeyDown += Box_KeyDown;
            box.DragOver += Box_DragOver;
            box.DragDrop += Box_DragDrop;
            Host(box);
            UpdateBorder();
        }

        public ListViewDataItemCollection Items
        {
            get { return items; }
        }

        public RadListViewElement ListViewElement
        {
            get { return listViewElement; }
        }

        public ListViewDataItem SelectedItem
        {
            get { return box.SelectedItem as ListViewDataItem; }
            set
            {
                if (value == null)
                {
                    box.ClearSelected();
                }
                else
                {
                    box.SelectedItem = value;
                }
            }
        }

        public ReadOnlyCollection<ListViewDataItem> SelectedItems
        {
            get { return box.SelectedItems.Cast<ListViewDataItem>().ToList().AsReadOnly(); }
        }

        public bool MultiSelect
        {
            get { return box.SelectionMode == SelectionMode.MultiExtended; }
            set { box.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; }
        }

        public bool ShowCheckBoxes
        {
            get { return showCheckBoxes; }
            set
            {
                showCheckBoxes = value;
                box.Invalidate();
            }
        }

        public Size ItemSize
        {
            get { return itemSize; }
            set
            {
                itemSize = value;
                // Row height is clamped to 1..255 because ItemHeight of a WinForms ListBox throws
                // above 255; for example, a height of 300 draws 255-pixel rows here, while
                // Telerik's list view takes the height as given.
                box.ItemHeight = Math.Max(1, Math.Min(255, value.Height));
                box.Invalidate();
            }
        }

        /// <summary>
        /// Spacing is stored but never read, so rows are drawn back to back, unlike Telerik, which
        /// leaves this space between items.
        /// </summary>
        public int ItemSpacing { get; set; }

        /// <summary>
        /// This stub has no in-place editor, so AllowEdit changes nothing, whereas Telerik lets the
        /// user edit an item's text when it is true.
        /// </summary>
        public bool AllowEdit { get; set; }

        public bool AllowRemove { get; set; }

        /// <summary>
        /// Stored only: items here cannot be dragged out of the list or reordered, which Telerik
        /// allows when this is set.
        /// </summary>
        public bool AllowDragDrop { get; set; }

        public override bool AllowDrop
        {
            get { return base.AllowDrop; }
            set
            {
                base.AllowDrop = value;
                box.AllowDrop = value;
            }
        }

        public event EventHandler SelectedItemChanged;

        public event EventHandler SelectedIndexChanged;

        public event EventHandler<ListViewItemEventArgs> ItemMouseDoubleClick;

        public event EventHandler<ListViewItemCancelEventArgs> ItemCheckedChanging;

        public event EventHandler<ListViewItemEventArgs> ItemCheckedChanged;

        public event EventHandler<ListViewVisualItemEventArgs> VisualItemFormatting;

        public event ToolTipTextNeededEventHandler ToolTipTextNeeded;

        public void BeginUpdate()
        {
            updateCount++;
            box.BeginUpdate();
        }

        public void EndUpdate()
        {
            if (updateCount == 0)
            {
                return;
            }
            updateCount--;
            if (updateCount == 0)
            {
                ItemsChanged();
            }
            box.EndUpdate();
        }

        public override void Refresh()
        {
            box.Invalidate();
            base.Refresh();
        }

        /// <summary>
        /// Shows the visible items, keeping the selection of those still shown.
        /// </summary>
        internal void ItemsChanged()
        {
            if (updateCount > 0)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action(ItemsChanged));
                return;
            }
            List<object> selected = box.SelectedItems.Cast<object>().ToList();
            syncing = true;
            box.BeginUpdate();
            box.Items.Clear();
            box.Items.AddRange(items.Where(i => i.Visible).Cast<object>().ToArray());
            foreach (object item in selected)
            {
                int index = box.Items.IndexOf(item);
                if (index >= 0)
                {
                    box.SetSelected(index, true);
                }
            }
            box.EndUpdate();
            syncing = false;
            Box_SelectedIndexChanged(box, EventArgs.Empty);
        }

        internal void ItemChanged(ListViewDataItem item, bool layout)
        {
            if (layout)
            {
                ItemsChanged();
            }
            else
            {
                box.Invalidate();
            }
        }

        internal bool OnItemCheckedChanging(ListViewDataItem item)
        {
            if (ItemCheckedChanging == null)
            {
                return true;
            }
            ListViewItemCancelEventArgs e = new ListViewItemCancelEventArgs(item);
            ItemCheckedChanging(this, e);
            return !e.Cancel;
        }

        internal void OnItemCheckedChanged(ListViewDataItem item)
        {
            if (ItemCheckedChanged != null)
            {
                ItemCheckedChanged(this, new ListViewItemEventArgs(item));
            }
        }

        private SimpleListViewVisualItem Format(ListViewDataItem item)
        {
            visualItem.Synchronize(item);
            visualItem.ToolTipText = null;
            if (VisualItemFormatting != null)
            {
                VisualItemFormatting(this, new ListViewVisualItemEventArgs(visualItem));
            }
            return visualItem;
        }

        private void Box_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= box.Items.Count)
            {
                return;
            }
            ListViewDataItem item = (ListViewDataItem)box.Items[e.Index];
            SimpleListViewVisualItem visual = Format(item);
            bool selected = (e.State & DrawItemState.Selected) != 0;
            Rectangle r = Rectangle.Inflate(e.Bounds, -2, 0);
            if (showCheckBoxes)
            {
                Rectangle check = new Rectangle(r.X, r.Y + (r.Height - 13) / 2, 13, 13);
                ControlPaint.DrawCheckBox(e.Graphics, check, item.CheckState == ToggleState.On ? ButtonState.Checked
                    : item.CheckState == ToggleState.Indeterminate ? ButtonState.Checked | ButtonState.Inactive : ButtonState.Normal);
                r = new Rectangle(check.Right + 4, r.Y, Math.Max(0, r.Right - check.Right - 4), r.Height);
            }
            Image image = visual.Image;
            if (image != null)
            {
                int h = Math.Min(image.Height, r.Height);
                int w = image.Height > 0 ? image.Width * h / image.Height : 0;
                // Only MiddleRight alignment or TextBeforeImage put the image at the right end of
                // the row; every other ImageAlignment and TextImageRelation is drawn as
                // image-then-text at the left, unlike Telerik, which lays the image out by each
                // value.
                bool right = item.TextImageRelation == TextImageRelation.TextBeforeImage || item.ImageAlignment == ContentAlignment.MiddleRight;
                Rectangle ir = new Rectangle(right ? r.Right - w : r.X, r.Y + (r.Height - h) / 2, w, h);
                e.Graphics.DrawImage(image, ir);
                r = right ? new Rectangle(r.X, r.Y, Math.Max(0, r.Width - w - 4), r.Height)
                    : new Rectangle(ir.Right + 4, r.Y, Math.Max(0, r.Right - ir.Right - 4), r.Height);
            }
            Color color = selected ? SystemColors.HighlightText : (visual.ForeColor.IsEmpty ? ForeColor : visual.ForeColor);
            if (!string.IsNullOrEmpty(visual.Text))
            {
                TextRenderer.DrawText(e.Graphics, visual.Text, visual.Font, r, color,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
            else
            {
                ElementPainter.Paint(visual, e.Graphics, r, color);
            }
            e.DrawFocusRectangle();
        }

        private void Box_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (syncing)
            {
                return;
            }
            ListViewDataItem item = SelectedItem;
            if (item == currentItem)
            {
                return;
            }
            currentItem = item;
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, EventArgs.Empty);
            }
        }

        private ListViewDataItem ItemAt(Point p)
        {
            int index = box.IndexFromPoint(p);
            return index >= 0 && index < box.Items.Count && box.GetItemRectangle(index).Contains(p) ? (ListViewDataItem)box.Items[index] : null;
        }

        private void Box_MouseDown(object sender, MouseEventArgs e)
        {
            ListViewDataItem item = ItemAt(e.Location);
            if (item != null && showCheckBoxes && e.Button == MouseButtons.Left)
            {
                Rectangle bounds = box.GetItemRectangle(box.Items.IndexOf(item));
                if (e.X >= bounds.X && e.X < bounds.X + 17)
                {
                    item.CheckState = item.CheckState == ToggleState.On ? ToggleState.Off : ToggleState.On;
                }
            }
        }

        private void Box_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ListViewDataItem item = ItemAt(e.Location);
            if (item != null && ItemMouseDoubleClick != null)
            {
                ItemMouseDoubleClick(this, new ListViewItemEventArgs(item));
            }
        }

        private void Box_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && showCheckBoxes && SelectedItem != null)
            {
                SelectedItem.CheckState = SelectedItem.CheckState == ToggleState.On ? ToggleState.Off : ToggleState.On;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Delete && AllowRemove && SelectedItem != null)
            {
                items.Remove(SelectedItem);
                e.Handled = true;
            }
        }

        private void Box_MouseMove(object sender, MouseEventArgs e)
        {
            ListViewDataItem item = ItemAt(e.Location);
            if (item == toolTipItem)
            {
                return;
            }
            toolTipItem = item;
            string text = null;
            if (item != null)
            {
                SimpleListViewVisualItem visual = Format(item);
                ToolTipTextNeededEventArgs args = new ToolTipTextNeededEventArgs(toolTip, visual.ToolTipText);
                if (ToolTipTextNeeded != null)
                {
                    ToolTipTextNeeded(visual, args);
                }
                text = args.ToolTipText;
            }
            toolTip.SetToolTip(box, string.IsNullOrEmpty(text) ? null : text);
        }

        private SimpleListViewVisualItem DropTarget(DragEventArgs e)
        {
            ListViewDataItem item = ItemAt(box.PointToClient(new Point(e.X, e.Y)));
            if (item == null)
            {
                return null;
            }
            SimpleListViewVisualItem target = new SimpleListViewVisualItem();
            target.Synchronize(item);
            return target;
        }

        private void Box_DragOver(object sender, DragEventArgs e)
        {
            TreeNodeDragData drag = RadTreeView.GetDragData(e.Data);
            if (drag == null || !listViewElement.AllowDrop)
            {
                return;
            }
            SimpleListViewVisualItem target = DropTarget(e);
            bool canDrop = target != null && drag.Source.TreeViewElement.DragDropService.RaisePreviewDragOver(target);
            e.Effect = canDrop ? DragDropEffects.Move : DragDropEffects.None;
        }

        private void Box_DragDrop(object sender, DragEventArgs e)
        {
            TreeNodeDragData drag = RadTreeView.GetDragData(e.Data);
            if (drag == null || !listViewElement.AllowDrop)
            {
                return;
            }
            SimpleListViewVisualItem target = DropTarget(e);
            if (target != null)
            {
                drag.Source.TreeViewElement.DragDropService.RaisePreviewDragDrop(target, drag.Source.CreateDragInstance(drag.Node));
                box.Invalidate();
            }
        }

        internal override void ElementChanged()
        {
            UpdateBorder();
            base.ElementChanged();
        }

        private void UpdateBorder()
        {
            Padding p = BorderPainter.Thickness(listViewElement);
            Padding wanted = new Padding(p.Left + listViewElement.Padding.Left, p.Top + listViewElement.Padding.Top,
                p.Right + listViewElement.Padding.Right, p.Bottom + listViewElement.Padding.Bottom);
            if (Padding != wanted)
            {
                Padding = wanted;
            }
            if (!listViewElement.BackColor.IsEmpty)
            {
                box.BackColor = listViewElement.BackColor;
            }
            if (box.AllowDrop != (listViewElement.AllowDrop || AllowDrop))
            {
                box.AllowDrop = listViewElement.AllowDrop || AllowDrop;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            BorderPainter.Paint(e.Graphics, ClientRectangle, listViewElement);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The owner-drawn list box that shows the items.
        /// </summary>
        private class ItemBox : ListBox
        {
            public ItemBox()
            {
                DoubleBuffered = true;
            }
        }
    }
}
