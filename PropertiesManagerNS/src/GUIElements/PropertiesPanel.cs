/*
 * Shows one PropertiesCollection as a scrollable two-column form: the left column holds indented
 * name labels with tooltips, and the right column holds each item's own edit control or a
 * read-only text label in its place. rebuild clears both columns, walks the collection in
 * sorting-key order and calls addProperty for each entry, which recurses into the chosen
 * sub-collection of items that offer one. Subscribers to PropertyItemCreating can hide, disable or
 * relabel each item before it is placed. Controls the panel creates itself are tagged with the
 * panel, so ClearItems can tell them apart from item-owned controls and dispose only those, plus
 * the name labels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using EnvironmentVariables;

using GuiTemplates;
using PropertiesManagerNS.PropertyItems;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.GUIElements {
    /// <summary>
    /// Label that paints its own text at the top-left corner in ForeColor in place of the base
    /// drawing; used for the name cells in the left column.
    /// </summary>
    class CustomTextBox : RadLabel {

        public CustomTextBox() {
            SetStyle(ControlStyles.UserPaint, true);
            this.Enabled = true;
            this.Dock = DockStyle.Fill;
        }

        protected override void OnPaint(PaintEventArgs e) {
            SolidBrush br = new SolidBrush( this.ForeColor);
            e.Graphics.DrawString(this.Text, this.Font, br, 0, 0);
        }
    }

    /// <summary>
    /// Passed to PropertyItemCreating handlers before an item is placed; the item and name are
    /// fixed, while handlers may set Visible to skip the item and its sub-items, Enabled to show it
    /// read-only, and NAString to replace the read-only text.
    /// </summary>
    public class PropertyCreatingEventArgs {
        public readonly AbstractPropertyItem PropertyItem;
        public readonly string PropertyName;
        public string NAString = null;
        public bool Enabled = true;
        public bool Visible = true;
        public PropertyCreatingEventArgs(AbstractPropertyItem propertyItem, string propertyName) {
            PropertyItem = propertyItem;
            PropertyName = propertyName;
        }
    }

    public class PropertiesPanel : RadPanel {

        private SoftwareVersionType softwareVersion = (SoftwareVersionType)(-1);
        private RadScrollablePanel scrollPanel = new RadScrollablePanel();
        private SplitContainerTemplate splitContainer = new SplitContainerTemplate(Orientation.Vertical, 3, Color.White);
        private TableLayoutPanel left = new TableLayoutPanel();
        private TableLayoutPanel right = new TableLayoutPanel();

        private bool readonlyMode;
        private static ToolTip tip = new TooltipTemplate(null);
        

        PropertiesCollection properties;
        
        public event EventHandler<PropertyCreatingEventArgs> PropertyItemCreating;

        /// <summary>
        /// Builds the fixed layout once: the scroll panel holds the split container, whose left
        /// part wraps the name table in a panel drawing only a right border line, and whose right
        /// part holds the control table. No rows are added here; rebuild fills them.
        /// </summary>
        public PropertiesPanel (PropertiesCollection properties, SoftwareVersionType softwareVersion, bool readonlyMode) :
            base() {
            this.readonlyMode = readonlyMode;
            this.softwareVersion = softwareVersion;

            this.Dock = DockStyle.Fill;
            this.properties = properties;
            this.Padding = new Padding (1);

            this.PanelElement.PanelBorder.Width = 0;
            this.BackColor = Color.White;
            this.right.Padding = new Padding(0, 3, 0, 0);
            this.left.Padding = new Padding(14, 3, 0, 0);
            SplitPanel tpleft = new SplitPanel();
            SplitPanel tpright = new SplitPanel();
            left.Dock = DockStyle.Fill;
            right.Dock = DockStyle.Fill;

            RadPanel left_border = new RadPanel();
            left_border.Dock = DockStyle.Fill;
            left_border.PanelElement.PanelBorder.BoxStyle = BorderBoxStyle.FourBorders;
            left_border.Padding = new Padding (1);
            left_border.PanelElement.PanelBorder.TopWidth = 0;
            left_border.PanelElement.PanelBorder.BottomWidth = 0;
            left_border.PanelElement.PanelBorder.LeftWidth = 0;
            left_border.PanelElement.PanelBorder.RightWidth = 1;
            left_border.PanelElement.PanelBorder.RightColor = TemplateColors.BORDER_LIGHT;

            left_border.Controls.Add(left);

            this.splitContainer.Orientation = Orientation.Vertical;
            tpleft.Controls.Add(left_border);
            tpright.Controls.Add(right);

            this.splitContainer.SplitPanels.Add(tpleft);
            this.splitContainer.SplitPanels.Add(tpright);
            this.splitContainer.Dock = DockStyle.Fill;

            this.scrollPanel.AutoScroll = true;
            this.scrollPanel.Dock = DockStyle.Fill;
            this.scrollPanel.PanelElement.Border.Width = 0;
            this.scrollPanel.Controls.Add(this.splitContainer);

            this.Controls.Add(this.scrollPanel);

            // The left column is fixed at 240 pixels wide; the right column takes the rest.
            tpleft.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Absolute;
            tpleft.SizeInfo.AbsoluteSize = new Size(240, 60);
            tpleft.AutoScroll = true;
            tpright.AutoScroll = true;



        }

        public void rebuild() {
            // Read before ClearItems, which empties the scroll panel, so the reader's position can
            // be restored at the end.
            int vscrollvalue = this.scrollPanel.VerticalScrollbar.Value;
            this.BeginInit();
            ClearItems();
            left.SuspendLayout();
            right.SuspendLayout();
            List<KeyValuePair<string, AbstractPropertyItem>> ls = new List<KeyValuePair<string, AbstractPropertyItem>>();
            foreach (KeyValuePair<string, AbstractPropertyItem> entry in properties) {
                ls.Add(entry);
            }

            // Rows follow each item's sorting key rather than the collection's enumeration order.
            ls = ls.OrderBy(x => x.Value.getSortingKey()).ToList();
            foreach (KeyValuePair<string, AbstractPropertyItem> entry in ls) {
                addProperty(entry.Key, entry.Value);
            }
            // Empty label tagged with the panel so the next ClearItems disposes it; it is placed
            // at the top of the last right-hand control.
            Label invisiLabel = new Label();
            invisiLabel.Tag = this;
            invisiLabel.BackColor = Color.Transparent;
            // ClearItems removed the split container from the scroll panel, so it is added back
            // here.
            this.scrollPanel.Controls.Add(this.splitContainer);
            left.ResumeLayout();
            right.ResumeLayout();
            this.EndInit();
            if (right.Controls.Count > 0) {
                invisiLabel.Top = right.Controls[right.Controls.Count - 1].Top;
            }
            this.scrollPanel.Controls.Add(invisiLabel);

            this.scrollPanel.PerformLayout();
            // The old scroll value is clamped to the new maximum because fewer rows may exist now;
            // an old value of 800 with a new maximum of 500 gives 500.
            this.scrollPanel.VerticalScrollbar.Value = Math.Min(vscrollvalue, this.scrollPanel.VerticalScrollbar.Maximum);
            this.scrollPanel.PerformLayout();
        }


        /// <summary>
        /// Empties the panel before a rebuild; afterwards the scroll panel holds nothing, not even
        /// the split container, until rebuild adds it again.
        /// </summary>
        public void ClearItems() {
            foreach (Control c in scrollPanel.Controls.Cast<Control>().ToList()) {
                if (ReferenceEquals(c.Tag, this)) {
                    c.Dispose();
                }
            }
            scrollPanel.Controls.Clear();
            // Drops the tooltips set on the name labels that are disposed below.
            tip.RemoveAll();
            // Left-hand controls and panel-created right-hand labels are disposed; the other
            // right-hand controls come from the items and are only removed.
            foreach (Control c in left.Controls.Cast<Control>().ToList()) {
                c.Dispose();
            }
            foreach (Control c in right.Controls.Cast<Control>().ToList()) {
                if (ReferenceEquals(c.Tag, this)) {
                    c.Dispose();
                }
            }
            left.Controls.Clear();
            right.Controls.Clear();
            left.RowStyles.Clear();
            right.RowStyles.Clear();
        }

        /// <summary>
        /// Detaches all PropertyItemCreating subscribers before disposing the control.
        /// </summary>
        public void Dispose() {
            this.PropertyItemCreating = null;
            base.Dispose();
        }

        private void OnPropertyItemCreating(PropertyCreatingEventArgs args) {
            if (this.PropertyItemCreating != null) {
                this.PropertyItemCreating(this, args);
            }
        }

        /// <summary>
        /// Adds one row for the item and then, recursively, rows for its chosen sub-collection one
        /// level deeper. Returns true only if the row was shown; an item hidden by a handler or by
        /// its version check also hides its whole sub-collection.
        /// </summary>
        private bool addProperty(string name, AbstractPropertyItem item, int level = 0) {
            bool r = false;

            PropertyCreatingEventArgs ea = new PropertyCreatingEventArgs (item, name);
            OnPropertyItemCreating(ea);
            if (!ea.Visible) {
                return false;
            }

            CustomTextBox tb_desc = new CustomTextBox();

            // The item is given its view before its control is fetched.
            item.setView(this);
            Control fe = item.getControlElement();
            fe.Margin = new Padding(1);
            // When the panel is read-only or a handler disabled the item, an ordinary control is
            // swapped for a gray label showing the handler's NAString or else the item's text;
            // list views keep their control and are only disabled below.
            if ( readonlyMode || !ea.Enabled) {
                if ( ! (fe is RadListView) ) {
                    fe = new Label();
                    fe.Tag = this;
                    fe.ForeColor = Color.Gray;
                    fe.Margin = new Padding(5);
                    fe.Text = string.IsNullOrEmpty(ea.NAString) 
                              ? item.ToString()
                              : ea.NAString;
                }
            }
            if ( readonlyMode || !ea.Enabled) {
                if ( fe is RadListView ) {
                    (fe as RadListView).Enabled = false;
                }
            }
            fe.Dock = DockStyle.Top;

            string levstr = "";
            int ik = 0;
            // Three spaces per level: at level 2 the name is prefixed with six spaces.
            for (ik = 0; ik < level; ik += 1) {
                levstr += "   ";
            }
            if ( item.getDescription() != null) {
                tip.SetToolTip(tb_desc, item.getDescription());
            }
            tb_desc.Text = levstr + name;
            // Visibility and editability are checked against the software version given to the
            // constructor; a visible but non-editable item shows its text in a RadLabel tagged for
            // disposal.
            if (item.visible(softwareVersion)) {
                if ( !item.enabled(softwareVersion)) {//need to choose a different control item
                    fe = new RadLabel();
                    fe.Tag = this;
                    fe.Margin = new Padding(5);
                    fe.Text = item.ToString();
                }
                right.Controls.Add(fe);
                left.Controls.Add(tb_desc);
                r = true;
                // Both columns get a row of the same height, at least 25 pixels, so names line up
                // with their controls; a 40-pixel control gives two 40-pixel rows, a 20-pixel one
                // two 25-pixel rows.
                int height = Math.Max(25, fe.Height);
                right.RowStyles.Add(new RowStyle(SizeType.Absolute, (float)height));
                left.RowStyles.Add(new RowStyle(SizeType.Absolute, (float)height));
            }

            PropertiesCollection subCollection = null;
            // Only items whose row was shown expand their chosen sub-collection.
            if ( item is ISubCollectionAble) {
                if (r) {
                    subCollection = (item as ISubCollectionAble).getChoice();
                }
            }
            if ( subCollection != null) {
                int l = 0;
                foreach (KeyValuePair<string, AbstractPropertyItem> entry in subCollection) {
                    l = l + (addProperty(entry.Key, entry.Value, level+1) ? 1 : 0);
                }
            }

            return r;

        }
    }
}
