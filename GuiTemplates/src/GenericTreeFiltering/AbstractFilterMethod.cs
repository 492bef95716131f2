/*
 * Base for a tree filter that is also a checkable list entry. A subclass supplies its name, input
 * panel, availability test and per-node test, and any change of Available becomes a FilterChanged
 * event. Input changes in subclasses call ReaplyFilter, which recomputes availability and notifies
 * listeners.
 */
using System;
using System.ComponentModel;
using Telerik.WinControls.UI;

namespace GuiTemplates.GenericTreeFiltering
{
    public abstract class AbstractFilterMethod : CheckableListItem
    {
        public event FilterChangedEventHandler FilterChanged;

        /// <summary>
        /// getName runs here, before any subclass constructor body. Available is already false, so
        /// its setter raises nothing, and the handler is attached only afterwards.
        /// </summary>
        public AbstractFilterMethod()
        {
            this.Name = this.getName();
            this.Available = false;
            this.PropertyChanged += AbstractFilterMethod_PropertyChanged;
        }

        private void AbstractFilterMethod_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Available"))
            {
                this.OnFilterChanged(new FilterChangedEventArgs());
            }
        }

        protected void OnFilterChanged(FilterChangedEventArgs e)
        {
            if (FilterChanged != null)
            {
                FilterChanged(this, e);
            }
        }

        public abstract Boolean dealsWithThisKindOfNode(RadTreeNode node, Object value);

        public virtual Boolean showInDropDown()
        {
            return true;
        }

        public virtual Boolean allowGoDeeper(RadTreeNode node, Object value)
        {
            if (dealsWithThisKindOfNode(node, value))
            {
                //don't include this node and therefore don't go deeper
                return false;
            }

            //don't include this node but traverse the sub-tree of this node
            return true;
        }

        public virtual Boolean AllowsInclusionIfAtLeastAChildFits()
        {
            return false;
        }

        #region abstract methods to be overridden by childclasses
        protected abstract Boolean checkAvailablity();

        public abstract Boolean doFilter(RadTreeNode node, Object value);

        public abstract RadPanel getFilterInputForm();

        public abstract void initFilter();

        protected abstract String getName();

        public abstract void clear();

        public abstract String getToolTip();
        #endregion

        /// <summary>
        /// The order depends on state. When already active, listeners are told first and
        /// availability is recomputed after; when inactive, availability is recomputed first. A
        /// change of Available raises a second FilterChanged through the property handler, so
        /// typing into an empty text filter raises two events.
        /// </summary>
        protected void ReaplyFilter()
        {
            if (this.Available)
            {
                OnFilterChanged(new FilterChangedEventArgs());
                this.Available = checkAvailablity();
            }
            else
            {
                this.Available = checkAvailablity();
                OnFilterChanged(new FilterChangedEventArgs());
            }
        }
    }
}
