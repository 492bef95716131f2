/*
 * Filters tree nodes by a case-insensitive substring match on text that each subclass extracts
 * from a node. Typing into the lazily built box calls ReaplyFilter. initFilter then stores the
 * lower-cased text in filter and the previous text in lastFilter, which doFilter uses to skip
 * nodes already hidden by a broader earlier search.
 */
using System;
using System.Linq;
using Telerik.WinControls.UI;
using System.Windows.Forms;

namespace GuiTemplates.GenericTreeFiltering.Filtering.AbstractFilter
{
    public abstract class ATextFilter : AbstractFilterMethod
    {
        private TextBox filterBox;
        private RadPanel filterPanel;

        /// <summary>
        /// previous applied filter
        /// </summary>
        protected String lastFilter = "";
        /// <summary>
        /// Lower-cased search text set by initFilter; it is null if initFilter ran before the input
        /// box existed.
        /// </summary>
        protected String filter = "";

        public ATextFilter() : base() { }

        #region abstract methods of AbstractFilterMethod


        public override bool doFilter(RadTreeNode node, Object value)
        {
            if (String.IsNullOrEmpty(filter) || String.IsNullOrWhiteSpace(filter))
            {
                return true;
            }
            // This local shadows the field and holds the current filter; the field still holds the
            // previous one.
            String lastFilter = filter;

            //optimization: if the last filter is more restrictive (filter contains last filter) and the node is already filtered --> don't apply filter again, since the parent is already filtered
            if (lastFilter.Contains(this.lastFilter) && !lastFilter.Equals(this.lastFilter) && !(node.Visible))
            {
                // For example, with previous "ab" and current "abc", a node left hidden by "ab"
                // returns false without its text being read.
                return false;
            }

            // Only the node text is lower-cased here; filter was already lower-cased in
            // initFilter, so "ABC" matches a search for "Bc".
            String text = this.getSearchValue(node, value).ToLower();
            //apply the filter
            return text.Contains(lastFilter);
        }

        /// <summary>
        /// The previous filter is saved into lastFilter before the box's lower-cased text
        /// overwrites filter. For example, "ab" followed by "abc" leaves lastFilter "ab" and filter
        /// "abc".
        /// </summary>
        public override void initFilter()
        {
            if (this.filterBox == null || String.IsNullOrEmpty(filterBox.Text) ||  String.IsNullOrWhiteSpace(filterBox.Text))
            {
                this.filter = null;
            }


            if (this.filterBox != null)
            {
                this.lastFilter = this.filter == null ? "" : this.filter;

                this.filter = this.filterBox.Text.ToLower();
            }
        }

        public override void clear()
        {
            if (this.filterBox != null)
            {
                this.filterBox.Text = "";
            }
        }

        public override RadPanel getFilterInputForm()
        {
            if (this.filterPanel == null)
            {
                RadPanel filterPanel = new RadPanel();
                filterPanel.SuspendLayout();
                RadLabel filterLabel = new RadLabel();
                this.filterBox = new TextBox();

                // ValueName supplies the label, which is "Node Text" unless overridden.
                filterLabel.Text = this.ValueName() + ":  ";

                filterLabel.Dock = DockStyle.Left;
                this.filterBox.Dock = DockStyle.Fill;
                this.filterBox.TextChanged += filterBox_TextChanged;

                filterPanel.Controls.Add(this.filterBox);
                filterPanel.Controls.Add(filterLabel);
                filterPanel.Height = 25;
                filterPanel.Margin = new Padding(10);
                filterPanel.PanelElement.PanelBorder.Width = 0;
                filterPanel.Padding = new Padding(1);
                filterPanel.ResumeLayout();
                this.filterBox.BringToFront();
                this.filterPanel = filterPanel;
            }
            return this.filterPanel;
        }
        #endregion

        protected abstract String getSearchValue(RadTreeNode node, Object value);

        /// <summary>
        /// Reads the box directly, so it needs the input form to be built first.
        /// </summary>
        protected override bool checkAvailablity()
        {
            return !String.IsNullOrEmpty(this.filterBox.Text);
        }

        private void filterBox_TextChanged(Object sender, EventArgs e)
        {
            this.ReaplyFilter();
        }


        #region AdvancedAbstractFilterMethod abstract methods
        protected virtual String ValueName()
        {
            return "Node Text";
        }

        protected override string getName()
        {
            return "Node Text Filter";
        }

        public override string getToolTip()
        {
            return "filters tree nodes based on label";
        }
        #endregion
    }
}
