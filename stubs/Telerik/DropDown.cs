// Stand-in for Telerik UI for WinForms, written from the project's callers: the list items, the
// drop-down list over a System.Windows.Forms.ComboBox and the list control over a ListBox, with
// cancelable index changes and formatting of the shown item text.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI.Data;

namespace Telerik.WinControls.UI
{
    // The callers name these delegates both as Telerik.WinControls.UI.Data.* and, with only
    // Telerik.WinControls.UI imported, unqualified; the controls' events use the Data ones.
    public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);

    public delegate void PositionChangingEventHandler(object sender, PositionChangingCancelEventArgs e);

    /// <summary>
    /// An entry of a drop-down list, list control or auto-complete list. An item belongs to one
    /// list; adding it to another takes it out of the first.
    /// </summary>
    public class RadListDataItem
    {
        internal RadListDataItemCollection owner;
        private string text = "";
        private bool enabled = true;
        private Font font;

        public RadListDataItem()
        {
        }

        public RadListDataItem(string text)
        {
            this.text = text ?? "";
        }

        public RadListDataItem(string text, object value) : this(text)
        {
            Value = value;
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                Changed();
            }
        }

        public object Value { get; set; }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                Changed();
            }
        }

        public bool Selected
        {
            get { return owner != null && owner.Host != null && owner.Host.IsItemSelected(this); }
            set
            {
                if (owner != null && owner.Host != null)
                {
                    owner.Host.SetItemSelected(this, value);
                }
            }
        }

        /// <summary>
        /// Nothing reads this value, and the drop-down list draws each item on a single line cut
        /// off with an ellipsis, so unlike Telerik, where it makes long item text wrap, setting it
        /// wraps nothing here.
        /// </summary>
        public bool TextWrap { get; set; }

        public Font Font
        {
            get { return font ?? (owner != null && owner.Host != null ? owner.Host.ItemFont : Control.DefaultFont); }
            set { font = value; }
        }

        public override string ToString()
        {
            return text;
        }

        private void Changed()
        {
            if (owner != null && owner.Host != null)
            {
                owner.Host.ItemChanged(this);
            }
        }
    }

    /// <summary>
    /// What a list control does when its items change.
    /// </summary>
    internal interface IListItemHost
    {
        void ItemsChanged();

        void ItemChanged(RadListDataItem item);

        bool IsItemSelected(RadListDataItem item);

        void SetItemSelected(RadListDataItem item, bool selected);

        Font ItemFont { get; }
    }

    public class RadListDataItemCollection : Collection<RadListDataItem>
    {
        internal RadListDataItemCollection(IListItemHost host)
        {
            Host = host;
        }

        internal IListItemHost Host { get; private set; }

        public RadListDataItem Add(string text)
        {
            RadListDataItem item = new RadListDataItem(text, text);
            Add(item);
            return item;
        }

        public void AddRange(IEnumerable<RadListDataItem> items)
        {
            foreach (RadListDataItem item in items.ToList())
            {
                if (item.owner != this)
                {
                    Items.Add(Take(item));
                }
            }
            Changed();
        }

        public void AddRange(IEnumerable<string> texts)
        {
            if (texts == null)
            {
                return;
            }
            foreach (string text in texts)
            {
                Items.Add(Take(new RadListDataItem(text, text)));
            }
            Changed();
        }

        public bool Contains(string text)
        {
            return this.Any(i => i.Text == text);
        }

        private RadListDataItem Take(RadListDataItem item)
        {
            if (item.owner != null && item.owner != this)
            {
                item.owner.Remove(item);
            }
            item.owner = this;
            return item;
        }

        protected override void InsertItem(int index, RadListDataItem item)
        {
            if (item.owner == this)
            {
                return;
            }
            Take(item);
            base.InsertItem(Math.Min(index, Count), item);
            Changed();
        }

        protected override void SetItem(int index, RadListDataItem item)
        {
            this[index].owner = null;
            Take(item);
            base.SetItem(index, item);
            Changed();
        }

        protected override void RemoveItem(int index)
        {
            this[index].owner = null;
            base.RemoveItem(index);
            Changed();
        }

        protected override void ClearItems()
        {
            foreach (RadListDataItem item in this)
            {
                item.owner = null;
            }
            base.ClearItems();
            Changed();
        }

        private void Changed()
        {
            if (Host != null)
            {
                Host.ItemsChanged();
            }
        }
    }

    /// <summary>
    /// The element that shows one list item; the list shows its Text, or the texts of its child
    /// elements.
    /// </summary>
    public class RadListVisualItem : LightVisualElement
    {
        public RadListDataItem Data { get; internal set; }

        protected virtual void SynchronizeProperties()
        {
            if (Data != null)
            {
                Text = Data.Text;
            }
        }

        internal void Synchronize(RadListDataItem data)
        {
            Data = data;
            SynchronizeProperties();
        }
    }

    public class CreatingVisualListItemEventArgs : EventArgs
    {
        public RadListVisualItem VisualItem { get; set; }
    }

    public class VisualItemFormattingEventArgs : EventArgs
    {
        internal VisualItemFormattingEventArgs(RadListVisualItem visualItem)
        {
            VisualItem = visualItem;
        }

        public RadListVisualItem VisualItem { get; private set; }
    }

    /// <summary>
    /// Formats list items: each item gets a visual item, which the formatting handlers may
    /// change before its text is shown.
    /// </summary>
    public class RadListElement : LightVisualElement
    {
        private readonly Dictionary<RadListDataItem, RadListVisualItem> visualItems = new Dictionary<RadListDataItem, RadListVisualItem>();

        public event EventHandler<VisualItemFormattingEventArgs> VisualItemFormatting;

        /// <summary>
        /// The scroll happens only when the owning control has set ScrollRequested, as
        /// RadListControl does by moving the ListBox's top row. RadDropDownListElement never sets
        /// it, so for a drop-down list the call does nothing, unlike Telerik, where it scrolls the
        /// list to the item.
        /// </summary>
        public void ScrollToItem(RadListDataItem item)
        {
            if (ScrollRequested != null)
            {
                ScrollRequested(item);
            }
        }

        internal Action<RadListDataItem> ScrollRequested;

        internal RadListVisualItem VisualItemFor(RadListDataItem item)
        {
            RadListVisualItem visual;
            if (!visualItems.TryGetValue(item, out visual))
            {
                visual = new RadListVisualItem();
                visualItems[item] = visual;
            }
            visual.Synchronize(item);
            if (VisualItemFormatting != null)
            {
                VisualItemFormatting(this, new VisualItemFormattingEventArgs(visual));
            }
            return visual;
        }

        /// <summary>
        /// The text shown for an item: its visual item's text, or else the texts of the visual
        /// item's children.
        /// </summary>
        internal string FormatItem(RadListDataItem item)
        {
            if (VisualItemFormatting == null)
            {
                return item.Text;
            }
            RadListVisualItem visual = VisualItemFor(item);
            if (!string.IsNullOrEmpty(visual.Text))
            {
                return visual.Text;
            }
            List<string> parts = new List<string>();
            CollectTexts(visual, parts);
            // Telerik draws the visual item itself, with its child elements laid out. Here only
            // text reaches the ComboBox or ListBox: the texts of the shown children, joined by two
            // spaces on one line. When no child has text, the item's own Text is shown instead.
            return parts.Count > 0 ? string.Join("  ", parts) : item.Text;
        }

        private static void CollectTexts(RadElement element, List<string> parts)
        {
            foreach (RadElement child in element.Children)
            {
                if (!child.IsShown)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(child.Text))
                {
                    parts.Add(child.Text);
                }
                CollectTexts(child, parts);
            }
        }

        internal void Forget(RadListDataItem item)
        {
            visualItems.Remove(item);
        }
    }

    /// <summary>
    /// Filters the items of a drop-down list while text is typed into it.
    /// </summary>
    public class AutoCompleteSuggestHelper
    {
        public AutoCompleteSuggestHelper(RadDropDownListElement owner)
        {
            Filter = "";
        }

        public string Filter { get; internal set; }

        protected virtual bool DefaultFilter(RadListDataItem item)
        {
            return item.Text.StartsWith(Filter, StringComparison.CurrentCultureIgnoreCase);
        }

        internal bool Matches(RadListDataItem item, string filter)
        {
            Filter = filter ?? "";
            return DefaultFilter(item);
        }
    }

    /// <summary>
    /// The element of a drop-down list.
    /// </summary>
    public class RadDropDownListElement : LightVisualElement
    {
        private readonly RadDropDownList owner;
        private readonly RadListElement listElement = new RadListElement();

        internal RadDropDownListElement(RadDropDownList owner)
        {
            this.owner = owner;
            Children.Add(listElement);
        }

        public AutoCompleteSuggestHelper AutoCompleteSuggest { get; set; }

        public int ItemHeight
        {
            get { return owner.ItemHeight; }
            set { owner.ItemHeight = value; }
        }

        public RadListElement ListElement
        {
            get { return listElement; }
        }
    }

    /// <summary>
    /// A drop-down list over a ComboBox. Index changes, by the user or by code, first raise the
    /// cancelable SelectedIndexChanging and then SelectedIndexChanged.
    /// </summary>
    public class RadDropDownList : RadControl, IListItemHost
    {
        private readonly ComboBox comboBox = new ComboBox();
        private readonly RadListDataItemCollection items;
        private readonly RadDropDownListElement dropDownListElement;
        private RadDropDownStyle dropDownStyle = RadDropDownStyle.DropDown;
        private int currentIndex = -1;
        private bool syncing;
        private bool filtering;

        public RadDropDownList()
        {
            items = new RadListDataItemCollection(this);
            dropDownListElement = new RadDropDownListElement(this);
            RootElement.Children.Add(dropDownListElement);
            comboBox.FormattingEnabled = true;
            comboBox.Format += (s, e) =>
            {
                RadListDataItem item = e.ListItem as RadListDataItem;
                if (item != null)
                {
                    e.Value = dropDownListElement.ListElement.FormatItem(item);
                }
            };
            comboBox.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox.DrawItem += ComboBox_DrawItem;
            comboBox.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
            comboBox.TextChanged += (s, e) => OnTextChanged(e);
            comboBox.TextUpdate += ComboBox_TextUpdate;
            Host(comboBox);
            Height = comboBox.PreferredHeight;
        }

        public RadListDataItemCollection Items
        {
            get { return items; }
        }

        public RadDropDownListElement DropDownListElement
        {
            get { return dropDownListElement; }
        }

        public RadDropDownStyle DropDownStyle
        {
            get { return dropDownStyle; }
            set
            {
                dropDownStyle = value;
                comboBox.DropDownStyle = value == RadDropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            }
        }

        public int SelectedIndex
        {
            get { return currentIndex; }
            set { ChangeIndex(value); }
        }

        public RadListDataItem SelectedItem
        {
            get { return currentIndex >= 0 && currentIndex < items.Count ? items[currentIndex] : null; }
            set { ChangeIndex(value == null ? -1 : items.IndexOf(value)); }
        }

        public object SelectedValue
        {
            get { return SelectedItem != null ? SelectedItem.Value : null; }
            set { SelectedItem = items.FirstOrDefault(i => Equals(i.Value, value)); }
        }

        public override string Text
        {
            get { return comboBox.Text; }
            set { comboBox.Text = value; }
        }

        public int DropDownHeight
        {
            get { return comboBox.DropDownHeight; }
            set { comboBox.DropDownHeight = Math.Max(1, value); }
        }

        internal int ItemHeight
        {
            get { return comboBox.ItemHeight; }
            set { comboBox.ItemHeight = value; }
        }

        /// <summary>
        /// These six properties keep only the value they are given, and nothing in this stub reads
        /// them. Unlike Telerik, setting AutoCompleteMode turns on no appending or suggesting of
        /// text, and SortStyle leaves the items in the order they were added.
        /// </summary>
        public AutoCompleteMode AutoCompleteMode { get; set; }

        public string AutoCompleteDisplayMember { get; set; }

        public string AutoCompleteValueMember { get; set; }

        public bool CaseSensitive { get; set; }

        public SortStyle SortStyle { get; set; }

        public bool AllowShowFocusCues { get; set; }

        public event Data.PositionChangedEventHandler SelectedIndexChanged;

        public event Data.PositionChangingEventHandler SelectedIndexChanging;

        /// <summary>
        /// Keeps the drop-down on the screen of the control; the ComboBox already opens there.
        /// </summary>
        public void FixMultipleMonitorsIssue()
        {
        }

        private bool ChangeIndex(int index)
        {
            if (index < -1 || index >= items.Count)
            {
                index = -1;
            }
            if (index == currentIndex)
            {
                return true;
            }
            PositionChangingCancelEventArgs changing = new PositionChangingCancelEventArgs(index);
            if (SelectedIndexChanging != null)
            {
                SelectedIndexChanging(this, changing);
            }
            if (changing.Cancel)
            {
                ShowIndex(currentIndex);
                return false;
            }
            currentIndex = index;
            ShowIndex(index);
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, new PositionChangedEventArgs(index));
            }
            return true;
        }

        private void ShowIndex(int index)
        {
            syncing = true;
            RadListDataItem item = index >= 0 && index < items.Count ? items[index] : null;
            comboBox.SelectedItem = item;
            if (item == null)
            {
                comboBox.SelectedIndex = -1;
            }
            syncing = false;
        }

        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (syncing)
            {
                return;
            }
            RadListDataItem item = comboBox.SelectedItem as RadListDataItem;
            if (item != null && !item.Enabled)
            {
                ShowIndex(currentIndex);
                return;
            }
            if (filtering && item != null)
            {
                RestoreItems();
            }
            ChangeIndex(item == null ? -1 : items.IndexOf(item));
        }

        private void ComboBox_TextUpdate(object sender, EventArgs e)
        {
            AutoCompleteSuggestHelper helper = dropDownListElement.AutoCompleteSuggest;
            if (helper == null || dropDownStyle != RadDropDownStyle.DropDown)
            {
                return;
            }
            // Shows only the items the helper accepts for the typed text.
            string typed = comboBox.Text;
            int caret = comboBox.SelectionStart;
            List<RadListDataItem> matches = typed.Length == 0 ? items.ToList() : items.Where(i => helper.Matches(i, typed)).ToList();
            syncing = true;
            filtering = typed.Length > 0;
            comboBox.BeginUpdate();
            comboBox.Items.Clear();
            comboBox.Items.AddRange(matches.Cast<object>().ToArray());
            comboBox.EndUpdate();
            comboBox.DroppedDown = matches.Count > 0 && typed.Length > 0;
            comboBox.Text = typed;
            comboBox.SelectionStart = Math.Min(caret, typed.Length);
            syncing = false;
        }

        private void RestoreItems()
        {
            filtering = false;
            ItemsChanged();
        }

        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < comboBox.Items.Count)
            {
                RadListDataItem item = comboBox.Items[e.Index] as RadListDataItem;
                string text = comboBox.GetItemText(comboBox.Items[e.Index]);
                Color color = item != null && !item.Enabled ? SystemColors.GrayText
                    : (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor;
                TextRenderer.DrawText(e.Graphics, text, item != null ? item.Font : Font, e.Bounds, color,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
        }

        void IListItemHost.ItemsChanged()
        {
            ItemsChanged();
        }

        private void ItemsChanged()
        {
            RadListDataItem selected = currentIndex >= 0 && currentIndex < comboBox.Items.Count ? comboBox.Items[currentIndex] as RadListDataItem : null;
            syncing = true;
            comboBox.BeginUpdate();
            comboBox.Items.Clear();
            comboBox.Items.AddRange(items.Cast<object>().ToArray());
            comboBox.EndUpdate();
            syncing = false;
            int index = selected != null ? items.IndexOf(selected) : -1;
            if (index != currentIndex)
            {
                // The selected item went away or moved; the list follows the item.
                currentIndex = index;
                if (index < 0 && SelectedIndexChanged != null)
                {
                    SelectedIndexChanged(this, new PositionChangedEventArgs(-1));
                }
            }
            ShowIndex(currentIndex);
        }

        void IListItemHost.ItemChanged(RadListDataItem item)
        {
            comboBox.Invalidate();
            int index = comboBox.Items.IndexOf(item);
            if (index >= 0)
            {
                syncing = true;
                comboBox.Items[index] = item;
                syncing = false;
            }
        }

        bool IListItemHost.IsItemSelected(RadListDataItem item)
        {
            return SelectedItem == item;
        }

        void IListItemHost.SetItemSelected(RadListDataItem item, bool selected)
        {
            if (selected)
            {
                SelectedItem = item;
            }
            else if (SelectedItem == item)
            {
                SelectedIndex = -1;
            }
        }

        Font IListItemHost.ItemFont
        {
            get { return Font; }
        }
    }

    /// <summary>
    /// A list of items over a ListBox.
    /// </summary>
    public class RadListControl : RadControl, IListItemHost
    {
        private readonly ListBox listBox = new ListBox();
        private readonly RadListDataItemCollection items;
        private readonly RadListElement listElement = new RadListElement();

        public RadListControl()
        {
            items = new RadListDataItemCollection(this);
            RootElement.Children.Add(listElement);
            listBox.BorderStyle = BorderStyle.FixedSingle;
            listBox.IntegralHeight = false;
            listBox.FormattingEnabled = true;
            listBox.Format += (s, e) =>
            {
                RadListDataItem item = e.ListItem as RadListDataItem;
                if (item != null)
                {
                    e.Value = listElement.FormatItem(item);
                }
            };
            listElement.ScrollRequested = item =>
            {
                int index = listBox.Items.IndexOf(item);
                if (index >= 0)
                {
                    listBox.TopIndex = index;
                }
            };
            Host(listBox);
        }

        public RadListDataItemCollection Items
        {
            get { return items; }
        }

        public RadListElement ListElement
        {
            get { return listElement; }
        }

        public SelectionMode SelectionMode
        {
            get { return listBox.SelectionMode; }
            set { listBox.SelectionMode = value; }
        }

        /// <summary>
        /// This only stores the value: unlike Telerik, the items are never sorted and stay in the
        /// order of Items.
        /// </summary>
        public SortStyle SortStyle { get; set; }

        public RadListDataItem SelectedItem
        {
            get { return listBox.SelectedItem as RadListDataItem; }
            set
            {
                if (value == null)
                {
                    listBox.ClearSelected();
                }
                else
                {
                    listBox.SelectedItem = value;
                }
            }
        }

        public ReadOnlyCollection<RadListDataItem> SelectedItems
        {
            get { return listBox.SelectedItems.Cast<RadListDataItem>().ToList().AsReadOnly(); }
        }

        public void SelectAll()
        {
            if (listBox.SelectionMode == SelectionMode.MultiExtended || listBox.SelectionMode == SelectionMode.MultiSimple)
            {
                for (int i = 0; i < listBox.Items.Count; i++)
                {
                    listBox.SetSelected(i, true);
                }
            }
        }

        public int FindStringExact(string text)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Text == text)
                {
                    return i;
                }
            }
            return -1;
        }

        public RadListDataItem FindItemExact(string text, bool caseSensitive)
        {
            return items.FirstOrDefault(i => string.Equals(i.Text, text,
                caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase));
        }

        void IListItemHost.ItemsChanged()
        {
            List<object> selected = listBox.SelectedItems.Cast<object>().ToList();
            listBox.BeginUpdate();
            listBox.Items.Clear();
            listBox.Items.AddRange(items.Cast<object>().ToArray());
            foreach (object item in selected)
            {
                int index = listBox.Items.IndexOf(item);
                if (index >= 0)
                {
                    listBox.SetSelected(index, true);
                }
            }
            listBox.EndUpdate();
        }

        void IListItemHost.ItemChanged(RadListDataItem item)
        {
            int index = listBox.Items.IndexOf(item);
            if (index >= 0)
            {
                bool wasSelected = listBox.GetSelected(index);
                listBox.Items[index] = item;
                if (wasSelected)
                {
                    listBox.SetSelected(index, true);
                }
            }
        }

        bool IListItemHost.IsItemSelected(RadListDataItem item)
        {
            int index = listBox.Items.IndexOf(item);
            return index >= 0 && listBox.GetSelected(index);
        }

        void IListItemHost.SetItemSelected(RadListDataItem item, bool selected)
        {
            int index = listBox.Items.IndexOf(item);
            if (index >= 0)
            {
                if (listBox.SelectionMode == SelectionMode.One && selected)
                {
                    listBox.SelectedIndex = index;
                }
                else if (listBox.SelectionMode != SelectionMode.None)
                {
                    listBox.SetSelected(index, selected);
                }
            }
        }

        Font IListItemHost.ItemFont
        {
            get { return Font; }
        }
    }
}
