/*
 * Filters tree nodes by a number that each subclass extracts from a node, keeping those within an
 * optional range typed into two text boxes. getFilterInputForm creates the boxes lazily, and any
 * edit calls ReaplyFilter. initFilter parses their text into left and right, which doFilter
 * compares against.
 */
using EnvironmentVariables;
using System;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using System.Drawing;

namespace GuiTemplates.GenericTreeFiltering.Filtering.AbstractFilter
{
    public abstract class AValueFilter : AbstractFilterMethod
    {
        private TextBox leftBorder;
        private TextBox rightBorder;
        private RadPanel filterPanel;


        /// <summary>
        /// Parsed bounds; null leaves that side open.
        /// </summary>
        protected Double? left = null;
        protected Double? right = null;

        public AValueFilter() : base() { }

        #region abstract methods of AbstractFilterMethod


        /// <summary>
        /// Bounds are inclusive. A NaN from the subclass means no value, which fails whenever a
        /// bound is set. With left 10 and right empty, 10 and 12 pass and 9 fails.
        /// </summary>
        public override bool doFilter(RadTreeNode node, Object o)
        {
            if (!left.HasValue && !right.HasValue)
                return true;

            double filterValue = getFilterBaseValue(node, o);

            if (!Double.IsNaN(filterValue))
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
                this.leftBorder.Text = "";
            }
            if (this.rightBorder != null)
            {
                this.rightBorder.Text = "";
            }
        }

        /// <summary>
        /// A bound whose parsing throws becomes null, which opens that side. The boxes are read
        /// directly, so getFilterInputForm must have run first.
        /// </summary>
        public override void initFilter()
        {
            try
            {
                left = Util.SafeParse(this.leftBorder.Text);
            }
            catch
            {
                left = null;
            }
            try
            {
                right = Util.SafeParse(this.rightBorder.Text);
            }
            catch
            {
                right = null;
            }
        }

        /// <summary>
        /// Built once and cached; later calls return the same panel and boxes, keeping their text.
        /// Controls are added fill, right, left because the last-added control is docked first,
        /// leaving the label the middle.
        /// </summary>
        public override RadPanel getFilterInputForm()
        {
            if(this.filterPanel == null)
            {
                RadPanel filterPanel = new RadPanel();
                Label betweenLabel = new Label();

                this.leftBorder = new TextBox();
                this.rightBorder = new TextBox();

                betweenLabel.Text = "≤  Value  ≤";
                betweenLabel.TextAlign = ContentAlignment.MiddleCenter;
                betweenLabel.AutoSize = false;
                this.leftBorder.Dock = DockStyle.Left;
                betweenLabel.Dock = DockStyle.Fill;
                this.rightBorder.Dock = DockStyle.Right;

                this.leftBorder.TabIndex = 0;
                this.rightBorder.TabIndex = 1;

                this.leftBorder.TextChanged += this.filterBox_TextChanged;
                this.rightBorder.TextChanged += this.filterBox_TextChanged;
                filterPanel.Controls.Add(betweenLabel);
                filterPanel.Controls.Add(this.rightBorder);
                filterPanel.Controls.Add(this.leftBorder);
                this.leftBorder.Width = 60;
                this.rightBorder.Width = 60;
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

        /// <summary>
        /// Subclasses return Double.NaN when a node has no value to compare.
        /// </summary>
        protected abstract double getFilterBaseValue(RadTreeNode node, Object value);

        protected virtual String ValueName()
        {
            return this.getName();
        }


        /// <summary>
        /// Active when either box has any text. This checks only for non-empty text; parsing
        /// happens in initFilter.
        /// </summary>
        protected override bool checkAvailablity()
        {
            return !(String.IsNullOrEmpty(leftBorder.Text) && (String.IsNullOrEmpty(rightBorder.Text)));
        }

        /// <summary>
        /// Any edit re-evaluates availability and notifies listeners; left and right change only
        /// when initFilter runs.
        /// </summary>
        private void filterBox_TextChanged(Object sender, EventArgs e)
        {
            this.ReaplyFilter();
        }
    }
}
