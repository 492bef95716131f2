/*
 * Filters tree nodes by a date that each subclass extracts from a node, keeping those within an
 * optional range entered in two date pickers. getFilterInputForm creates the pickers lazily, and
 * any change in them calls ReaplyFilter. initFilter copies their values into left and right, which
 * doFilter then compares against.
 */
using System;
using Telerik.WinControls.UI;
using System.Windows.Forms;
using System.Drawing;

namespace GuiTemplates.GenericTreeFiltering.Filtering.AbstractFilter
{
    public abstract class ADateTimeFilter : AbstractFilterMethod
    {
        private RadDateTimePicker leftBorder;
        private RadDateTimePicker rightBorder;
        private RadPanel filterPanel;

        /// <summary>
        /// Bounds read by doFilter; null means that side is open. right holds one day past the
        /// picked date.
        /// </summary>
        protected DateTime? left = null;
        protected DateTime? right = null;

        public ADateTimeFilter() : base() { }

        #region abstract methods of AbstractFilterMethod


        /// <summary>
        /// With no bounds every node passes; with any bound set, a node without a date fails. Both
        /// ends are inclusive: picking 1 March to 5 March at midnight stores right as 6 March, so a
        /// value at 5 March 14:00 passes, and so does 6 March 00:00.
        /// </summary>
        public override bool doFilter(RadTreeNode node, Object o)
        {
            if (!left.HasValue && !right.HasValue)
                return true;

            DateTime? filterValue = getFilterBaseValue(node, o);

            if (filterValue != null)
            {
                //must fit between lhs and rhs borders
                if (this.left.HasValue && this.right.HasValue)
                {
                    return this.left.Value <= filterValue && filterValue <= this.right.Value;
                }
                else if (this.left.HasValue)
                {
                    return this.left.Value <= filterValue;
                }
                else if (this.right.HasValue)
                {
                    return filterValue <= this.right.Value;
                }
            }

            //if left and right borders are null or value is null -> filter doesn't hold
            return false;
        }

        public override void clear()
        {
            if (this.leftBorder != null)
            {
                this.leftBorder.NullableValue = null;
            }
            if (this.rightBorder != null)
            {
                this.rightBorder.NullableValue = null;
            }
        }

        /// <summary>
        /// Must run after getFilterInputForm has built the pickers, since it reads them directly.
        /// </summary>
        public override void initFilter()
        {
            left = this.leftBorder.NullableValue;
            right = this.rightBorder.NullableValue;
            //add one day to the right border in order to match the value on the chosen right border
            if(right.HasValue)
            {
                right = right.Value.AddDays(1);
            }
        }

        /// <summary>
        /// Built once and cached, so later calls return the same panel and pickers. Controls are
        /// added fill, right, left because the last-added control is docked first, leaving the
        /// label the space between the pickers.
        /// </summary>
        public override RadPanel getFilterInputForm()
        {
            if (this.filterPanel == null)
            {
                RadPanel filterPanel = new RadPanel();
                Label betweenLabel = new Label();

                this.leftBorder = new RadDateTimePicker();
                this.rightBorder = new RadDateTimePicker();
                leftBorder.NullableValue = null;
                rightBorder.NullableValue = null;
                leftBorder.NullText = "Select Date";
                rightBorder.NullText = "Select Date";
                this.leftBorder.Format = DateTimePickerFormat.Short;
                this.rightBorder.Format = DateTimePickerFormat.Short;
                betweenLabel.AutoSize = false;
                betweenLabel.Text = "≤  Value  ≤";
                betweenLabel.TextAlign = ContentAlignment.MiddleCenter;
                this.leftBorder.Dock = DockStyle.Left;
                betweenLabel.Dock = DockStyle.Fill;
                this.rightBorder.Dock = DockStyle.Right;

                this.leftBorder.TabIndex = 0;
                this.rightBorder.TabIndex = 1;

                this.leftBorder.ValueChanged += this.valueChanged;
                this.rightBorder.ValueChanged += this.valueChanged;

                filterPanel.Controls.Add(betweenLabel);
                filterPanel.Controls.Add(this.rightBorder);
                filterPanel.Controls.Add(this.leftBorder);
                this.leftBorder.Width = 90;
                this.rightBorder.Width = 90;
                filterPanel.PanelElement.PanelBorder.Width = 0;
                filterPanel.Padding = new Padding(1);
                filterPanel.Height = 25;
                this.filterPanel = filterPanel;
                return filterPanel;
            }
            else
            {
                return this.filterPanel;
            }
            
        }
        #endregion

        protected abstract DateTime? getFilterBaseValue(RadTreeNode node, Object value);

        /// <summary>
        /// Any picker change re-evaluates availability and notifies listeners; it does not update
        /// left and right itself, which wait for initFilter.
        /// </summary>
        private void valueChanged(Object sender, EventArgs e)
        {
            this.ReaplyFilter();
        }

        /// <summary>
        /// Subclasses may return a different label; by default it is the filter's name.
        /// </summary>
        protected virtual String ValueName()
        {
            return this.getName();
        }

        /// <summary>
        /// Active when either picker holds a date; this also needs the pickers to be built.
        /// </summary>
        protected override bool checkAvailablity()
        {
            if(this.rightBorder.NullableValue != null)
            {
                return true;
            }
            else
            {
                return this.leftBorder.NullableValue != null;
            }
        }
    }
}
