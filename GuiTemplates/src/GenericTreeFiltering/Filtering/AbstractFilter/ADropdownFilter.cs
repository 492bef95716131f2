/*
 * Base for filters that choose one option from a drop-down list, where the first entry, "Not
 * Filtered", lets everything through. getFilterInputForm builds the panel and list on its first
 * call and caches them. Subclasses supply the remaining entries through getFilterOptions and judge
 * each node in checkFilterOption. Changing the selection re-runs filtering through ReaplyFilter,
 * and clear goes back to the first entry.
 */
using Telerik.WinControls.UI;
using System.Collections.Generic;

namespace GuiTemplates.GenericTreeFiltering.Filtering.AbstractFilter
{
    public abstract class ADropdownFilter : AbstractFilterMethod
    {
        RadDropDownList filterBox = null;
        RadPanel filterPanel = null;

        /// <summary>
        /// Needs getFilterInputForm to have run first, because filterBox is created there; index 0,
        /// or -1 with nothing selected, passes every node.
        /// </summary>
        public override bool doFilter(RadTreeNode node, object value)
        {
            if (filterBox.SelectedIndex <= 0) // no filter specified.
            {
                return true;
            }
            else
            {
                // The index counts the "Not Filtered" entry, so the first option from
                // getFilterOptions arrives as index 1.
                return checkFilterOption(node, value, filterBox.SelectedItem, filterBox.SelectedIndex);
            }

        }
        protected abstract bool checkFilterOption(RadTreeNode node, object value, RadListDataItem selectedItem, int itemIndex);

        public override RadPanel getFilterInputForm()
        {
            if (filterPanel == null)
            {
                RadPanel par = new RadPanel();
                par.SuspendLayout();

                filterBox = new RadDropDownList();
                filterBox.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;

                // not filtered
                filterBox.Items.Add(new RadListDataItem("Not Filtered"));

                filterBox.Items.AddRange(getFilterOptions());

                // Starting on index 0 keeps the filter inactive until the user picks a real
                // option.
                filterBox.SelectedIndex = 0;


                filterBox.Dock = System.Windows.Forms.DockStyle.Fill;

                filterBox.SelectedIndexChanged += filterBox_SelectedIndexChanged;


                par.Controls.Add(filterBox);


                par.Height = 25;
                par.Margin = new System.Windows.Forms.Padding(10);
                par.PanelElement.PanelBorder.Width = 0;
                par.Padding = new System.Windows.Forms.Padding(1);


                par.ResumeLayout();
                filterBox.BringToFront();
                filterPanel = par;
            }
            return filterPanel;
        }

        protected abstract List<RadListDataItem> getFilterOptions();

        /// <summary>
        /// Active only while the list is off the "Not Filtered" entry; like doFilter, it needs the
        /// list to exist.
        /// </summary>
        protected override bool checkAvailablity()
        {
            return filterBox.SelectedIndex != 0;
        }

        void filterBox_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            ReaplyFilter();
        }

        /// <summary>
        /// The null check covers calls made before the input form was ever built; moving the index
        /// back to 0 also raises SelectedIndexChanged and so ReaplyFilter.
        /// </summary>
        public override void clear()
        {
            if (filterBox != null)
            {
                filterBox.SelectedIndex = 0;
            }
        }
    }
}
