/*
 * Wraps a Telerik drop-down list so that its entries carry PlottingSelectionItem values, and
 * re-raises its selection events with the wrapper as sender. AddItem skips items that need a newer
 * software version than currentSoftwareVersion, and it selects the first item added. It also
 * resizes the popup to fit the items. Before a selection change goes ahead, the wrapper checks the
 * target position and whether that item is enabled, then lets outside handlers veto it, and only
 * then calls unselect on the outgoing item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.WinControls.UI;
using Telerik.WinControls;
using EnvironmentVariables;

namespace GuiTemplates
{
    public class PlottingDropDownList
    {
        private RadDropDownList dropList = new RadDropDownList();
        private string label = "";
        private int width = 100;
        private int height = 100;
        public event PositionChangedEventHandler SelectedIndexChanged;
        public event PositionChangingEventHandler SelectedIndexChanging;
        private int index;
        internal SoftwareVersionType currentSoftwareVersion;
        public PlottingDropDownList(string label, int index)
        {
            this.label = label;
            this.index = index;
            dropList.Width = 180;
            dropList.SelectedIndexChanged += dropList_SelectedIndexChanged;
            dropList.SelectedIndexChanging += dropList_SelectedIndexChanging;
            dropList.DropDownStyle = RadDropDownStyle.DropDownList;
            dropList.FixMultipleMonitorsIssue();
        }

        public int DropDownHeight
        {
            get { return dropList.DropDownHeight; }
            set { dropList.DropDownHeight = value; }
        }

        void dropList_SelectedIndexChanging(object sender, Telerik.WinControls.UI.Data.PositionChangingCancelEventArgs e)
        {
            // Out-of-range or disabled targets are cancelled here, so outside
            // SelectedIndexChanging handlers only ever see valid, enabled positions.
            e.Cancel = (e.Position < 0 || e.Position >= dropList.Items.Count || !dropList.Items[e.Position].Enabled);
            // Subscribers run before unselect so that they can still set Cancel and keep the
            // current item fully selected.
            if (!e.Cancel && SelectedIndexChanging != null) { SelectedIndexChanging(this, e); }
            if (!e.Cancel && SelectedValue != null)
            {
                SelectedValue.unselect();
            }
        }

        void dropList_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, e);
            }
        }

        public int SelectedIndex { get { return dropList.SelectedIndex; } set { dropList.SelectedIndex = value; } }

        public RadDropDownList GuiElement { get { return dropList; } }

        // This can accomodate multiple items with the same name jsut incase, but will return the first found.
        public void AddItem(PlottingSelectionItem item, string name = null)
        {
            // Items are added only when currentSoftwareVersion is at least the item's minimum.
            // Other items are dropped silently, so Count can be lower than the number passed in.
            if (currentSoftwareVersion.CompareTo(item.MinimumSoftwareVersion) >= 0)
            {
                name = name == null ? item.getName() : name;
                RadListDataItem toAdd = new RadListDataItem(name, item);
                dropList.Items.Add(toAdd);
                // The first item added becomes selected, which raises the selection events through
                // the handlers wired in the constructor.
                if (dropList.SelectedItem == null)
                {
                    dropList.SelectedItem = toAdd;
                }
                // Popup height is item count times row height plus 2, capped at 280. For example,
                // with 20-pixel rows, 5 items give 102 and 14 items give 282, which is capped to
                // 280.
                dropList.DropDownHeight = Math.Min(280, dropList.Items.Count * dropList.DropDownListElement.ItemHeight + 2);
            }
        }

        /// <summary>
        /// Does a linear, exact comparison against each item's display Text, which is the name
        /// passed to AddItem or else getName(), and returns -1 when nothing matches.
        /// </summary>
        public int getIndexOfItem(string name)
        {
            for (int x = 0; x < dropList.Items.Count; x++)
            {
                RadListDataItem item = dropList.Items[x];
                if (item.Text == name)
                    return x;
            }
            return -1;
        }
        public void AddRange(ICollection<PlottingSelectionItem> items)
        {
            foreach (PlottingSelectionItem item in items)
            {
                AddItem(item);
            }
        }

        public string Label { get { return this.label; } }

        public int Index { get { return index; } }

        public int Width { get { return this.width; } set { this.width = value; } }
        public int Height { get { return this.height; } set { this.height = value; } }

        public int Count { get { return dropList.Items.Count; } }

        /// <summary>
        /// GuiElement exposes the raw list, so any item added there must carry a
        /// PlottingSelectionItem value for this cast.
        /// </summary>
        public PlottingSelectionItem SelectedValue { get { return dropList.SelectedItem == null ? null : (PlottingSelectionItem)dropList.SelectedItem.Value; } }
    }
}
