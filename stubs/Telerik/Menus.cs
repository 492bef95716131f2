// Stand-in for Telerik UI for WinForms, written from the project's callers: menu items, the menu
// bar, the context menu and the split button. Each RadMenuItem keeps a
// System.Windows.Forms.ToolStripMenuItem in step with it; menus show those in a MenuStrip or a
// ContextMenuStrip.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls
{
    /// <summary>
    /// The items of a menu, menu item or split button; the owner rebuilds its strip on change.
    /// </summary>
    public class RadItemOwnerCollection : Collection<UI.RadItem>
    {
        private readonly Action changed;

        internal RadItemOwnerCollection(Action changed)
        {
            this.changed = changed;
        }

        public UI.RadItem this[string name]
        {
            get { return this.FirstOrDefault(i => i.Name == name); }
        }

        /// <summary>
        /// Entries that are not Telerik.WinControls.UI.RadItem are skipped without error, unlike
        /// Telerik, which adds every RadItem given; the rest go straight into the inner list,
        /// bypassing InsertItem, so the owner's strip is rebuilt once for the whole batch.
        /// </summary>
        public void AddRange(params RadItem[] items)
        {
            foreach (RadItem item in items)
            {
                UI.RadItem uiItem = item as UI.RadItem;
                if (uiItem != null)
                {
                    Items.Add(uiItem);
                }
            }
            changed();
        }

        protected override void InsertItem(int index, UI.RadItem item)
        {
            base.InsertItem(index, item);
            changed();
        }

        protected override void SetItem(int index, UI.RadItem item)
        {
            base.SetItem(index, item);
            changed();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            changed();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            changed();
        }

        /// <summary>
        /// Puts the strip items of the menu items into the given strip collection.
        /// </summary>
        internal void Fill(ToolStripItemCollection target)
        {
            target.Clear();
            foreach (UI.RadItem item in this)
            {
                // Only RadMenuItem entries reach the strip; any other item stays in the collection
                // but is never shown, whereas Telerik menus display every item they hold.
                UI.RadMenuItem menuItem = item as UI.RadMenuItem;
                if (menuItem != null)
                {
                    target.Add(menuItem.StripItem);
                }
            }
        }
    }
}

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// An item of a menu or split button. The callers name it both as Telerik.WinControls.RadItem
    /// and, with only Telerik.WinControls.UI imported, unqualified.
    /// </summary>
    public class RadItem : Telerik.WinControls.RadItem
    {
    }

    /// <summary>
    /// A menu entry; its strip item shows its text, check mark, enabled state and visibility.
    /// </summary>
    public class RadMenuItem : RadItem
    {
        private readonly ToolStripMenuItem stripItem = new ToolStripMenuItem();
        private readonly RadItemOwnerCollection items;
        private bool syncing;

        public RadMenuItem()
        {
            items = new RadItemOwnerCollection(() => items.Fill(stripItem.DropDownItems));
            stripItem.Click += (s, e) =>
            {
                if (!syncing)
                {
                    RaiseClick(e);
                }
            };
        }

        public RadMenuItem(string text) : this()
        {
            Text = text;
        }

        public RadItemOwnerCollection Items
        {
            get { return items; }
        }

        public bool CheckOnClick
        {
            get { return stripItem.CheckOnClick; }
            set { stripItem.CheckOnClick = value; }
        }

        public bool IsChecked
        {
            get { return stripItem.Checked; }
            set { stripItem.Checked = value; }
        }

        public string AccessibleName
        {
            get { return stripItem.AccessibleName; }
            set { stripItem.AccessibleName = value; }
        }

        public string AccessibleDescription
        {
            get { return stripItem.AccessibleDescription; }
            set { stripItem.AccessibleDescription = value; }
        }

        internal ToolStripMenuItem StripItem
        {
            get { return stripItem; }
        }

        internal override void RaiseClick(EventArgs e)
        {
            if (!Enabled)
            {
                return;
            }
            base.RaiseClick(e);
        }

        /// <summary>
        /// Clicking through code also toggles a CheckOnClick item.
        /// </summary>
        internal override void OnPerformClick()
        {
            if (!Enabled)
            {
                return;
            }
            if (CheckOnClick)
            {
                IsChecked = !IsChecked;
            }
            RaiseClick(EventArgs.Empty);
        }

        internal override void OnChanged()
        {
            syncing = true;
            stripItem.Text = Text;
            stripItem.Enabled = Enabled;
            stripItem.Visible = Visibility == ElementVisibility.Visible;
            stripItem.Font = HasFont ? Font : stripItem.Font;
            if (!ForeColor.IsEmpty)
            {
                stripItem.ForeColor = ForeColor;
            }
            syncing = false;
        }
    }

    /// <summary>
    /// A menu bar over a MenuStrip.
    /// </summary>
    public class RadMenu : RadControl
    {
        private readonly MenuStrip strip = new MenuStrip();
        private readonly RadItemOwnerCollection items;

        public RadMenu()
        {
            RootElement.Children.Add(new LightVisualElement());
            items = new RadItemOwnerCollection(() => items.Fill(strip.Items));
            Host(strip);
            Height = strip.PreferredSize.Height;
        }

        public RadItemOwnerCollection Items
        {
            get { return items; }
        }
    }

    /// <summary>
    /// A pop-up menu over a ContextMenuStrip.
    /// </summary>
    public class RadContextMenu : Component
    {
        private readonly ContextMenuStrip strip = new ContextMenuStrip();
        private readonly RadItemOwnerCollection items;

        public RadContextMenu()
        {
            items = new RadItemOwnerCollection(() => items.Fill(strip.Items));
            strip.Opening += (s, e) =>
            {
                if (DropDownOpening != null)
                {
                    DropDownOpening(this, e);
                }
            };
        }

        public RadItemOwnerCollection Items
        {
            get { return items; }
        }

        public event CancelEventHandler DropDownOpening;

        public void Show(Control control, Point location)
        {
            strip.Show(control, location);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                strip.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The action part of a split button.
    /// </summary>
    public class ActionButtonElement : LightVisualElement
    {
        private readonly FillPrimitive fill = new FillPrimitive();
        private readonly BorderPrimitive border = new BorderPrimitive();

        internal ActionButtonElement()
        {
            Children.Add(fill);
            Children.Add(border);
        }

        public FillPrimitive ButtonFillElement
        {
            get { return fill; }
        }

        public BorderPrimitive BorderElement
        {
            get { return border; }
        }
    }

    /// <summary>
    /// The arrow part of a split button.
    /// </summary>
    public class RadArrowButtonElement : LightVisualElement
    {
        private readonly FillPrimitive fill = new FillPrimitive();
        private readonly BorderPrimitive border = new BorderPrimitive();

        internal RadArrowButtonElement()
        {
            Children.Add(fill);
            Children.Add(border);
        }

        public FillPrimitive Fill
        {
            get { return fill; }
        }

        public BorderPrimitive Border
        {
            get { return border; }
        }
    }

    /// <summary>
    /// The element of a split button: its action and arrow parts and its items.
    /// </summary>
    public class RadSplitButtonElement : LightVisualElement
    {
        private readonly ActionButtonElement actionButton = new ActionButtonElement();
        private readonly RadArrowButtonElement arrowButton = new RadArrowButtonElement();
        private readonly FillPrimitive separator = new FillPrimitive();
        private readonly BorderPrimitive border = new BorderPrimitive();
        private DropDownButtonArrowPosition arrowPosition = DropDownButtonArrowPosition.Right;

        internal RadSplitButtonElement(RadItemOwnerCollection items)
        {
            Items = items;
            Children.Add(actionButton);
            Children.Add(separator);
            Children.Add(arrowButton);
            Children.Add(border);
        }

        public RadItemOwnerCollection Items { get; private set; }

        public ActionButtonElement ActionButton
        {
            get { return actionButton; }
        }

        public RadArrowButtonElement ArrowButton
        {
            get { return arrowButton; }
        }

        public FillPrimitive ButtonSeparator
        {
            get { return separator; }
        }

        public BorderPrimitive BorderElement
        {
            get { return border; }
        }

        public DropDownButtonArrowPosition ArrowPosition
        {
            get { return arrowPosition; }
            set
            {
                arrowPosition = value;
                Invalidate();
            }
        }

        public event CancelEventHandler DropDownOpening;

        internal bool RaiseDropDownOpening()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (DropDownOpening != null)
            {
                DropDownOpening(this, e);
            }
            return !e.Cancel;
        }
    }

    /// <summary>
    /// A button with an action part that clicks DefaultItem and an arrow part that opens the
    /// item menu.
    /// </summary>
    public class RadSplitButton : RadControl
    {
        private const int ArrowWidth = 14;
        private readonly RadItemOwnerCollection items;
        private readonly RadSplitButtonElement element;
        private readonly ContextMenuStrip menu = new ContextMenuStrip();
        private RadItem defaultItem;

        public RadSplitButton()
        {
            items = new RadItemOwnerCollection(() => items.Fill(menu.Items));
            element = new RadSplitButtonElement(items);
            RootElement.Children.Add(element);
            element.ActionButton.ForeColor = SystemColors.ControlText;
            BackColor = Color.White;
            Size = new Size(110, 24);
        }

        public RadSplitButtonElement DropDownButtonElement
        {
            get { return element; }
        }

        public RadItemOwnerCollection Items
        {
            get { return items; }
        }

        public RadItem DefaultItem
        {
            get { return defaultItem; }
            set
            {
                defaultItem = value;
                Invalidate();
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                AdjustSize();
                Invalidate();
            }
        }

        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set
            {
                base.AutoSize = value;
                AdjustSize();
            }
        }

        private Font ActionFont
        {
            get { return element.ActionButton.HasFont ? element.ActionButton.Font : Font; }
        }

        private void AdjustSize()
        {
            if (AutoSize)
            {
                Size text = TextRenderer.MeasureText(Text ?? "", ActionFont);
                Size = new Size(text.Width + ArrowWidth + 8 + element.ActionButton.Padding.Horizontal,
                    Math.Max(text.Height + 4, Height));
            }
        }

        private Rectangle ArrowBounds
        {
            get
            {
                return element.ArrowPosition == DropDownButtonArrowPosition.Left
                    ? new Rectangle(0, 0, ArrowWidth, Height)
                    : new Rectangle(Width - ArrowWidth, 0, ArrowWidth, Height);
            }
        }

        private Rectangle ActionBounds
        {
            get
            {
                return element.ArrowPosition == DropDownButtonArrowPosition.Left
                    ? new Rectangle(ArrowWidth, 0, Width - ArrowWidth, Height)
                    : new Rectangle(0, 0, Width - ArrowWidth, Height);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle action = ActionBounds;
            Rectangle arrow = ArrowBounds;
            element.ActionButton.ButtonFillElement.PaintFill(e.Graphics, action);
            element.ArrowButton.Fill.PaintFill(e.Graphics, arrow);
            Padding p = element.ActionButton.Padding;
            Rectangle textBounds = new Rectangle(action.X + p.Left, action.Y + p.Top, Math.Max(0, action.Width - p.Horizontal), Math.Max(0, action.Height - p.Vertical));
            Color color = element.ActionButton.ForeColor.IsEmpty ? ForeColor : element.ActionButton.ForeColor;
            TextRenderer.DrawText(e.Graphics, Text, ActionFont, textBounds, color,
                ElementPainter.TextFlags(element.TextAlignment, false));
            Color arrowColor = Enabled ? SystemColors.ControlText : SystemColors.GrayText;
            int cx = arrow.X + arrow.Width / 2;
            int cy = arrow.Y + arrow.Height / 2;
            using (SolidBrush brush = new SolidBrush(arrowColor))
            {
                e.Graphics.FillPolygon(brush, new[] { new Point(cx - 3, cy - 1), new Point(cx + 4, cy - 1), new Point(cx, cy + 3) });
            }
            element.ArrowButton.Border.PaintBorder(e.Graphics, arrow);
            element.ActionButton.BorderElement.PaintBorder(e.Graphics, action);
            element.BorderElement.PaintBorder(e.Graphics, ClientRectangle);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (ActionBounds.Contains(e.Location))
            {
                element.ActionButton.RaiseMouseDown(e);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (ArrowBounds.Contains(e.Location) || defaultItem == null)
            {
                if (element.RaiseDropDownOpening() && menu.Items.Count > 0)
                {
                    menu.Show(this, new Point(0, Height));
                }
            }
            else
            {
                defaultItem.PerformClick();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                menu.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
